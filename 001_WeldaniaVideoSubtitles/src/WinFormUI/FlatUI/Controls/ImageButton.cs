/*
 * Owner-drawn button that paints a skin image and a title and switches to an active look while it
 * is hovered, selected or AlwaysSelected. Mouse enter and leave set IsMouseOver; a click sets
 * Selected (effective only after EnableSelect) and raises OnClick. Each of these state changes
 * fires its callback, swaps BackColor between ActiveColor and DisActiveColor, and repaints.
 * OnPaint chooses the image by state and Enabled, builds and caches a grey copy through SkinLoader
 * when a disabled button has no "gray-" image, and draws the title below the image or rotated 90
 * degrees.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Windows.Forms.VisualStyles;
using Weldania.Image;
using PointF = System.Drawing.PointF;
using Weldania.Video.Subtitles.WinFormUI.Skin;


namespace Weldania.Video.Subtitles.WinFormUI.FlatUI.Controls
{
    /// <summary>
    /// 图片按钮控件
    /// <para>该控件用于自定义皮肤程序不规则按钮的生成，支持背景图片和背景色的设置</para>
    /// <para>注意，当背景图片和背景色同时设置时，只有鼠标移动到控件上后背景才会变成背景色</para>
    /// </summary>
    public partial class ImageButton : Control
    {
        public enum ImageButtonState
        {
            /// <summary>
            /// 正常显示
            /// </summary>
            Normal,
            /// <summary>
            /// 侧向文字，默认90度
            /// </summary>
            LongitudinalText,
            /// <summary>
            /// 横向文字
            /// </summary>
            HorizontalText,
            /// <summary>
            /// 命令按钮
            /// </summary>
            BarCmd
        }

        /// <summary>
        /// Single delegates assigned with "=", so a second assignment replaces the first;
        /// CommandBar.AddButton overwrites OnSelectedChanged this way.
        /// </summary>
        public Action<ImageButton> OnMouseOverChanged;
        public Action<ImageButton> OnSelectedChanged;
        public Action<ImageButton> OnClick;

        /// <summary>
        /// 用于背景色提示的可用颜色
        /// </summary>
        public Color ActiveColor = Color.Gray;
        /// <summary>
        /// 没用背景色提示时的颜色
        /// </summary>
        public Color DisActiveColor = Color.Transparent;

        /// <summary>
        /// Normal and BarCmd draw the image and a title under it, and LongitudinalText draws only a
        /// rotated title. HorizontalText matches neither branch of OnPaint, so only the active
        /// background image can appear.
        /// </summary>
        public ImageButtonState State { get; set; }

        /// <summary>
        /// Resolved through SkinLoader.FindImage on every paint. When the button is disabled, the
        /// name "gray-" plus this name is looked up first.
        /// </summary>
        public string ImageName { get; set; }

        /// <summary>
        /// 文本字体大小
        /// </summary>
        public float FontEM = 9;
        /// <summary>
        /// 文本字体颜色
        /// </summary>
        public Color FontColor = Color.Black;

        /// <summary>
        /// Used for the title whenever ShowBg is true; FontColor is used otherwise.
        /// </summary>
        public Color ActiveFontColor = Color.White;

        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 提示信息
        /// </summary>
        private string ToolTipText
        {
            get;
            set;
        }

        private bool _isMouseOver;
        public bool IsMouseOver
        {
            get
            {
                return _isMouseOver;
            }
            set
            {
                // Setting the same value returns without firing OnMouseOverChanged or repainting.
                if (_isMouseOver == value) return;
                _isMouseOver = value;
                if (OnMouseOverChanged != null) OnMouseOverChanged(this);
                UpdateBackgroundImage();
            }
        }

        protected override System.Windows.Forms.CreateParams CreateParams
        {
            get
            {
                System.Windows.Forms.CreateParams cp = base.CreateParams;
                if (!this.DesignMode)
                {
                    cp.ExStyle |= 0x02000000; //是用双缓冲，解决闪屏问题
                }
                return cp;
            }
        }

        /// <summary>
        /// False by default, and the Selected setter ignores every write until EnableSelect is
        /// called, so clicks on such a button never select it. Nothing shown sets it back to false.
        /// </summary>
        private bool _canSelected;

        public void EnableSelect()
        {
            _canSelected = true;
        }

        private bool _selected;

        public bool Selected
        {
            get
            {
                return _selected;
            }
            set
            {
                // OnSelectedChanged fires before the repaint. Inside CommandBar's handler this is
                // when the other buttons get deselected.
                if (!_canSelected) return;
                if (_selected == value) return;
                _selected = value;
                if (OnSelectedChanged != null) OnSelectedChanged(this);
                UpdateBackgroundImage();
            }
        }

        private bool _alwaysSelected;

        public bool AlwaysSelected
        {
            get
            {
                return _alwaysSelected;
            }
            // Unlike the other state setters, this has no equality check and no callback; while
            // true, the active look stays on regardless of hover or selection.
            set
            {
                _alwaysSelected = value;
                UpdateBackgroundImage();
            }
        }

        public string ActiveBackgroundImageName { get; set; }

        public string ActiveImageName { get; set; }

        public bool DisenableWhenNoVideo
        {
            get;
            set;
        }

        /// <summary>
        /// When true, the image is fitted through DrawScaleBmp; otherwise it is drawn at its own
        /// size through DrawBmp.
        /// </summary>
        public bool ScaleImage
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
        public float TextHeight = 20;

        public ImageButton()
        {
            // With UserPaint set and base.OnPaint not called, the only things drawn are the
            // BackColor background and what OnPaint paints.
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            InitializeComponent();
        }
        protected override void OnPaint(PaintEventArgs pe)
        {

            Graphics g = pe.Graphics;

            // The active background image is stretched over the whole control.
            if (ShowBg && !string.IsNullOrEmpty(ActiveBackgroundImageName))
            {
                Bitmap bmp = SkinLoader.FindImage(ActiveBackgroundImageName);
                if (bmp != null)
                {
                    g.DrawImage(bmp, new Rectangle(0, 0, Width, Height));
                }
            }

            if (State == ImageButtonState.Normal || State == ImageButtonState.BarCmd)
            {
                string imgname = ImageName;
                // While the active look is on, ActiveImageName replaces ImageName if it is set.
                if (ShowBg && !string.IsNullOrEmpty(ActiveImageName))
                {
                    imgname = ActiveImageName;
                }
                if (!string.IsNullOrEmpty(imgname))
                {
                    if (Enabled)
                    {
                        Bitmap bmp = SkinLoader.FindImage(imgname);
                        if (bmp != null)
                        {
                            if (ScaleImage)
                            {
                                DrawScaleBmp(g, bmp);
                            }
                            else
                            {
                                DrawBmp(g, bmp);
                            }
                        }
                    }
                    else
                    {
                        // Disabled path: a cached "gray-" image is used if present; otherwise one
                        // is built once from the normal image and added under that name, so later
                        // paints find it directly.
                        string grayname = "gray-" + imgname;
                        Bitmap graybmp = SkinLoader.FindImage(grayname);
                        if (graybmp == null)
                        {
                            Bitmap bmp = SkinLoader.FindImage(imgname);
                            if (bmp != null)
                            {
                                using (ImageArgb32 img = new ImageArgb32(bmp))
                                {
                                    for (int i = 0; i < img.Length; i++)
                                    {
                                        Argb32 pixel = img[i];
                                        // The RGB average is scaled by alpha, and alpha itself is
                                        // left as it was. For example, alpha 128 with RGB
                                        // (200,100,0) gives 128×300/765 = 50, and opaque white
                                        // stays 255.
                                        int Gray = (pixel.Alpha * (pixel.Red + pixel.Blue + pixel.Green)) / 765;
                                        pixel.Green = (byte)Gray;
                                        pixel.Blue = (byte)Gray;
                                        pixel.Red = (byte)Gray;
                                        img[i] = pixel;
                                    }
                                    graybmp = img.ToBitmap();
                                    SkinLoader.AddImage(grayname, graybmp);
                                }
                            }
                        }
                        if (graybmp != null)
                        {
                            if (ScaleImage)
                            {
                                DrawScaleBmp(g, graybmp);
                            }
                            else
                            {
                                DrawBmp(g, graybmp);
                            }
                        }
                    }
                }
            }

            RectangleF rectText;
            // One colour serves both title layouts.
            Color c = ShowBg ? ActiveFontColor : FontColor;
            if (State == ImageButtonState.Normal || State == ImageButtonState.BarCmd)
            {
                if (!string.IsNullOrEmpty(Title))
                {
                    // The title sits in the bottom TextHeight strip. With Height 80 and TextHeight
                    // 20 it spans y 60 to 80, just under an image whose bottom is at the default
                    // ImageHeight of 60.
                    rectText = new RectangleF(0, Height - TextHeight, Width, TextHeight);
                    StringFormat strfmt = new StringFormat();
                    strfmt.Alignment = StringAlignment.Center;
                    strfmt.LineAlignment = StringAlignment.Near;
                    g.DrawString(Title, new Font("微软雅黑", FontEM), new SolidBrush(c), rectText, strfmt);
                }
            }
            else if (State == ImageButtonState.LongitudinalText)
            {
                if (!string.IsNullOrEmpty(Title))
                {
                    // The pivot's x is fixed at 20 pixels rather than derived from Width, and its
                    // y is half the height. Rotating 90 degrees about it makes the text run
                    // downward.
                    PointF pLongitudinal = new PointF(0.2f * 100, 0.5f * Height);

                    StringFormat strfmt = new StringFormat();
                    strfmt.Alignment = StringAlignment.Center;
                    strfmt.LineAlignment = StringAlignment.Near;

                    System.Drawing.Drawing2D.Matrix matrix = g.Transform;
                    matrix.RotateAt(90f, pLongitudinal);
                    g.Transform = matrix;

                    g.DrawString(Title, new Font("微软雅黑", FontEM), new SolidBrush(c), pLongitudinal, strfmt);
                }
            }
        }

        /// <summary>
        /// Fits the image into Width × ImageHeight while keeping its aspect ratio. For example, a
        /// 100×50 image in an 80-wide button gives rw 0.8 and rh 1.2, so it is zoomed by 0.8 to
        /// 80×40 and drawn at (0, 20). Each side is at least 2 px, and a resized copy is disposed
        /// after drawing.
        /// </summary>
        private void DrawScaleBmp(Graphics g, Bitmap bmp)
        {
            double h = ImageHeight;
            double w = Width;
            double rw = w / bmp.Width;
            double rh = h / bmp.Height;

            double zoomrate = Math.Min(rw, rh);
            Bitmap img = bmp;
            int width = Math.Max(2, (int)Math.Round(zoomrate * bmp.Width));
            int height = Math.Max(2, (int)Math.Round(zoomrate * bmp.Height));
            if (zoomrate != 1)
            {
                img = Weldania.Image.ClassHelper.Resize(
                    bmp,
                    width,
                    height,
                    System.Drawing.Drawing2D.InterpolationMode.High,
                    Weldania.Image.DisposePolicy.Reserve);
            }
            g.DrawImage(
                img,
                new PointF(
                    0.5f * (Width - width),
                    ImageHeight - height
                    ));
            if (img != bmp) img.Dispose();
        }

        private void DrawBmp(Graphics g, Bitmap bmp)
        {
            // Drawn at its own size, centred horizontally, with its bottom at ImageHeight. An
            // image wider than the control gets a negative x and is clipped on both sides.
            g.DrawImage(
                bmp,
                new PointF(
                    0.5f * (Width - bmp.Width),
                    ImageHeight - bmp.Height
                    ));
        }

        private bool ShowBg
        {
            // Any one of hover, selection or AlwaysSelected turns on the active background, image
            // and font colour.
            get { return _isMouseOver || _selected || AlwaysSelected; }
        }

        /// <summary>
        /// 更新背景图片
        /// </summary>
        private void UpdateBackgroundImage()
        {
            if (ShowBg)
            {
                this.BackColor = ActiveColor;
                Invalidate();
            }
            else
            {
                this.BackColor = DisActiveColor;
                this.Invalidate();
            }
        }

        private void ImageButton_MouseLeave(object sender, EventArgs e)
        {
            IsMouseOver = false;
        }

        private void ImageButton_MouseEnter(object sender, EventArgs e)
        {
            IsMouseOver = true;
            // The stored text is attached on enter, so text passed to SetToolTip appears from the
            // next hover onward.
            if (ToolTipText != null) toolTip.SetToolTip(this, ToolTipText);
        }

        /// <summary>
        /// 设置提示信息
        /// </summary>
        /// <param name="msg"></param>
        public void SetToolTip(string msg)
        {
            ToolTipText = msg;
        }

        private void ImageButton_Click(object sender, EventArgs e)
        {
            // Selected is set before OnClick, so with selection enabled the OnSelectedChanged
            // handler, such as CommandBar's, runs first.
            Selected = true;
            if (OnClick != null) OnClick(this);
        }
    }
}
