/*
 * An on/off switch: a check box that draws itself as a sliding switch with its text beside it.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace BrivoVik.DMI.Controls;

public class ToggleSwitch : CheckBox
{
    protected override void OnPaint(PaintEventArgs e)
    {
        // Clears to the parent's colour so the corners outside the rounded track match the
        // container; the control's own BackColor is used only without a parent.
        e.Graphics.Clear(Parent?.BackColor ?? BackColor);
        e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
        // Height 20 gives a 14-pixel track and height 10 gives 8; the track is twice as wide as it
        // is high.
        int height = Math.Min(Height - 2, 14);
        var track = new Rectangle(0, (Height - height) / 2, height * 2, height);
        using (var brush = new SolidBrush(Checked ? Color.FromArgb(0, 150, 60) : Color.Gray))
        {
            // Two end circles joined by a middle rectangle make the rounded track; at height 14
            // the rectangle spans x 7 to 21.
            e.Graphics.FillEllipse(brush, track.X, track.Y, height, height);
            e.Graphics.FillRectangle(brush, track.X + height / 2, track.Y, height, height);
            e.Graphics.FillEllipse(brush, track.Right - height, track.Y, height, height);
        }
        int knobX = Checked ? track.Right - height + 2 : track.X + 2;
        e.Graphics.FillEllipse(Brushes.White, knobX, track.Y + 2, height - 4, height - 4);
        TextRenderer.DrawText(e.Graphics, Text, Font, new Point(track.Right + 6, (Height - Font.Height) / 2), ForeColor);
    }
}
