/*
 * Transparent control that draws an optional skin image, centred horizontally with its bottom at
 * ImageHeight, then a block of wrapped text in the bottom TextHeight pixels of the control.
 */
using System.Drawing;
using System.Windows.Forms;
using Weldania.Video.Subtitles.WinFormUI.Skin;

namespace Weldania.Video.Subtitles.WinFormUI.FlatUI.Controls
{
    public partial class InfoBox : Control
    {
        public string ImageName
        {
            get;
            set;
        }
        /// <summary>
        /// 图像高度
        /// </summary>
        public float ImageHeight = 60;
        /// <summary>
        /// 文本高度
        /// </summary>
        public float TextHeight = 200;
        /// <summary>
        /// 文本信息
        /// </summary>
        public string Info = "字幕通是中译语通科技有限公司推出的字幕翻译软件，除了拥有传统字幕软件强大的字幕时间轴编辑和字幕翻译功能外，字幕通还提供了一整套字幕自动化功能，如时间轴自动生成、字幕识别、自动翻译、音文同步等，希望广大用户朋友能够喜欢。";
        /// <summary>
        /// 文本字体大小
        /// </summary>
        public float FontEM = 10;
        /// <summary>
        /// 文本字体颜色
        /// </summary>
        public Color FontColor = Color.Black;
        public InfoBox()
        {
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            this.BackColor = Color.Transparent;
            InitializeComponent();

        }
        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
            Graphics g = pe.Graphics;
            // The image is looked up through SkinLoader on every paint; if the name is empty or
            // not found, nothing is drawn.
            if (!string.IsNullOrEmpty(ImageName))
            {
                Bitmap bmp = SkinLoader.FindImage(ImageName);
                if (bmp != null)
                {
                    g.DrawImage(
                        bmp,
                        new PointF(
                            0.5f * (Width - bmp.Width),
                            ImageHeight - bmp.Height
                            ));
                }
            }

            if (!string.IsNullOrEmpty(Info))
            {
                // With Height 300 and TextHeight 200, the text starts at y=100. If the control is
                // shorter than TextHeight, the rectangle starts above the top and the upper lines
                // are clipped. Giving DrawString a rectangle makes it wrap the text to Width.
                RectangleF pText = new RectangleF(0, Height - TextHeight, Width, TextHeight);
                // The format, font and brush are created and disposed on every paint.
                using (StringFormat strfmt = new StringFormat())
                using (Font font = new Font("微软雅黑", FontEM))
                using (SolidBrush brush = new SolidBrush(FontColor))
                {
                    strfmt.Alignment = StringAlignment.Near;
                    strfmt.LineAlignment = StringAlignment.Near;
                    g.DrawString(Info, font, brush, pText, strfmt);
                }
            }
        }
    }
}
