/*
 * Owner-draws each item and, after each paint message, draws the border over the native frame.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Weldania.Video.Subtitles.WinFormUI.Controls
{
    /// <summary>
    /// Flat combo box drawn in BaseColor (the item under the pointer lighter) with a BorderColor
    /// frame.
    /// </summary>
    public class UCComboBox : ComboBox
    {
        public UCComboBox()
        {
            DrawMode = DrawMode.OwnerDrawFixed;
            FlatStyle = FlatStyle.Flat;
        }

        public Color BaseColor { get; set; }

        public Color BorderColor { get; set; }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            // Index -1 comes for an empty edit part; nothing is painted then.
            if (e.Index < 0) return;
            // Only the highlighted item in the open list is lightened; the edit part keeps
            // BaseColor even while selected.
            Color back = (e.State & DrawItemState.Selected) != 0 && (e.State & DrawItemState.ComboBoxEdit) == 0
                ? ControlPaint.Light(BaseColor) : BaseColor;
            using (var brush = new SolidBrush(back))
                e.Graphics.FillRectangle(brush, e.Bounds);
            TextRenderer.DrawText(e.Graphics, GetItemText(Items[e.Index]), Font, e.Bounds, ForeColor,
                TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
        }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            // 0xF is WM_PAINT; the frame is drawn after the base paint so it lies on top, and a
            // fully transparent BorderColor skips it.
            if (m.Msg != 0xF || BorderColor.A == 0) return;
            using (var g = CreateGraphics())
            using (var pen = new Pen(BorderColor))
                g.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
        }
    }
}
