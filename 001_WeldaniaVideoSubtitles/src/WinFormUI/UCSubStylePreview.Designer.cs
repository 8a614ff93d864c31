using Weldania.Controls;
using System.Drawing;
using System.Windows.Forms;

namespace Weldania.Video.Subtitles.WinFormUI
{
    public class UCSubStylePreview : UCPanel
    {
        public Weldania.Video.Subtitles.Serialize.SubtitleStyle SubStyle { get; set; }
        public string SubText { get; set; }
        public Color GridLineColor { get; set; }
        public UCSubStylePreview()
        {
            SubText = Language.SR.TestSR;
            GridLineColor = Color.FromArgb(200, 200, 200);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            int gridlinesize = 10;
            //画线
            Graphics g = e.Graphics;
            using (Brush brush = new SolidBrush(this.GridLineColor))
            using (Pen pen = new Pen(brush))
            {
                for (int x = gridlinesize / 2; x < this.Width; x += gridlinesize)
                {
                    g.DrawLine(pen, x, -1, x, this.Height);
                }
                for (int y = gridlinesize / 2; y < this.Height; y += gridlinesize)
                {
                    g.DrawLine(pen, 0, y, this.Width, y);
                }
            }
        }
        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
            if (SubStyle == null)
                return;
            //显示测试字符
            Graphics g = pe.Graphics;

            GraphicsHelper.DrawString(g, SubText, new Rectangle(0, 0, this.Width, this.Height), SubStyle, true);
        }
    }
}
