/*
 * Joins a video player, a seek slider, a waveform panel, a subtitle viewer and a paged subtitle
 * table around one shared SubtitleSet. The constructor hands itself to the waveform, table and
 * viewer as their player and subscribes to the set's change events, so edits made in any of them
 * come back here to refresh the header rates and the video overlay. UCWorkspace_Load then wires
 * the player box and table header callbacks to local handlers. LoadVideo must run before most
 * commands do anything, because they check _video or Session.Video first and show a message when
 * it is null. Replacing subtitles in bulk goes through LoadSubtitles(list), which filters by
 * editable time and then syncs Session.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Weldania.Image;
using Weldania.Utils;
using Weldania.Utils.WinForm;
using Weldania.Video.Subtitles.Serialize;
using Weldania.Video.Subtitles.WinFormUI.Controls;
using Weldania.Video.Subtitles.WinFormUI.Language;
using LangItem = Weldania.Video.Subtitles.Serialize.LangItem;
using Timer = System.Windows.Forms.Timer;

namespace Weldania.Video.Subtitles.WinFormUI {

    public partial class UCWorkspace : BaseWorkspace {
        /// <summary>
        /// Must be assigned before any handler that reads Session.Video runs, since those handlers
        /// dereference it without a null check.
        /// </summary>
        public AccountSession Session { get; set; }

        /// <summary>
        /// What the export writes: both languages while the table shows the translation, else the original.
        /// </summary>
        internal string ExportMode { get { return tableHeader.IsTranslateMode ? "11" : "10"; } }
        /// <summary>
        /// Cleared and refilled in place rather than replaced, because EditorTable holds this same
        /// instance and the change events are subscribed on it in the constructor; assigning a new
        /// set would leave both attached to the old one.
        /// </summary>
        public SubtitleSet Subtitles = new SubtitleSet();
        /// <summary>
        /// The VideoData from the last LoadVideo, taken after Session.Load has resolved it; null
        /// means no video is open, which blocks CanPlay, clearing, timeline adjustment and
        /// space-key handling.
        /// </summary>
        VideoData _video;
        /// <summary>
        /// Non-null only while the hint's hide timer is pending, so repeated ShowAddSubNote calls
        /// do not start extra timers.
        /// </summary>
        private Timer _subnoteTimer;

        #region UI

        /// <summary>
        /// Selects the confirmation text and the clear action in ClearSubtitles(ClearMode);
        /// Timeline is handled by the default branches.
        /// </summary>
        private enum ClearMode {
            Timeline, Raw, Translate
        }

        public UCWorkspace() {
            InitializeComponent();
            // Binding to the live subtitle set and EditorTable.Init run only outside the designer;
            // EditorTable.Init comes last, so Player, Pager and Subtitles are already set when it
            // runs.
            if (!this.DesignMode) {
                cvsSound.Player = this;
                EditorTable.Player = this;
                EditorTable.Pager = pager;
                EditorTable.Subtitles = Subtitles;
                Viewer.Player = this;
                Subtitles.OnChanged += Subtitles_OnChanged;
                Subtitles.OnSubtitleChanged += Subtitles_OnSubtitleChanged;
                EditorTable.Init();
            }

            // Base-class playback code reaches the player box and the slider through these fields.
            _player = box;
            _trace = trace;

            // The step handlers below have no controls in the designer; they get small buttons left
            // of the waveform zoom buttons.
            var steps = new[] { Tuple.Create("-10s", (EventHandler)btnRewind_Click), Tuple.Create("-1s", (EventHandler)btnPrev1_Click), Tuple.Create("+1s", (EventHandler)btnNext1_Click), Tuple.Create("+10s", (EventHandler)btnForward_Click) };
            // Places the four step labels 36 px apart: i = 0 gives x 1204 and i = 3 gives x 1312,
            // which ends at 1346, just left of the zoom-in button at 1354. Top-right anchoring
            // keeps them beside the zoom buttons on resize, and BringToFront lifts them above
            // cvsSound, which covers the same strip from y 239.
            for (int i = 0; i < steps.Length; i++) {
                var step = new Label { Text = steps[i].Item1, ForeColor = Color.FromArgb(197, 227, 255), BackColor = cvsSound.BackColor, Cursor = Cursors.Hand, TextAlign = ContentAlignment.MiddleCenter, Anchor = AnchorStyles.Top | AnchorStyles.Right, Bounds = new Rectangle(1204 + i * 36, 241, 34, 16) };
                step.Click += steps[i].Item2;
                Controls.Add(step);
                step.BringToFront();
            }
        }

        /// <summary>
        /// AfterTime, LoadVideo and CloseVideo write the current subtitle, its style and the
        /// enabled flag into this render context of the player.
        /// </summary>
        internal SubtitleRenderContext SubContext {
            get { return _player.SubRender; }
        }

        /// <summary>
        /// Raised for an edit to one subtitle: refreshes the header completion rates and redraws
        /// the overlay so the player shows the edited text.
        /// </summary>
        void Subtitles_OnSubtitleChanged(SubtitleInfo sender, System.EventArgs e) {
            UpdateRatesDisplay();
            UpdateOverlay();
        }

        /// <summary>
        /// 可以鼠标拖动时间轴上添加字幕
        /// </summary>
        public bool CanAddSubByMouseDrag {
            get {
                return cvsSound.CanAddByDrag;
            }
            set {
                cvsSound.CanAddByDrag = value;
            }
        }

        /// <summary>
        /// Forwards to the table, which brings that subtitle into view.
        /// </summary>
        public void Active(SubtitleInfo sub) {
            if (EditorTable != null)
                EditorTable.Active(sub);
        }

        /// <summary>
        /// Raised when the set as a whole changes: notifies video-change listeners first, then
        /// refreshes the header rates.
        /// </summary>
        void Subtitles_OnChanged(SubtitleSet sender, System.EventArgs e) {
            FireVideoChangedEvent();
            UpdateRatesDisplay();
        }

        #region workspace

        internal void UpdateTasks() {
        }

        /// <summary>
        /// Adds the text to AccountSession.Instance as a MessageInfo with no second argument; no
        /// dialog appears.
        /// </summary>
        internal void ShowMessage(string msg) {
            MessageInfo info = new MessageInfo(msg, null);
            AccountSession.Instance.Add(info);
        }

        /// <summary>
        /// Fills cvsRight and anchors on all sides so the panel resizes with it; Workspace is set
        /// before Init so that Init can already reach back to this control.
        /// </summary>
        internal void CreateInfoCenterPanel() {
            var panel = new UCInfoCenter();
            panel.Location = new Point(0, 0);
            panel.Size = cvsRight.Size;
            panel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            cvsRight.Controls.Add(panel);
            panel.Workspace = this;
            panel.Init();
            panel.UpdateDisplay();
        }

        /// <summary>
        /// Applying a style from this panel only calls UpdateOverlay through ApplyVideoSubStyle.
        /// </summary>
        internal void CreateSubStypePanel() {
            var panel = new UCSubStyleManager();
            panel.OnApply = ApplyVideoSubStyle;
            panel.Location = new Point(0, 0);
            panel.Size = cvsRight.Size;
            panel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            cvsRight.Controls.Add(panel);
        }

        void ApplyVideoSubStyle(SubtitleStyle style) {
            UpdateOverlay();
        }

        #endregion

        /// <summary>
        /// Wires callbacks here instead of in the constructor. The toggle lambda flips the header
        /// and the table together, so their IsTranslateMode stays equal; ExportMode reads the
        /// header's value, so toggling also switches the export between "11" and "10".
        /// </summary>
        void UCWorkspace_Load(object sender, EventArgs e) {
            if (Setting.IsInfoCenterPanelVisible)
                CreateInfoCenterPanel();
            if (Setting.IsSubStylePanelVisible)
                CreateSubStypePanel();
            box.OnOpenMediaClick = OnOpenVideo;
            box.OnOpenMediaFile = OnOpenFile;
            box.OnOpenSubtitleFile = OnOpenSubtitleFile;
            box.OnToogle = Toogle;
            box.OnVolumeChange = OnVolumeChange;
            box.Volume = Setting.Volume;
            trace.ValueChanged += trace_ValueChanged;
            cvsLeft.BackColor = Setting.ThemeColor;
            tableHeader.OnLangToChange = cmbLangTo_OnChanged;
            tableHeader.OnClearAll = ClearTimeline;
            tableHeader.OnClearRaw = ClearRaw;
            tableHeader.OnClearTranslate = ClearTranslate;
            tableHeader.OnToogleClick = () => {
                var st = !tableHeader.IsTranslateMode;
                tableHeader.IsTranslateMode = st;
                EditorTable.IsTranslateMode = st;
            };
            tableHeader.OnAdjustTime = AdjustTimelime;
            InitStatusTimer();
        }

        /// <summary>
        /// Flips the global PatMode flag on each click.
        /// </summary>
        private void lbMode_Click(object sender, EventArgs e) {
            AccountSession.Instance.PatMode = !AccountSession.Instance.PatMode;
        }

        /// <summary>
        /// Needs an open video and at least one subtitle. Every subtitle is shifted by the dialog's
        /// Delta, and the result is saved only when the dialog returns OK.
        /// </summary>
        void AdjustTimelime() {
            if (_video == null || Subtitles == null || Subtitles.Count == 0) {
                FrmMessageBox.Show(SR.NotLoadTimelineSR, false); return;
            }

            var form = new FrmAdjustTimeline();
            if (form.PopUp() == DialogResult.OK) {
                var delta = form.Delta;
                Subtitles.AdjustTimeline(delta);
                AccountSession.Instance.Save(false);
            }
        }

        /// <summary>
        /// Passes the shared set, the current source language and the newly picked target language
        /// to Session.SwitchLang, then refreshes the header titles and rates.
        /// </summary>
        private void cmbLangTo_OnChanged(string langTo) {
            if (Session.Video == null)
                return;
            Session.SwitchLang(Subtitles, Session.Video.LangFrom, langTo);
            UpdateRatesDisplay();
        }

        /// <summary>
        /// Empties both the set and the table before Session refills the set, so rows from the
        /// previous video cannot linger.
        /// </summary>
        internal void LoadSubtitles() {
            Subtitles.Clear();
            EditorTable.Clear();
            Session.LoadSubtitles(Subtitles);
        }

        /// <summary>
        /// An online video hides the subtitle editor and the waveform and gives their 140 px to the
        /// player: box height 304 becomes 444 and the viewer moves from y 314 to y 454. Each branch
        /// first checks cvsSubEditor.Visible, so repeated calls with the same kind of video do not
        /// add or remove the 140 px twice.
        /// </summary>
        private void Layout(VideoData video) {
            if (video != null && video.IsOnlineVideo) {
                if (cvsSubEditor.Visible) {
                    cvsSubEditor.Visible = false;
                    cvsLeft.Width = this.Width;
                    box.Height += 140;
                    cvsLeft.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    cvsSound.Visible = false;
                    Viewer.Location = new Point(Viewer.Location.X, Viewer.Location.Y + 140);
                    Viewer.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    Viewer.Width = this.Width;
                }
            }
            else {
                if (!cvsSubEditor.Visible) {
                    cvsSubEditor.Visible = true;
                    cvsLeft.Width = 600;
                    box.Height -= 140;
                    cvsLeft.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
                    cvsSound.Visible = true;
                    Viewer.Location = new Point(Viewer.Location.X, Viewer.Location.Y - 140);
                    Viewer.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
                    Viewer.Width = 600;
                }
            }
        }

        /// <summary>
        /// Closes the current media, sets the layout, then takes the VideoData that Session.Load
        /// resolved rather than the argument. The slider's Duration is read from _totalTime only
        /// after the media load, so it reflects the new file.
        /// </summary>
        public void LoadVideo(VideoData video) {
            CloseVideo(false);
            btnZoomInSoundDisplay.Visible = true;
            btnZoomOutSoundDisplay.Visible = true;
            Layout(video);
            Session.Load(video);
            video = Session.Video;
            _video = video;
            LoadSubtitles();
            toolTip.SetToolTip(box, _videoPath);
            FrmNote.ShowDialog(SR.LoadingvideoSR + " ... ", 1000);
            LoadVideo(video.VideoPath, video.Title);

            if (Setting.IsProVersionRealtimePreviewEnabled) {
                SubContext.IsEnabled = true;
                _player.UpdateBtnPreview();
            }

            _trace.Clips = video.EditableClips;
            _trace.Duration = _totalTime;
            tableHeader.LangFrom = video.LangFrom;
            tableHeader.LangTo = video.LangTo;
            tableHeader.Reload();
            UpdateSubStyle();
            UpdateRatesDisplay();
            SetSubEditorStyle(false);
        }

        /// <summary>
        /// With real-time preview enabled, also drops the preview subtitle and turns the render
        /// context off, then clears the player tooltip.
        /// </summary>
        public override void  CloseVideo(bool stopVlcPlayer = false) {
 	        base.CloseVideo(stopVlcPlayer);
            if (Setting.IsProVersionRealtimePreviewEnabled) {
                SubContext.Subtitle = null;
                SubContext.IsEnabled = false;
            }
            toolTip.SetToolTip(box, "");
        }

        /// <summary>
        /// Reduces to: a video is open and it is either online or a reader exists; a local file
        /// without a reader cannot play.
        /// </summary>
        protected override bool CanPlay {
            get {
                return _video != null && (!(_video != null && !_video.IsOnlineVideo) || _reader != null);
            }
        }

        /// <summary>
        /// Seeks to the start before refilling the set from Session; unlike LoadSubtitles(), the
        /// table is not cleared here.
        /// </summary>
        internal void ReloadSubtitles() {
            Seek(0, 0, true);
            Subtitles.Clear();
            Session.LoadSubtitles(Subtitles);
            FireVideoChangedEvent();
        }

        /// <summary>
        /// Drops the session video, empties the set and resets the pager count to 0.
        /// </summary>
        protected override void ClearCore() {
            Session.Video = null;
            Subtitles.Clear();
            pager.Count = 0;
        }

        #region updateDisplay

        /// <summary>
        /// Runs on each time update. The style precedence is: none when no video is open, else the
        /// video's style, replaced by the subtitle's own style when it has one; Invalidate then
        /// repaints the player with that context.
        /// </summary>
        protected override void AfterTime(double time) {
            cvsSound.UpdateTmpSubtitle(time);
            SubtitleInfo sub = null;
            if (Subtitles != null)
                sub = Subtitles.FindCurrent(time);
            SubContext.Subtitle = sub;
            if (_video == null)
                SubContext.SubStyle = null;
            else
                SubContext.SubStyle = _video.SubStyle;
            if (sub != null && sub.SubStyle != null) {
                SubContext.SubStyle = sub.SubStyle;
            }
            _player.Invalidate();
        }

        /// <summary>
        /// While _traceTimer exists the slider is left alone. Otherwise the playback rate is scaled
        /// to the slider range: rate 0.25 with Maximum 1000000 gives 250000, set without going
        /// through the Value property that trace_ValueChanged listens to.
        /// </summary>
        protected override void UpdateTimeDisplayCore(double rate) {
            if (_traceTimer != null)
                return;
            trace.SetValueWithOutFireVideoChangedEvent((int)(rate * trace.Maximum));
        }

        #endregion

        #region buttons

        /// <summary>
        /// Both Seek arguments get the same target; no bounds are applied here, so near the end or
        /// the start the value can fall outside the video.
        /// </summary>
        private void btnForward_Click(object sender, EventArgs e) {
            Seek(Current + 10, Current + 10, true);
        }

        private void btnRewind_Click(object sender, EventArgs e) {
            Seek(Current - 10, Current - 10, true);
        }

        #endregion

        #endregion

        internal void SaveText() {
            EditorTable.SaveText();
        }

        /// <summary>
        /// Resets the paused time before emptying both the local set and the session copy.
        /// </summary>
        public void ClearSubtitles() {
            ResetPausedTime();
            Subtitles.Clear();
            Session.ClearSubtitles();
        }

        /// <summary>
        /// Clears the chosen text columns and saves without any confirmation;
        /// ClearSubtitles(ClearMode) asks first.
        /// </summary>
        public void ClearContents(bool clearRawText, bool clearTransText) {
            Subtitles.ClearContents(clearRawText, clearTransText);
            Session.Save(false);
        }

        public void UpdateSubSetting() {
            Viewer.UpdateSetting();
        }

        /// <summary>
        /// Needs a reader. It pauses playback and seeks the reader to 0 before the dialog reads
        /// from it, and disables the workspace controls during the modal dialog; they are
        /// re-enabled whether the dialog returns OK or not. Any mode not listed gets the
        /// image-based timeline message.
        /// </summary>
        public void AutoCreateSubtitles(AutoTimelineMode mode) {
            if (_reader == null)
                return;
            Pause();
            _reader.Seek(0, false);
            //创建时间轴过程中，禁止操作按钮
            FormClassHelper.EnableControls(this, false);
            var form = new FrmAutoTimeline();
            form.Reader = _reader;
            form.Mode = mode;
            if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                var list = form.Subtitles;
                LoadSubtitles(list);
                if (mode == AutoTimelineMode.Audio)
                    ShowMessage(SR.SpeechAutoTimelineSR);
                else if (mode == AutoTimelineMode.OnlyHeadAndTails)
                    ShowMessage(SR.CutHeadEndSR);
                else if (mode == AutoTimelineMode.OnlyTail)
                    ShowMessage(SR.CutEndSR);
                else
                    ShowMessage(SR.ImageAutoTimeLineSR);
            }
            
            //创建时间轴结束后，启用按钮
            FormClassHelper.EnableControls(this, true);
        }

        /// <summary>
        /// Keeps only subtitles whose start and end both fall in editable time of
        /// AccountSession.Instance.Video; a subtitle that starts inside an editable clip but ends
        /// outside it is dropped. FrozenVideoData is raised only while the local set is rebuilt,
        /// and lowered before Session.ReplaceSubtitles receives the same filtered list.
        /// </summary>
        public void LoadSubtitles(List<SubtitleInfo> list) {
            var list1 = new List<SubtitleInfo>();
            foreach (var sub in list) {
                if (AccountSession.Instance.Video.IsTimeEditable(sub.Start) && AccountSession.Instance.Video.IsTimeEditable(sub.End)) {
                    list1.Add(sub);
                }
            }
            Session.FrozenVideoData = true;
            Subtitles.Clear();
            Subtitles.AddRange(list1, true);

            Session.FrozenVideoData = false;
            Session.ReplaceSubtitles(list1);
            Seek(0, 0, true);
            UpdateCommands();
            UpdateTimeDisplay();
            if (OnStatusMsgChange != null)
                OnStatusMsgChange("完毕");
            FireVideoChangedEvent();
            UpdateRatesDisplay();
        }

        public void UpdateSubStyle() {
            Viewer.UpdateSetting();
        }

        /// <summary>
        /// With no video the header shows plain titles and 0% rates. Otherwise the raw title gains
        /// the source language name in full-width brackets when LangsHelper knows the code;
        /// TransTitle is only written in the no-video branch.
        /// </summary>
        void UpdateRatesDisplay() {
            if (Subtitles == null)
                return;

            if (Session.Video == null) {
                tableHeader.RawTitle = SR.OriginalTextSR;
                tableHeader.TransTitle = SR.TranslationSR;

                tableHeader.RawRate = 0;
                tableHeader.TranslateRate = 0;
            }
            else {
                var txt = SR.OriginalTextSR;
                var lang = LangsHelper.Find(Session.Video.LangFrom);
                if (lang != null)
                    txt += "（" + lang.Title + "）";
                tableHeader.RawTitle = txt;
                tableHeader.RawRate = Subtitles.RawRate;
                tableHeader.TranslateRate = Subtitles.TransRate;
            }
        }

        #region switchvideo

        void btnNext1_Click(object sender, EventArgs e) {
            Seek(Current + 1, Current + 1, true);
        }

        private void btnPrev1_Click(object sender, EventArgs e) {
            Seek(Current - 1, Current - 1, true);
        }

        #endregion

        #region 添加字幕提示控件

        /// <summary>
        /// Only the first call creates and starts the 3000 ms timer; calls while it is pending show
        /// the hint without restarting it, so the hint hides 3 s after that first call.
        /// </summary>
        public void ShowAddSubNote() {
            AddSubNote.Visible = true;
            if (_subnoteTimer == null) {
                _subnoteTimer = new Timer();
                _subnoteTimer.Interval = 3000;
                _subnoteTimer.Start();
                _subnoteTimer.Tick += SubnoteTimer_Tick;
            }
        }

        /// <summary>
        /// Stops the timer and clears the field so the next ShowAddSubNote creates a fresh one.
        /// </summary>
        private void SubnoteTimer_Tick(object sender, EventArgs e) {
            var t = sender as Timer;
            t.Stop();
            AddSubNote.Visible = false;
            _subnoteTimer = null;
        }

        private void AddSubNote_Click(object sender, EventArgs e) {
            AddSubNote.Visible = false;
        }

        #endregion

        #region 清除字幕

        void ClearTimeline() {
            ClearSubtitles(ClearMode.Timeline);
        }

        void ClearRaw() {
            ClearSubtitles(ClearMode.Raw);
        }

        void ClearTranslate() {
            ClearSubtitles(ClearMode.Translate);
        }

        /// <summary>
        /// Needs an open video. Nothing changes unless the user confirms; Raw and Translate clear
        /// only their text columns and save, while Timeline removes all subtitles through
        /// ClearSubtitles().
        /// </summary>
        private void ClearSubtitles(ClearMode mode) {
            if (_video == null) {
                FrmMessageBox.Show(SR.FirstOpenVideoSR, false);
                return;
            }
            string msg = "";
            switch (mode) {
                case ClearMode.Raw:
                    msg = SR.ConfirmSR + SR.ClearOriSR + "?";
                    break;
                case ClearMode.Translate:
                    msg = SR.ConfirmSR + SR.ClearTransSR + "?";
                    break;
                default:
                    msg = SR.ConfirmSR + SR.ClearTimelineSR + "?";
                    break;
            }
            if (FrmMessageBox.Show(msg, true) == DialogResult.OK) {
                switch (mode) {
                    case ClearMode.Raw:
                        ClearContents(true, false);
                        ShowMessage(SR.ClearOriSR);
                        break;
                    case ClearMode.Translate:
                        ClearContents(false, true);
                        ShowMessage(SR.ClearTransSR);
                        break;
                    default:
                        ClearSubtitles();
                        ShowMessage(SR.ClearTimelineSR);
                        break;
                }
            }
        }

        #endregion

        /// <summary>
        /// Ignored with no video, an online video or paused playback. 0x100 and 0x101 are the Win32
        /// key-down and key-up messages, forwarded to the waveform as press and release.
        /// </summary>
        internal void PressSpace(ref Message msg) {
            if (_video == null || _video.IsOnlineVideo)
                return;
            if (Paused)
                return;
            if (msg.Msg == 0x100) {
                cvsSound.PressSpaceDown();
            }
            else if (msg.Msg == 0x101) {
                cvsSound.PressSpaceUp();
            }
        }

        /// <summary>
        /// Applies the same background to the editor panel, the pager and the table so they stay
        /// one colour.
        /// </summary>
        internal void SetSubEditorStyle(bool deepColor) {
            var bg = deepColor ? Setting.SubEditorDeepBgColor : Setting.SubEditorLightBgColor;
            cvsSubEditor.BackColor = bg;
            pager.SetBgColor(bg);
            EditorTable.BackColor = bg;
        }

        /// <summary>
        /// With no video open, draws the welcome text centred in a 20 px band at the table's
        /// vertical middle.
        /// </summary>
        private void EditorTable_Paint(object sender, PaintEventArgs e) {
            if (Session.Video == null) {
                var g = e.Graphics;
                GraphicsHelper.DrawString(g, SR.Welcom2SR, new Rectangle(0, this.EditorTable.Height / 2 - 10, this.EditorTable.Width, 20), new SubtitleStyle() { FontAlign = "center", FontName = "Microsoft YaHei", FontColor = Color.White.ToArgb(), FontSize = 10 }, false);
            }
        }

        /// <summary>
        /// Reads swords.txt from the current working directory; lines are trimmed and blank ones
        /// skipped. Checks run in order: file present, at least one word, video open, and both
        /// source and target language CN or EN.
        /// </summary>
        internal void DetectSensitivePart() {
            //敏感词文件加载
            var file = "swords.txt";
            if (!File.Exists(file)) {
                FrmMessageBox.Show(SR.SwordsWarnSR, false);
                return;
            }
            var list = new List<string>();
            var lst = File.ReadAllLines(file);
            foreach (var v in lst) {
                var w = v.Trim();
                if (!string.IsNullOrEmpty(w)) {
                    list.Add(w);
                }
            }
            if (list.Count == 0) {
                FrmMessageBox.Show(SR.SwordsInfoSR, false);
                return;
            }
            //文件敏感词文件检查
            if (Session.Video == null) {
                FrmMessageBox.Show(SR.FirstOpenVideoSR, false);
                return;
            }
            var video = Session.Video;
            if (video.LangFrom != "CN" && video.LangFrom != "EN"
                     || (video.LangTo != "CN" && video.LangTo != "EN")) {
                FrmMessageBox.Show(SR.OnlySupportEnCnSR, false);
                return;
            }
            Pause();
            var form = new FrmSensitivePartDetect();
            form.LangFrom = video.LangFrom;
            form.LangTo = video.LangTo;
            form.Reader = Reader;
            form.FilterWords = list;
            // A null result is ignored and an empty list only shows a message; otherwise the list
            // goes through LoadSubtitles(list), so its editable-time filter also applies here.
            if (form.PopUp() == DialogResult.OK) {
                if (form.Subtitles != null) {
                    if (form.Subtitles.Count == 0) {
                        FrmMessageBox.Show(SR.NoSensitiveSR, false);
                    }
                    else
                        LoadSubtitles(form.Subtitles);
                }
            }
        }

        /// <summary>
        /// The output is named after the video's FileHash with ".ahash" appended, or
        /// "_audiohash.ahash" when there is no hash, and is written into the video's folder; a hash
        /// of "abc" gives abc.ahash next to the video.
        /// </summary>
        internal void SaveAudioHashFeatures() {
            if (Session.Video == null) {
                FrmMessageBox.Show(SR.FirstOpenVideoSR, false);
                return;
            }
            var hash = Session.Video.FileHash;
            if (hash == null)
                hash = "_audiohash";
            hash += ".ahash";
            var video = new FileInfo(Session.Video.VideoPath);
            var output = Path.Combine(video.Directory.FullName, hash);
            VideoHelper.CalcAndSaveAudioHashFeatures(Session.Video.VideoPath, output, 200);
            FrmMessageBox.Show(SR.SaveAudioFileSR + "：" + output, false);
        }

        /// <summary>
        /// The waveform is redrawn only when Setting reports that the zoom level changed.
        /// </summary>
        private void btnZoomInSoundDisplay_Click(object sender, EventArgs e) {
            if (Setting.ZoomInSoundDisplay())
                cvsSound.UpdateDisplay();
        }

        private void btnZoomOutSoundDisplay_Click(object sender, EventArgs e) {
            if (Setting.ZoomOutSoundDisplay())
                cvsSound.UpdateDisplay();
        }
    }
}
