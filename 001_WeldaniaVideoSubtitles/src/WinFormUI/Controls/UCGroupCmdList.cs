using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Weldania.Controls;

namespace Weldania.Video.Subtitles.WinFormUI.Controls
{
    /// <summary>
    /// Pop-up list of a command group's items, one 36-pixel row each under a 5-pixel margin; a
    /// click hands the item to OnSelect, and leaving the list closes it.
    /// </summary>
    public class UCGroupCmdList : System.Windows.Forms.Control
    {
        const int RowHeight = 36, ListTop = 5;
        int _hover = -1;

        public List<CmdItem> Commands { get; set; }
        public Action<CmdItem> OnSelect { get; set; }

        public void Init()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
            // A click leaves the keyboard focus where it was: the list removes itself on a pick,
            // and a focused control removed from the form takes the form's focus with it.
            SetStyle(ControlStyles.Selectable, false);
            BackColor = Setting.DeepThemeColor;
            Font = new Font("Microsoft YaHei", 9f);
            Cursor = System.Windows.Forms.Cursors.Hand;
        }

        /// <summary>
        /// Row under a y position, or -1.
        /// </summary>
        internal int RowAt(int y)
        {
            int i = (y - ListTop) / RowHeight;
            return (y >= ListTop && Commands != null && i < Commands.Count) ? i : -1;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (Commands == null) return;
            var g = e.Graphics;
            for (int i = 0; i < Commands.Count; i++)
            {
                var r = new Rectangle(0, ListTop + i * RowHeight, Width, RowHeight);
                if (i == _hover)
                    using (var brush = new SolidBrush(Setting.ClipHighLightBackColor)) g.FillRectangle(brush, r);
                if (Commands[i].Image != null) g.DrawImage(Commands[i].Image, r.X + 10, r.Y + 6, 24, 24);
                TextRenderer.DrawText(g, Commands[i].Text, Font, new Rectangle(r.X + 44, r.Y, r.Width - 48, r.Height), Color.White, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
            }
        }

        protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
        {
            base.OnMouseMove(e);
            int i = RowAt(e.Y);
            if (i != _hover) { _hover = i; Invalidate(); }
        }

        protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
        {
            base.OnMouseUp(e);
            int i = RowAt(e.Y);
            if (i >= 0 && OnSelect != null) OnSelect(Commands[i]);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            Visible = false;
            if (Parent != null) Parent.Controls.Remove(this);
        }
    }
}
