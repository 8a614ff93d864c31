using System;
using System.Drawing;
using System.Windows.Forms;

namespace Weldania.Video.Subtitles.WinFormUI
{
    /// <summary>
    /// A text that acts as a button (a member account in the segment rows): UpdateWidth fits it to
    /// the text and padding, Selected draws a frame round it, a click raises Click and OnControlClick.
    /// </summary>
    public class UCTextButton : UserControl
    {
        bool _selected;

        public Action<UCTextButton> OnControlClick { get; set; }

        public bool Selected
        {
            get { return _selected; }
            set { _selected = value; Invalidate(); }
        }

        public UCTextButton()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer, true);
            Font = new Font("Microsoft YaHei", 9f);
        }

        public void UpdateWidth()
        {
            Width = TextRenderer.MeasureText(Text ?? "", Font).Width + Padding.Horizontal;
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        protected override void OnForeColorChanged(EventArgs e)
        {
            base.OnForeColorChanged(e);
            Invalidate();
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            if (OnControlClick != null) OnControlClick(this);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix);
            if (_selected)
                using (var pen = new Pen(Color.FromArgb(70, 165, 246)))
                    e.Graphics.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
        }
    }
}
