/*
 * Shows video frames scaled to fit the control, with play, pause, volume, open-file and
 * subtitle-preview buttons drawn over them, and turns clicks and file drops into callbacks for the
 * host. Frames arrive through Image, possibly from another thread. The setter swaps the bitmap
 * under SyncRoot and asks for a repaint on the UI thread. OnPaint, Snap and the setter all take
 * the same lock, so a frame is not disposed while it is being drawn or copied. Update picks which
 * buttons show from hover, IsEmpty and IsPlaying, and Layout places them whenever the size
 * changes.
 */
using System;
using System.Linq;
using System.Drawing;
using Weldania.Controls;
using System.Windows.Forms;
using Weldania.Utils;

namespace Weldania.Video.Subtitles.WinFormUI
{
    public class UCVideoPlayer : WinStage
    {
        /// <summary>
        /// Current frame, owned by this control, which disposes it when it is replaced; read and
        /// written under SyncRoot.
        /// </summary>
        Bitmap _image;

        /// <summary>
        /// 点击打开视频
        /// </summary>
        public TAction OnOpenMediaClick { get; set; }

        /// <summary>
        /// 拖入媒体文件 / 拖入字幕文件
        /// </summary>
        public TAction<string> OnOpenMediaFile { get; set; }
        public TAction<string> OnOpenSubtitleFile { get; set; }

        /// <summary>
        /// 实时预览：每帧绘制前把当前字幕画在画面上
        /// </summary>
        internal SubtitleRenderContext SubRender { get; private set; } = new SubtitleRenderContext();

        /// <summary>
        /// 音量改变
        /// </summary>
        public Action<int> OnVolumeChange { get; set; }

        /// <summary>
        /// 暂停/开始
        /// </summary>
        public Action OnToogle { get; set; }

        public Bitmap EmptyImage { get; set; }
        private int _volume;

        /// <summary>
        /// 音量
        /// </summary>
        public int Volume
        {
            get { return _volume; }
            // Keeps the slider in step with a value set by the host; setting it here does not fire
            // OnVolumeChange, which only a release on the slider does.
            set
            {
                _volume = value;
                if (volumeSlider != null)
                {
                    volumeSlider.Value = _volume;
                }
            }
        }


        bool _isPlaying = false;

        /// <summary>
        /// 是否正在播放
        /// </summary>
        public bool IsPlaying
        {
            get { return _isPlaying; }
            set
            {
                // Repaints only on a real change, so repeated sets from the host cost nothing.
                if (_isPlaying == value) return;
                _isPlaying = value;
                this.Invalidate();
            }
        }


        /// <summary>
        /// 是否空白
        /// </summary>
        public bool IsEmpty { get { return _image==null; } }

        string _timeString = "";
        /// <summary>
        /// Drawn bottom-right at each paint when not empty; setting it does not repaint, so a new
        /// value shows at the next repaint.
        /// </summary>
        internal string TimeString { get
            {
                return _timeString;
            }
            set
            {
                _timeString = value;
            }
        }


        /// <summary>
        /// 图像
        /// </summary>
        public Bitmap Image
        {
            get { return _image; }
            set
            {
                // The old frame is disposed inside the lock, so a paint or Snap holding the lock
                // never sees a disposed bitmap; a caller must not use a bitmap after handing it
                // here and then replacing it.
                lock (SyncRoot)
                {
                    var old = _image;
                    _image = value;
                    if (old != null) old.Dispose();
                }
                // Invalidate is outside the lock so the repaint can take the lock itself. Frames
                // come on the player's thread, and under Mono an Invalidate from another thread
                // breaks the control's paint state, so it is asked for on the control's own.
                if (!InvokeRequired) Invalidate();
                else try { BeginInvoke(new MethodInvoker(Invalidate)); } catch (InvalidOperationException) { }
            }
        }
        /// <summary>
        /// Guards _image between the thread that supplies frames and the UI thread.
        /// </summary>
        object SyncRoot = new object();

        public UCVideoPlayer()
        {
            // Double buffering stops flicker when each frame repaints the whole client area;
            // AllowDrop enables the drag handlers below.
            DoubleBuffered = true;
            AllowDrop = true;
            Create();
        }

        /// <summary>
        /// A copy of the current frame, without the subtitle overlay; null when nothing is shown.
        /// </summary>
        public Bitmap Snap()
        {
            lock (SyncRoot)
            {
                // The copy is made under the lock, so it stays valid after the next frame disposes
                // the stored one; the caller owns it and must dispose it.
                return _image == null ? null : new Bitmap(_image);
            }
        }

        /// <summary>
        /// The preview button shows whether the subtitle overlay is on; clicking it toggles the
        /// overlay.
        /// </summary>
        public void UpdateBtnPreview()
        {
            btnPreview.Image = SubRender.IsEnabled ? _previewOn : _previewOff;
            Invalidate();
        }

        static Bitmap CreatePreviewImage(bool on)
        {
            // A 28x18 badge with CC centered, green when the overlay is on and grey when off.
            var bmp = new Bitmap(28, 18);
            using (var g = Graphics.FromImage(bmp))
            using (var brush = new SolidBrush(on ? Color.FromArgb(34, 219, 142) : Color.FromArgb(120, 120, 120)))
            using (var font = new Font("Microsoft YaHei", 8, FontStyle.Bold))
            {
                g.FillRectangle(brush, 0, 0, 28, 18);
                var sf = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
                g.DrawString("CC", font, Brushes.White, new RectangleF(0, 0, 28, 18), sf);
            }
            return bmp;
        }

        protected override void OnDragEnter(DragEventArgs e)
        {
            base.OnDragEnter(e);
            // Only file drops are accepted; for other data Effect keeps its default, so no drop is
            // offered.
            if (e.Data.GetDataPresent(DataFormats.FileDrop)) e.Effect = DragDropEffects.Copy;
        }

        /// <summary>
        /// A dropped .srt or .ass file is opened as subtitles, any other file as media.
        /// </summary>
        protected override void OnDragDrop(DragEventArgs e)
        {
            base.OnDragDrop(e);
            var files = e.Data.GetData(DataFormats.FileDrop) as string[];
            if (files == null || files.Length == 0) return;
            // Only the first dropped file is used; the extension is lowercased, so .SRT or .Ass
            // also count as subtitles.
            var ext = System.IO.Path.GetExtension(files[0]).ToLowerInvariant();
            var open = (ext == ".srt" || ext == ".ass") ? OnOpenSubtitleFile : OnOpenMediaFile;
            if (open != null) open(files[0]);
        }

        /// <summary>
        /// 要显示的字幕文字
        /// </summary>
        public string Subtitle { get; set; }

        //img
        protected ImageView CreateImageView(Bitmap bmp)
        {
            var img = new ImageView { Image = bmp };
            img.Width = bmp.Width;
            img.Height = bmp.Height;
            return img;
        }

        ImageView btnEmpty;
        ImageView btnVolume;
        ImageView btnPlay;
        ImageView btnPause;
        ImageView btnPreview;
        /// <summary>
        /// Both badges are built once per control and swapped by UpdateBtnPreview.
        /// </summary>
        Bitmap _previewOn = CreatePreviewImage(true), _previewOff = CreatePreviewImage(false);
        VolumeSlider volumeSlider;

        //创建控件
        protected void Create()
        {
            btnEmpty = CreateImageView(Weldania.Video.Subtitles.WinFormUI.Properties.Resources.icon_openFile);
            btnVolume = CreateImageView(Weldania.Video.Subtitles.WinFormUI.Properties.Resources.icon_volume);
            btnPlay = CreateImageView(Weldania.Video.Subtitles.WinFormUI.Properties.Resources.icon_play);
            btnPause = CreateImageView(Weldania.Video.Subtitles.WinFormUI.Properties.Resources.icon_pause);
            btnPreview = CreateImageView(_previewOff);
            btnPreview.Cursor = Weldania.Controls.Cursors.Hand;
            // Toggling repaints at once, so a paused frame gains or loses its subtitles without
            // waiting for a new frame.
            btnPreview.OnClick = (item) => {
                SubRender.IsEnabled = !SubRender.IsEnabled;
                UpdateBtnPreview();
            };

            btnEmpty.Cursor = Weldania.Controls.Cursors.Hand;
            btnVolume.Cursor = Weldania.Controls.Cursors.Hand;
            btnPlay.Cursor = Weldania.Controls.Cursors.Hand;
            btnPause.Cursor = Weldania.Controls.Cursors.Hand;

            volumeSlider = new VolumeSlider();
            volumeSlider.Cursor = Weldania.Controls.Cursors.Hand;
            volumeSlider.Visible = false;
            // The host's handler is looked up at click time, so it may be assigned after
            // construction.
            volumeSlider.OnVolumeChange = (val) => {
                if (OnVolumeChange != null)
                {
                    OnVolumeChange(val);
                }
            };

            Add(volumeSlider);
            Add(btnEmpty);
            Add(btnVolume);
            Add(btnPlay);
            Add(btnPause);
            Add(btnPreview);

            // Open, play and pause share one handler, which picks its action from IsEmpty.
            btnEmpty.OnClick = OnClickBox;
            btnPlay.OnClick = OnClickBox;
            btnPause.OnClick = OnClickBox;

            // The slider opens on click and is hidden again in OnMouseLeave.
            btnVolume.OnClick = (item) => {
                if (volumeSlider != null)
                {
                    volumeSlider.Visible = true;
                }
            };

            // Positions depend on the button sizes taken from their bitmaps, so layout runs only
            // after all buttons exist.
            Layout();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            Layout();
        }


        //布局
        protected void Layout()
        {
            // Example with Height 480: the volume button is centered on y 444 and play/pause on y
            // 438. The 60 px slider spans y 368 to 428, just above the volume button. The preview
            // badge sits 12 px in from the top-right corner.
            btnVolume.X = 30;
            btnVolume.Y = Height - 36 - btnVolume.Height / 2;

            // Play and pause share one spot; Update shows only one of them at a time.
            btnPause.X = btnPlay.X = (Width - btnPlay.Width) / 2;
            btnPause.Y = btnPlay.Y = Height - 42 - btnPlay.Height / 2;

            btnEmpty.X = (Width - btnEmpty.Width) / 2;
            btnEmpty.Y = (Height - btnEmpty.Height) / 2;
            this.volumeSlider.X = 31;
            this.volumeSlider.Y = this.Height - 112;
            btnPreview.X = Width - btnPreview.Width - 12;
            btnPreview.Y = 12;
        }

        //更新
        protected override void Update()
        {
            base.Update();
            // Controls appear only while the mouse is over a loaded frame; the open-file button is
            // the reverse and shows whenever nothing is loaded, hover or not.
            btnVolume.Visible = isMouseOver &&!IsEmpty;
            btnPlay.Visible = isMouseOver && !IsEmpty && !IsPlaying;
            btnPause.Visible = isMouseOver && !IsEmpty && IsPlaying;
            btnEmpty.Visible = IsEmpty;
            // Only offered where the workspace has turned the real-time preview feature on.
            btnPreview.Visible = isMouseOver && !IsEmpty && Setting.IsProVersionRealtimePreviewEnabled;
        }

        //绘制
        protected override void OnPaint(PaintEventArgs pe)
        {
            var g = pe.Graphics;
            lock (SyncRoot)
            {
                var bmp = this.Image;
                Bitmap frame = null;
                // Without a frame nothing is drawn here, including the subtitle text and the
                // timestamp.
                if (bmp != null && SubRender.NeedRender)
                {
                    // Drawn on a copy, so the stored frame stays clean while paused and the
                    // overlay follows style and text changes at every repaint.
                    frame = new Bitmap(bmp);
                    SubRender.Render(frame);
                    bmp = frame;
                }
                if (bmp != null && Width > 0 && Height > 0)
                {
                    // Scale to fit keeping the aspect ratio, then center. Example: a 1280x720
                    // frame in a 640x480 control gives r1 0.5 and r2 about 0.667, so ratio 0.5 and
                    // a 640x360 image at x 0, y 60, with 60 px bars above and below.
                    double r1 = (double)Width / bmp.Width, r2 = (double)Height / bmp.Height;
                    double ratio = Math.Min(r1, r2);
                    int rw = (int)(ratio * bmp.Width), rh = (int)(ratio * bmp.Height);
                    int ro = (Width - rw) / 2;
                    int oy = (Height - rh) / 2;
                    g.DrawImage(bmp, new Rectangle(ro, oy, rw, rh));

                    // The text sits in the bottom fifth of the picture, not of the control; in the
                    // example above its box runs from y 348 to 420 across the full 640 px width.
                    if (this.Subtitle != null)
                    {
                        StringFormat drawFormat = new StringFormat();
                        drawFormat.Alignment = StringAlignment.Center;
                        drawFormat.LineAlignment = StringAlignment.Center;
                        Font font = new System.Drawing.Font("Microsoft YaHei", 10);

                        using (SolidBrush drawBrush = new SolidBrush(Color.White))
                        {
                            // Draw string to screen.
                            g.DrawString(this.Subtitle, font, drawBrush, new Rectangle(ro, oy + (int)(rh * 0.8), rw, (int)(rh * 0.2)), drawFormat);
                        }
                        
                    }

                    // The time is placed against the control's corner, in an 80x16 box 10 px from
                    // the right and 26 px from the bottom, whatever the letterboxing.
                    if (!string.IsNullOrEmpty(TimeString))
                    {
                        StringFormat drawFormat = new StringFormat();
                        drawFormat.Alignment = StringAlignment.Center;
                        drawFormat.LineAlignment = StringAlignment.Center;
                        Font font = new System.Drawing.Font("Microsoft YaHei", 9);

                        using (SolidBrush drawBrush = new SolidBrush(Color.White))
                        {
                            // Draw string to screen.
                            g.DrawString(TimeString
                                , font
                                , drawBrush
                                , new Rectangle(Width - 90, Height - 26, 80, 16));
                        }
                    }
                }
                // The overlay copy is freed while still under the lock; the stored frame is left
                // as it was.
                if (frame != null) frame.Dispose();
            }

            // Called last, so anything the base class draws lands over the frame and text.
            base.OnPaint(pe);
        }

        //box点击
        protected void OnClickBox(ImageView view)
        {
            // With nothing loaded, any of the three buttons asks the host to open media; otherwise
            // it asks the host to toggle, and IsPlaying changes only when the host sets it.
            if (IsEmpty)
            {
                if (OnOpenMediaClick != null)
                {
                    OnOpenMediaClick();
                }
            }
            else
            {
                if (OnToogle != null)
                {
                    OnToogle();
                }
            }
        }



        bool isMouseOver=false;

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            // Hover state drives button visibility in Update; Invalidate makes the buttons show or
            // hide right away.
            isMouseOver = true;
            Invalidate();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            // Leaving the control also closes the slider, so it never stays open while the other
            // buttons are hidden.
            if (volumeSlider != null && volumeSlider.Visible)
            {
                volumeSlider.Visible = false;
            }
            isMouseOver = false;
            Invalidate();
        }
 
        #region 音量控制
        public class VolumeSlider : DisplayObject
        {
            /// <summary>
            /// Starts at 70 until the host sets Volume.
            /// </summary>
            int _value = 70;
            public int Value { 
                get { return _value; } 
                set {
                    if (_value == value) return;
                    _value = value;
                    if (Visible)
                    {
                        Invalidate(true);
                    }
                } 
            }

            public VolumeSlider()
                : base()
            {
                Width = 12;
                Height = 60;
            }

            public Action<int> OnVolumeChange { get; set; }

            protected override void OnMouseUp(Weldania.Controls.MouseEventArgs e)
            {
                base.OnMouseUp(e);
                if (e.Button == Weldania.Controls.MouseButtons.Left)
                {
                    // The top of the slider is 100 and the bottom is 0. Example: with Height 60, a
                    // release at y 15 gives 100 - 25 = 75. Out-of-range results are clamped to
                    // 0..100.
                    int val = (int)(100 - 100 * e.Y / Height);
                    val = Math.Max(0, Math.Min(100, val));
                    // Value is set before the callback, so the bar redraws even if the host never
                    // writes Volume back.
                    this.Value = val;
                    
                    if (OnVolumeChange != null)
                    {
                        OnVolumeChange(val);
                    }
                }
            }

            public override void Draw(Graphics g)
            {
                using (SolidBrush sb1 = new SolidBrush(Color.FromArgb(240, 240, 240)))
                using (SolidBrush sb2 = new SolidBrush(Color.FromArgb(34, 219, 142)))
                {
                    // The green fill grows up from the bottom in proportion to the value: with
                    // Height 60 and value 70 it is 42 px tall, starting at y 18. Both 6 px bars
                    // start at x 3, which centers them in the 12 px wide slider.
                    int valHei = (int)Math.Round(_value * Height / 100);
                    int w = 6;
                    int h = 3;
                    g.FillRectangle(sb1, h, 0, w, (int)Height);
                    g.FillRectangle(sb2, h, (int)Height - valHei, w, valHei);
                }
            }
        }
        #endregion
    }

}
