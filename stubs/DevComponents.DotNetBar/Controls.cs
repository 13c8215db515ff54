/*
 * Stand-in for DevComponents.DotNetBar.Controls.ComboBoxEx and DataGridViewX: the WinForms ComboBox and
 * DataGridView with the members 007 uses. ComboBoxEx draws its own items, since 007's Designer sets
 * DrawMode.OwnerDrawFixed, with which a plain ComboBox shows no text.
 */
using System.Drawing;
using System.Windows.Forms;

namespace DevComponents.DotNetBar.Controls;

public class ComboBoxEx : ComboBox
{
    public eDotNetBarStyle Style { get; set; }

    protected override void OnDrawItem(DrawItemEventArgs e)
    {
        e.DrawBackground();
        if (e.Index >= 0 && e.Index < Items.Count)
        {
            var color = (e.State & DrawItemState.Selected) != 0 ? SystemColors.HighlightText : ForeColor;
            TextRenderer.DrawText(e.Graphics, GetItemText(Items[e.Index]), Font, e.Bounds, color,
                TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }
        e.DrawFocusRectangle();
        base.OnDrawItem(e);
    }
}

public class DataGridViewX : DataGridView
{
}
