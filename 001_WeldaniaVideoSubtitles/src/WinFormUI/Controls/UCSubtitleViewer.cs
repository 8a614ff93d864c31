/*
 * Shows the current subtitle's original and translated lines in two stacked text boxes, shrinking
 * the font when a line is too wide. Setting Player subscribes to its video-change event, which
 * looks up the matching subtitle and assigns it to Subtitle. That setter re-hooks the subtitle's
 * change event and refreshes both boxes. UpdateSetting, run on Load, lays out the boxes, resets
 * fonts, alignment and colour, fills in the text, and repaints the border and divider drawn by the
 * Paint handler.
 */
namespace Weldania.Video.Subtitles.WinFormUI.Controls
{
    using Weldania.Video.Subtitles;
    using Weldania.Video.Subtitles.Serialize;
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    public partial class UCSubtitleViewer : UserControl
    {

        /// <summary>
        /// 播放器
        /// </summary>
        public UCWorkspace Player
        {
            get
            {
                return this._player;
            }
            // Assigning a non-null workspace hooks both of its events; assigning null only clears
            // the field.
            set
            {
                _player = value;
                if (_player != null)
                {
                    _player.OnVideoChanged += Player_OnVideoChanged;
                    _player.OnStateChanged += Player_OnStateChanged;
                }
            }
        }
        public SubtitleInfo Subtitle
        {
            get
            {
                return this._subtitle;
            }
            // The old subtitle's handler is removed before the swap so that its edits no longer
            // redraw this view; assigning null clears both boxes, since the text getters return
            // empty for a null subtitle.
            set
            {
                if (_subtitle != null)
                {
                    this._subtitle.OnChanged -= Subtitle_OnChanged;
                }
                _subtitle = value;
                if (_subtitle != null)
                {
                    this._subtitle.OnChanged += Subtitle_OnChanged;
                }
                this.UpdateContent();
            }
        }
        /// <summary>
        /// Returns null rather than throwing when no session instance exists.
        /// </summary>
        private VideoData Video
        {
            get
            {
                if (AccountSession.Instance == null)
                    return null;
                return AccountSession.Instance.Video;
            }
        }
        private UCWorkspace _player;
        private SubtitleInfo _subtitle;
        public UCSubtitleViewer()
        {
            InitializeComponent();
        }

        public void Player_OnStateChanged(BaseWorkspace sender, EventArgs e)
        {
        }

        private void Player_OnVideoChanged(BaseWorkspace sender, EventArgs e)
        {
            // The sender must be a UCWorkspace; the subtitle found for its Current position goes
            // through the Subtitle setter, so its change event is wired as well.
            this.Subtitle = ((UCWorkspace)sender).Subtitles.FindCurrent(sender.Current);
        }

        private void Subtitle_OnChanged(SubtitleInfo sender, EventArgs e)
        {
            this.UpdateContent();
        }
        /// <summary>
        /// Layout comes first, then fonts and alignment, then the text sized to the boxes;
        /// Invalidate redraws the border and divider. UpdateStyle also calls UpdateContent, so the
        /// text is applied twice.
        /// </summary>
        public void UpdateSetting()
        {
            this.UpdateMode();
            this.UpdateStyle();
            this.UpdateContent();
            this.Invalidate();
        }

        /// <summary>
        /// Both boxes go through SetText so that each one's font is fitted to its own width.
        /// </summary>
        private void UpdateContent()
        {
            this.SetText(this.txtRaw, this.GetRawString(this.Subtitle));
            this.SetText(this.txtTrans, this.GetTransString(this.Subtitle));
        }

        /// <summary>
        /// 设置文本，根据框体调整字体大小以适应框体
        /// </summary>
        /// <param name="ui"></param>
        /// <param name="txt"></param>
        private void SetText(UCText ui, string txt)
        {
            if (ui == null)
                return;

            // The Graphics from this control is used only to measure the string and is disposed
            // when the block ends.
            using (Graphics g = this.CreateGraphics())
            {
                String ff = Setting.DefaultFontName;
                Single fs = Setting.DefaultFontSize;
                Font f = new Font(ff, fs);
                SizeF size = g.MeasureString(txt, f);
                // Shrinking starts only above 95% of the box width and aims for 90%, which leaves
                // a margin. Example: a 768-pixel box, a default size of 12 and a measured width of
                // 1000 give a rate of 0.9 × 768 / 1000 ≈ 0.69, so the font becomes about 8.3.
                if (size.Width > ui.Width * 0.95)
                {
                    Single rate = 0.9F * ui.Width / size.Width;
                    fs = fs * rate;
                    f = new Font(ff, fs);
                    ui.Font = f;
                }
                else if (ui.Font.Size != fs)
                {
                    // Text that fits again after an earlier shrink gets the default size back;
                    // this check compares only the size, not the font name.
                    f = new Font(ff, fs);
                    ui.Font = f;
                }
                ui.Text = txt;
            }
        }

        private string GetRawString(SubtitleInfo sub)
        {
            // A null subtitle returns empty before the session is read; a session with no video
            // also yields empty, and a null TextRaw becomes empty.
            if (sub == null || this.Player.Session.Video == null)
                return String.Empty;

            String enText = sub.TextRaw == null ? string.Empty : sub.TextRaw;
            return enText;
        }

        private string GetTransString(SubtitleInfo sub)
        {
            if (sub == null || this.Player.Session.Video == null)
                return String.Empty;
            String trText = sub.TextTranslated == null ? string.Empty : sub.TextTranslated;
            return trText;
        }
        /// <summary>
        /// 更改显示模式
        /// </summary>
        private void UpdateMode()
        {
            // visible is fixed to "11", so only the default branch runs; "10" would show only the
            // original line and "01" only the translation.
            String visible = "11";
            switch (visible)
            {
                case "10":
                    this.txtRaw.Visible = true;
                    this.txtTrans.Visible = false;
                    this.lbRaw.Visible = true;
                    this.lbTrans.Visible = false;
                    this.lbRaw.Location = new Point(5, 5);
                    this.txtRaw.Height = this.Height - 2;
                    break;
                case "01":
                    this.txtRaw.Visible = false;
                    this.txtTrans.Visible = true;
                    this.lbRaw.Visible = false;
                    this.lbTrans.Visible = true;
                    this.lbTrans.Location = new Point(5, 5);
                    this.txtTrans.Location = new Point(this.txtTrans.Location.X, 0);
                    this.txtTrans.Height = this.Height - 2;
                    break;
                case "11":
                default:
                    this.txtRaw.Visible = true;
                    this.txtTrans.Visible = true;
                    this.lbRaw.Visible = true;
                    this.lbTrans.Visible = true;
                    this.lbRaw.Location = new Point(5, 5);
                    // Each row takes half the height minus 2. Example: a height of 86 puts the
                    // translation box at y 43 and makes both boxes 41 tall.
                    this.lbTrans.Location = new Point(5, this.Height / 2 + 5);
                    this.txtTrans.Location = new Point(this.txtTrans.Location.X, this.Height / 2);
                    this.txtTrans.Height = this.Height / 2 - 2;
                    this.txtRaw.Height = this.Height / 2 - 2;
                    break;
            }
        }

        private void UpdateStyle()
        {
            String ff = Setting.DefaultFontName;
            Single fs = Setting.DefaultFontSize;
            System.Drawing.Color color = Color.White;
            // align is fixed to "Center", so ca stays MiddleCenter; "Left" and "Right" would map
            // to the middle-left and middle-right alignments.
            String align = "Center";
            var video = this.Video;
            System.Drawing.ContentAlignment ca = ContentAlignment.MiddleCenter;
            if (align == "Left") ca = ContentAlignment.MiddleLeft;
            else if (align == "Right") ca = ContentAlignment.MiddleRight;
            // Any exception from creating the fonts or styling the boxes is swallowed, and
            // UpdateContent still runs afterwards.
            try
            {
                this.txtRaw.Font = new Font(ff, fs);
                this.txtTrans.Font = new Font(ff, fs);
                this.txtRaw.TextAlign = ca;
                this.txtTrans.TextAlign = ca;
                this.txtRaw.ForeColor = color;
                this.txtTrans.ForeColor = color;
                // Re-fits the text already shown to the freshly reset default fonts.
                this.SetText(this.txtRaw, this.txtRaw.Text);
                this.SetText(this.txtTrans, this.txtTrans.Text);
            }
            catch
            {
            }
            this.UpdateContent();
        }

        private void UCSubtitleViewer_Load(object sender, EventArgs e)
        {
            this.UpdateSetting();
        }

        private void UCSubtitleViewer_Paint(object sender, PaintEventArgs e)
        {
            var color1 = Color.FromArgb(97, 115, 132);
            var color2 = Color.FromArgb(42, 60, 76);
            var g = e.Graphics;
            var pen1 = new Pen(new SolidBrush(color1));
            var pen2 = new Pen(new SolidBrush(color2));
            // The rectangle spans x from -1 to Width, so its side edges fall outside the control
            // and only the top and bottom edges show.
            g.DrawRectangle(pen1, -1, 0, this.Width + 1, this.Height - 1);
            // A dark line at Height/2 and a light line one pixel below form the divider between
            // the two rows, matching the half-height split that UpdateMode uses.
            g.DrawLine(pen2, -1, this.Height / 2, this.Width + 1, this.Height / 2);
            g.DrawLine(pen1, -1, 1 + this.Height / 2, this.Width + 1, 1 + this.Height / 2);
        }
    }
}
