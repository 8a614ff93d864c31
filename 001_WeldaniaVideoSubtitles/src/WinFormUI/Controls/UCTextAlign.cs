using System;
using System.Drawing;
using System.Windows.Forms;

namespace Weldania.Video.Subtitles.WinFormUI.Controls
{
    /// <summary>
    /// One alignment box of the selector: draws four lines aligned as ActiveValue says,
    /// highlighted when Align equals it; a click hands ActiveValue to OnSelect.
    /// </summary>
    public class UCTextAlign : Control
    {
        string _align;

        public string ActiveValue { get; set; }
        public Action<string> OnSelect { get; set; }

        public string Align
        {
            get { return _align; }
            set { _align = value; Invalidate(); }
        }

        public UCTextAlign()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
            // A release of any mouse button selects. Align is not changed here; the owner sets it.
            MouseUp += (s, e) => { if (OnSelect != null) OnSelect(ActiveValue); };
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var g = e.Graphics;
            // Highlighting ignores case, but the line positions below need exactly "Left" or
            // "Right". Any other value centres the lines.
            bool active = string.Equals(_align, ActiveValue, StringComparison.OrdinalIgnoreCase);
            using (var pen = new Pen(active ? Color.FromArgb(34, 219, 142) : Color.FromArgb(160, 160, 160), 2))
            {
                // A 2 px pen centred on a rectangle at 1,1 keeps the frame within the control.
                g.DrawRectangle(pen, 1, 1, Width - 2, Height - 2);
                for (int i = 0; i < 4; i++)
                {
                    int w = (i % 2 == 0) ? Width - 8 : Width / 2 - 2, y = 5 + i * (Height - 10) / 3;
                    int x = ActiveValue == "Left" ? 4 : ActiveValue == "Right" ? Width - 4 - w : (Width - w) / 2;
                    g.DrawLine(pen, x, y, x + w, y);
                }
            }
        }
    }
}
