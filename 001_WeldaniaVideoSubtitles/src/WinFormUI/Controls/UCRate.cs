/*
 * Draws a percentage bar with its value as text on the right; changing Rate repaints the control.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Weldania.Video.Subtitles.WinFormUI.Controls
{
    public partial class UCRate : Control
    {
        private int _rate;

        /// <summary>
        /// 自动标注百分比
        /// </summary>
        public int Rate
        {
            get { return _rate; }
            set
            {
                // Skips Invalidate when the value is unchanged, avoiding needless repaints.
                if (_rate == value) { return; }
                _rate = value;
                this.Invalidate();
            }
        }

        public UCRate()
        {
            this.InitializeComponent();
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);

            var g = pe.Graphics;

            // 完成颜色
            Color finishColor = Color.FromArgb(32, 216, 140);
            // 未完成颜色
            Color notYetColor = Color.FromArgb(65, 90, 114);

            // 容器背景色
            Color container_bg_color = Color.FromArgb(42, 72, 99);
            // 字体颜色
            Color text_color = Color.FromArgb(197, 227, 255);

            int line_width = 8;
            // The rightmost 36 pixels are kept for the text, which is drawn from Width - 35.
            int width = this.Width - 36;

            int y = (this.Height - line_width) / 2;


            // The bar is drawn only when the control is wider than 76 pixels; narrower controls
            // show the text alone.
            if (width > 40)
            {
                using (SolidBrush brush = new SolidBrush(notYetColor))
                {
                    using (SolidBrush borderBrush = new SolidBrush(container_bg_color))
                    {
                        using (SolidBrush finishBrush = new SolidBrush(finishColor))
                        {
                            g.FillRectangle(borderBrush, 0, y, width, line_width);
                            g.FillRectangle(brush, 1, y + 1, width - 2, line_width - 2);
                            // The three fills stack a border, an unfinished track inset by 1
                            // pixel, and the finished part; for a width of 236 the track is 198
                            // pixels and a Rate of 50 fills 99.
                            g.FillRectangle(finishBrush, 1, y + 1, (width - 2) * this.Rate / 100, line_width - 2);
                        }
                    }
                }
            }


            using (SolidBrush rate_brush = new SolidBrush(text_color))
            {
                string rate_str = this.Rate.ToString() + "%";
                // The text is drawn 9 pixels above the vertical middle.
                g.DrawString(rate_str, new Font("Microsoft YaHei", 9), rate_brush, this.Width - 35, this.Height / 2 - 9);
            }

        }
    }
}
