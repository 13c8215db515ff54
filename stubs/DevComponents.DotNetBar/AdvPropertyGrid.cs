/*
 * Stand-in for DevComponents.DotNetBar.AdvPropertyGrid: the WinForms PropertyGrid with the members 007 uses.
 * The sort modes map onto the PropertyGrid's own; the grid-line colour is the PropertyGrid's line colour.
 * Like the original it has no help pane (007's Designer sizes the grids for their rows alone), and it shows the
 * selected object's values again when the object raises PropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace DevComponents.DotNetBar;

public class AdvPropertyGrid : PropertyGrid, ISupportInitialize
{
    private bool _toolbarVisible = true;

    public AdvPropertyGrid()
    {
        HelpVisible = false;
    }

    /// <summary>Applied again once the grid is shown: Mono ignores a change made while the grid is hidden.</summary>
    public override bool ToolbarVisible
    {
        get => _toolbarVisible;
        set => base.ToolbarVisible = _toolbarVisible = value;
    }

    protected override void OnVisibleChanged(EventArgs e)
    {
        base.OnVisibleChanged(e);
        if (Visible)
            base.ToolbarVisible = _toolbarVisible;
    }

    public Color GridLinesColor
    {
        get => LineColor;
        set => LineColor = value;
    }

    public new ePropertySort PropertySort
    {
        get => base.PropertySort switch
        {
            System.Windows.Forms.PropertySort.Alphabetical => ePropertySort.Alphabetical,
            System.Windows.Forms.PropertySort.Categorized => ePropertySort.Categorized,
            _ => ePropertySort.CategorizedAlphabetical
        };
        set => base.PropertySort = value switch
        {
            ePropertySort.Alphabetical => System.Windows.Forms.PropertySort.Alphabetical,
            ePropertySort.Categorized => System.Windows.Forms.PropertySort.Categorized,
            _ => System.Windows.Forms.PropertySort.CategorizedAlphabetical
        };
    }

    public ePropertySort SubPropertiesDefaultSort { get; set; } = ePropertySort.Alphabetical;

    /// <summary>Sets the width of the name column (column 0); the value column takes the rest.</summary>
    public void SetPropertyColumnWidth(int columnIndex, int width)
    {
        if (columnIndex != 0)
            return;
        // The PropertyGrid keeps the label width on its inner grid view (named differently on .NET and Mono).
        foreach (Control control in Controls)
        {
            var method = control.GetType().GetMethod("MoveSplitterTo", BindingFlags.Instance | BindingFlags.NonPublic);
            if (method != null)
            {
                method.Invoke(control, new object[] { width });
                return;
            }
        }
    }

    private INotifyPropertyChanged _notifyingObject;

    protected override void OnSelectedObjectsChanged(EventArgs e)
    {
        if (_notifyingObject != null)
            _notifyingObject.PropertyChanged -= SelectedObject_PropertyChanged;
        _notifyingObject = SelectedObject as INotifyPropertyChanged;
        if (_notifyingObject != null)
            _notifyingObject.PropertyChanged += SelectedObject_PropertyChanged;
        base.OnSelectedObjectsChanged(e);
    }

    private void SelectedObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (InvokeRequired)
            BeginInvoke(new Action(Refresh));
        else
            Refresh();
    }

    public void BeginInit() { }

    public void EndInit() { }
}
