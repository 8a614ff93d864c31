using System.Drawing;
using System.Windows.Forms;

namespace Weldania.Video.Subtitles.WinFormUI.Controls
{
    /// <summary>
    /// The tab of a side-box page: its title, drawn filled in the theme colour while the page shows.
    /// </summary>
    public class UCSidePageButton : UserControl
    {
        bool _active;

        public UCSidePageButton()
        {
            // Double buffering avoids flicker, since every paint clears the whole area.
            DoubleBuffered = true;
        }

        public bool Active
        {
            get { return _active; }
            set
            {
                _active = value;
                Invalidate();
            }
        }

        public override string Text
        {
            get { return base.Text; }
            set
            {
                base.Text = value;
                // Invalidating here shows a new title at once.
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // The active tab swaps colours: theme fill with white text, against light grey with
            // theme-coloured text.
            e.Graphics.Clear(_active ? Setting.ThemeColor : Color.FromArgb(241, 241, 241));
            TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, _active ? Color.White : Setting.ThemeColor,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }
    }
}
