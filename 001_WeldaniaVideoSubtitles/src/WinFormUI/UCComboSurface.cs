using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using Weldania.Controls;
using Weldania.Utils;
using Weldania.Video.Subtitles.Serialize;
using Weldania.Video.Subtitles.WinFormUI.Controls.Widgets;
using Weldania.Video.Subtitles.WinFormUI.Language;
using Weldania.Video.Subtitles.WinFormUI.Properties;

namespace Weldania.Video.Subtitles.WinFormUI
{
    /// <summary>
    /// The player's video surface: until a video is shown, the index page (open file, URL box and
    /// its enter button); then the frame fitted to the control, with the barrages scrolling over
    /// it, the subtitle in Setting.PlayerSubDisplayMode, the video links and the ad of the current
    /// time. Frames and results may arrive from other threads.
    /// </summary>
    public class UCComboSurface : WinStage
    {
        /// <summary>
        /// Overlay draws the subtitle over the bottom of the frame, Bottom in a band below it.
        /// </summary>
        public enum SubDisplayMode { Overlay, Bottom }

        /// <summary>
        /// Frame widths a barrage moves per second: it crosses the frame in 8 s.
        /// </summary>
        const float BarrageSpeed = 0.125f;

        readonly object _imageSync = new object();
        Bitmap _image;
        SubtitleTextInfo _subtitle;
        bool _hideIndexPage, _isPlaying;
        string _fileHash;
        VideoObjList _objs;
        readonly List<VideoLink> _objLinks = new List<VideoLink>(), _markLinks = new List<VideoLink>(), _matchedLinks = new List<VideoLink>();
        readonly List<AdView> _adViews = new List<AdView>();
        readonly IndexButton _openFile = new IndexButton();
        readonly UrlBox _urlBox = new UrlBox();
        readonly OpenUrlButton _openUrl = new OpenUrlButton { Width = 20, Height = 20 };

        public UCComboSurface()
        {
            Barrages = new BarrageSet();
            BarragesVisible = true;
            VideoLinks = new VideoLinkSet();
            ADList = new List<AD>();
            Add(_openFile);
            Add(_urlBox);
            Add(_openUrl);
        }

        public UCComboPlayer Owner { get; set; }

        public BarrageSet Barrages { get; set; }

        public bool BarragesVisible { get; set; }

        /// <summary>
        /// The links of the video, sorted by start, each also on the stage.
        /// </summary>
        public VideoLinkSet VideoLinks { get; private set; }

        public List<AD> ADList { get; set; }

        /// <summary>
        /// The playing time in seconds; the barrages, links and ads follow it.
        /// </summary>
        public float Current { get; set; }

        public bool IsPlaying
        {
            get { return _isPlaying; }
            set { _isPlaying = value; Redraw(); }
        }

        public Bitmap Image
        {
            get { return _image; }
            set
            {
                Bitmap old;
                lock (_imageSync)
                {
                    old = _image;
                    _image = value;
                }
                if (old != null && old != value) old.Dispose();
                Redraw();
            }
        }

        public SubtitleTextInfo Subtitle
        {
            get { return _subtitle; }
            set { _subtitle = value; Redraw(); }
        }

        public bool HideIndexPage
        {
            get { return _hideIndexPage; }
            set { _hideIndexPage = value; Redraw(); }
        }

        /// <summary>
        /// A new video's hash drops the barrages, links and ads of the one before.
        /// </summary>
        public string FileHash
        {
            get { return _fileHash; }
            set
            {
                if (value == _fileHash) return;
                _fileHash = value;
                Barrages = new BarrageSet();
                foreach (var link in VideoLinks) Remove(link);
                VideoLinks.Clear();
                _objLinks.Clear();
                _markLinks.Clear();
                _matchedLinks.Clear();
                ClearAds();
            }
        }

        /// <summary>
        /// Objects placed on the video, shown like its links; a new list replaces the old one.
        /// </summary>
        public VideoObjList Objs
        {
            get { return _objs; }
            set
            {
                _objs = value;
                var set = new VideoLinkSet();
                if (value != null) set.Add(new VideoMarkSetData { Marks = value.Objs });
                ShowLinks(_fileHash, set, _objLinks);
            }
        }

        public void BindEvent(TAction onOpenFileClick, TAction onOpenUrlClick)
        {
            _openFile.OnClick = v => { if (onOpenFileClick != null) onOpenFileClick(); };
            _openUrl.OnClick = onOpenUrlClick;
        }

        #region barrages

        /// <summary>
        /// Loads the video's barrages from BarrageSession in the background; they replace the
        /// current ones when they come for the video still shown.
        /// </summary>
        public void LoadBarranges(string fileHash)
        {
            new AsyncInvoke<BarrageSet>(() => BarrageSession.Instance.Load(fileHash))
                .OnComplete(set => OnUI(() =>
                {
                    if (set == null || fileHash != _fileHash) return;
                    set.Layout(BarrageSpeed, AspectRatio);
                    Barrages = set;
                }))
                .OnException(ex => Log.Save(ex))
                .AsyncRun();
        }

        /// <summary>
        /// Shows the message entering now and sends it to BarrageSession in the background.
        /// </summary>
        public void AddBarrage(string fileHash, string msg)
        {
            if (string.IsNullOrEmpty(msg)) return;
            var barrage = new Barrage { Content = msg, EnterTime = Current, CreateTime = DateTime.Now };
            Barrages.Add(barrage);
            Barrages.Layout(BarrageSpeed, AspectRatio);
            Redraw();
            var data = new BarrageData { Content = msg, EnterTime = barrage.EnterTime, CreateAt = barrage.CreateTime };
            new AsyncInvoke<bool>(() => BarrageSession.Instance.Add(fileHash, data))
                .OnException(ex => Log.Save(ex))
                .AsyncRun();
        }

        #endregion

        #region video links

        /// <summary>
        /// The marks stored for the video (VideoMarkSession), loaded in the background; they
        /// replace those loaded before.
        /// </summary>
        public void LoadVideoLinks(string fileHash)
        {
            new AsyncInvoke<VideoLinkSet>(() => VideoMarkSession.Instance.LoadVideoLinksFromWeb(fileHash))
                .OnComplete(set => OnUI(() => ShowLinks(fileHash, set, _markLinks)))
                .OnException(ex => Log.Save(ex))
                .AsyncRun();
        }

        /// <summary>
        /// The marks the service matches to this file, loaded in the background.
        /// </summary>
        public void LoadMatchedVideoLinks(string fileHash, string filePath)
        {
            new AsyncInvoke<VideoLinkSet>(() => VideoMarkSession.Instance.Match(fileHash, filePath, 0, 1000000))
                .OnComplete(set => OnUI(() => ShowLinks(fileHash, set, _matchedLinks)))
                .OnException(ex => Log.Save(ex))
                .AsyncRun();
        }

        /// <summary>
        /// Shows the links in place of the group's earlier ones, when fileHash is still the hash of
        /// the video shown.
        /// </summary>
        void ShowLinks(string fileHash, VideoLinkSet set, List<VideoLink> group)
        {
            if (set == null || fileHash != _fileHash) return;
            foreach (var link in group)
            {
                VideoLinks.Remove(link);
                Remove(link);
            }
            group.Clear();
            group.AddRange(set);
            foreach (var link in set)
            {
                VideoLinks.Add(link);
                Add(link);
            }
            VideoLinks.Sort();
            Redraw();
        }

        #endregion

        #region ads

        /// <summary>
        /// Queries the video's ads (ADQueryRPC); their images are fetched, then onLoaded gets the
        /// list. An ad shows at the top right of the frame during its time and opens its Url.
        /// </summary>
        public void LoadAd(string fileHash, Action<List<AD>> onLoaded)
        {
            new ADQueryRPC(fileHash, list =>
            {
                var views = new List<AdView>();
                foreach (var ad in list)
                {
                    try
                    {
                        using (var client = new WebClient())
                        using (var stream = new System.IO.MemoryStream(client.DownloadData(ad.ImageUrl)))
                            views.Add(new AdView { Ad = ad, Image = new Bitmap(stream), Cursor = System.Windows.Forms.Cursors.Hand, OnClick = OpenAd });
                    }
                    catch (Exception ex)
                    {
                        Log.Save(ex);
                    }
                }
                OnUI(() =>
                {
                    if (fileHash != _fileHash) return;
                    ClearAds();
                    ADList = list;
                    foreach (var view in views)
                    {
                        _adViews.Add(view);
                        Add(view);
                    }
                });
                if (onLoaded != null) onLoaded(list);
            }).Request();
        }

        public void ClearAds()
        {
            foreach (var view in _adViews) Remove(view);
            _adViews.Clear();
            ADList = new List<AD>();
            Redraw();
        }

        static void OpenAd(ImageView view)
        {
            Uri uri;
            string url = ((AdView)view).Ad.Url;
            if (Uri.TryCreate(url, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                ClassHelper.OpenUrl(uri.AbsoluteUri);
        }

        class AdView : ImageView
        {
            public AD Ad;
        }

        #endregion

        #region drawing

        /// <summary>
        /// Width over height of the video, 16:9 until a frame is shown; read under the lock the
        /// setter takes, so the frame read is never one it has disposed.
        /// </summary>
        float AspectRatio
        {
            get
            {
                lock (_imageSync)
                    return _image != null && _image.Height > 0 ? (float)_image.Width / _image.Height : 16f / 9;
            }
        }

        /// <summary>
        /// The frame fitted into the control, centred; in Bottom mode above a band of two subtitle
        /// lines.
        /// </summary>
        RectangleF FrameRect
        {
            get
            {
                float w = Width, h = Height;
                if (Setting.PlayerSubDisplayMode == SubDisplayMode.Bottom) h -= SubFontSize(w) * 3.5f;
                float aspect = AspectRatio, fw = w, fh = w / aspect;
                if (fh > h)
                {
                    fh = h;
                    fw = h * aspect;
                }
                return new RectangleF((w - fw) / 2, (h - fh) / 2, fw, fh);
            }
        }

        static float SubFontSize(float frameWidth)
        {
            return Math.Max(9, frameWidth * Setting.FontSizeRatio);
        }

        void Redraw()
        {
            OnUI(Invalidate);
        }

        /// <summary>
        /// Runs the action on the UI thread, later when called from another one; without a window
        /// handle it runs at once.
        /// </summary>
        void OnUI(MethodInvoker action)
        {
            if (InvokeRequired)
            {
                try
                {
                    BeginInvoke(action);
                }
                catch (InvalidOperationException)
                {
                }
            }
            else action();
        }

        /// <summary>
        /// Places the index page, or the links and ads of the current time on the frame.
        /// </summary>
        protected override void Update()
        {
            _openFile.Visible = _urlBox.Visible = _openUrl.Visible = !_hideIndexPage;
            Control tb = null;
            foreach (Control c in Controls) tb = c is TextBox && c.Visible ? c : tb;
            if (tb != null)
            {
                _urlBox.X = tb.Left - 10;
                _urlBox.Y = tb.Top - 8;
                _urlBox.Width = tb.Width + 48;
                _urlBox.Height = tb.Height + 16;
                _openUrl.X = tb.Right + 8;
                _openUrl.Y = tb.Top + (tb.Height - _openUrl.Height) / 2;
                _openFile.Width = 200;
                _openFile.Height = 100;
                _openFile.X = _urlBox.X + (_urlBox.Width - 200) / 2;
                _openFile.Y = _urlBox.Y - 130;
            }
            var frame = FrameRect;
            var rect = Rectangle.Round(frame);
            foreach (var link in VideoLinks)
            {
                link.Visible = _hideIndexPage && link.Match(Current);
                if (link.Visible) link.Layout(rect);
            }
            bool adShown = false;
            foreach (var view in _adViews)
            {
                view.Visible = _hideIndexPage && !adShown && view.Ad.Start <= Current && view.Ad.End >= Current;
                if (!view.Visible) continue;
                adShown = true;
                view.Width = frame.Width / 4;
                view.Height = view.Width * view.Image.Height / Math.Max(1, view.Image.Width);
                view.X = frame.Right - view.Width - 10;
                view.Y = frame.Y + 10;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var g = e.Graphics;
            if (_hideIndexPage)
            {
                var frame = FrameRect;
                lock (_imageSync)
                {
                    if (_image != null) g.DrawImage(_image, frame);
                }
                var clip = g.Clip;
                g.SetClip(frame);
                DrawBarrages(g, frame);
                g.Clip = clip;
                DrawSubtitle(g, frame);
                if (!_isPlaying)
                {
                    float cx = frame.X + frame.Width / 2, cy = frame.Y + frame.Height / 2;
                    using (var brush = new SolidBrush(Color.FromArgb(120, Color.White)))
                        g.FillPolygon(brush, new[] { new PointF(cx - 20, cy - 26), new PointF(cx - 20, cy + 26), new PointF(cx + 26, cy) });
                }
            }
            base.OnPaint(e);
        }

        /// <summary>
        /// Barrages sit in BarrageSet's space, where X is speed x entry time: at time t the frame
        /// shows the span [speed*t - 1, speed*t], a barrage entering at the right edge.
        /// </summary>
        void DrawBarrages(Graphics g, RectangleF frame)
        {
            var barrages = Barrages;
            if (!BarragesVisible || barrages == null || frame.Width <= 0) return;
            float t = Current * BarrageSpeed;
            using (var font = new Font(Setting.DefaultFontFamily, frame.Width * Setting.FontSizeRatio))
            using (var shadow = new SolidBrush(Color.FromArgb(160, Color.Black)))
            {
                barrages.ForEach(t - 1, t, b =>
                {
                    var rect = new RectangleF(frame.X + (b.X - t + 1) * frame.Width, frame.Y + b.Y * frame.Height, b.Width * frame.Width, b.Height * frame.Height);
                    var rectShadow = rect;
                    rectShadow.Offset(1, 1);
                    g.DrawString(b.Content, font, shadow, rectShadow, Setting.DefaultBarragesFontFormat);
                    g.DrawString(b.Content, font, Brushes.White, rect, Setting.DefaultBarragesFontFormat);
                });
            }
        }

        void DrawSubtitle(Graphics g, RectangleF frame)
        {
            var sub = _subtitle;
            if (sub == null || string.IsNullOrEmpty(sub.Text)) return;
            float size = SubFontSize(frame.Width);
            var rect = Setting.PlayerSubDisplayMode == SubDisplayMode.Overlay
                ? new RectangleF(frame.X, frame.Y, frame.Width, frame.Height - size * 0.8f)
                : new RectangleF(0, frame.Bottom, Width, Height - frame.Bottom - size * 0.5f);
            using (var font = new Font(Setting.DefaultFontFamily, size, GraphicsUnit.Pixel))
            {
                for (int dx = -1; dx <= 1; dx += 2)
                {
                    for (int dy = -1; dy <= 1; dy += 2)
                    {
                        var r = rect;
                        r.Offset(dx * 1.5f, dy * 1.5f);
                        g.DrawString(sub.Text, font, Brushes.Black, r, Setting.DefaultSubFontFotmat);
                    }
                }
                g.DrawString(sub.Text, font, Brushes.White, rect, Setting.DefaultSubFontFotmat);
            }
        }

        /// <summary>
        /// The index page's open-file button: the icon with its caption below.
        /// </summary>
        class IndexButton : ImageView
        {
            public IndexButton()
            {
                Image = Resources.icon_openFile;
                Cursor = System.Windows.Forms.Cursors.Hand;
            }

            public override void Draw(Graphics g)
            {
                g.DrawImage(Image, (float)(Width - 64) / 2, 0, 64, 64);
                using (var font = new Font(Setting.DefaultFontFamily, 12))
                using (var format = new StringFormat { Alignment = StringAlignment.Center })
                    g.DrawString(SR.OpenVideoSR, font, Brushes.White, new RectangleF(0, 70, (float)Width, 30), format);
            }
        }

        #endregion
    }
}
