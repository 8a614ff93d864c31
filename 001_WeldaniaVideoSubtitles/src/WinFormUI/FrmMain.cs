using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Weldania.Utils;
using Weldania.Video.Subtitles.Serialize;
using Weldania.Video.Subtitles.WinFormUI.Controls;
using Weldania.Video.Subtitles.WinFormUI.FlatUI.Controls;
using Weldania.Video.Subtitles.WinFormUI.Language;

namespace Weldania.Video.Subtitles.WinFormUI
{
    /// <summary>
    /// The main window. The editor edition holds the workspace with the left command bar and the
    /// top and user menus; the player edition holds UCComboPlayer. Program sets
    /// DefaultVideoPath, which is opened once the window shows.
    /// </summary>
    public class FrmMain : Form, IMessageFilter
    {
        public static FrmMain Instance;

        public string DefaultVideoPath { get; set; }

        private UCWorkspace _workspace;
        private UCMainBar _mainBar;
        private readonly Panel _topBar = new Panel { Dock = DockStyle.Top, Height = 40 };
        private readonly FlowLayoutPanel _menuButtons = new FlowLayoutPanel { Dock = DockStyle.Right, AutoSize = true, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(0, 12, 10, 0) };
        private readonly Label _lbStatus = new Label { AutoSize = true, Location = new Point(12, 12), ForeColor = Color.White };
        private readonly UCTopCmdList _topCmdList = new UCTopCmdList { Width = 200, Visible = false };
        private readonly UCUserCmdList _userCmdList = new UCUserCmdList { Width = 160, Visible = false };
        private bool _tapModeUsed;

        public FrmMain(bool isPlayerVersion)
        {
            Instance = this;
            StartPosition = FormStartPosition.CenterScreen;
            Setting.Load();
            AccountSession.Instance = new AccountSession();
            AccountSession.Instance.OnStateChange = msg => FormClassHelper.InvokeAction(this, () => Text = AccountSession.Instance.ExeTitle);
            Text = AccountSession.Instance.ExeTitle;
            if (isPlayerVersion)
            {
                // The player edition: the player under the top bar with the basic menus.
                ClientSize = new Size(1280, 760);
                var player = new UCComboPlayer { Dock = DockStyle.Fill };
                // Program starts the editor edition, so the language menu's host is set here.
                Program.MainUI = this;
                FormClosed += (s, e) => player.CloseVideo(true);
                TAction openFile = () => FormHelper.OpenFile(this, path => PlayVideo(player, path, false), Setting.VideoFileFilter);
                player.BindEvent(openFile, () => PlayVideo(player, player.GetUrl(), true));
                player.OnStatusMsgChange = msg => FormClassHelper.InvokeAction(this, () => _lbStatus.Text = msg);
                FrmSideBox sideBox = null;
                player.OnBarrageButtonClick = () => (sideBox ?? (sideBox = new FrmSideBox(this, player))).Toggle();
                _topCmdList.OnOpenVideoFile = Menu(_topCmdList, openFile);
                _topCmdList.OnOpenOnlineVideo = Menu(_topCmdList, player.ShowIndexPage);
                _topCmdList.OnAutoSubSetting = Menu(_topCmdList, () => Popup(new FrmAudioSegSetting
                {
                    Threshold = Setting.AutoSubParams.Threshold,
                    SplitTimeSpanMS = Setting.AutoSubParams.SplitTimeSpanMS,
                    HeadExtendMS = Setting.AutoSubParams.HeadExtendMS,
                    TailExtendMS = Setting.AutoSubParams.TailExtendMS
                }));
                _topCmdList.OnRecogSetting = Menu(_topCmdList, () => Popup(new FrmEngineSetting()));
                _topCmdList.OnUploadAutoSubtitle = Menu(_topCmdList, () => UploadAutoSubtitles(player.VideoData));
                _topCmdList.Init(false);
                AddBars(false, player);
                return;
            }

            ClientSize = new Size(1472, 781);
            _workspace = new UCWorkspace();
            _workspace.Session = AccountSession.Instance;
            AccountSession.Instance.Player = _workspace;
            _workspace.OnOpenVideo = () => FormHelper.OpenFile(this, OpenVideo, Setting.VideoFileFilter);
            _workspace.OnOpenFile = OpenVideo;
            _workspace.OnOpenSubtitleFile = ImportSubtitles;
            _workspace.OnStatusMsgChange = msg => _lbStatus.Text = msg;
            var box = new MainBox { Dock = DockStyle.Fill };
            box.Add(_workspace);

            _mainBar = new UCMainBar { Dock = DockStyle.Left, Width = 72 };
            _mainBar.OnAllInOne = item => AutoAll();
            _mainBar.OnAutoTimelineByAudio = item => AutoTimeline(AutoTimelineMode.Audio);
            _mainBar.OnAutoTimelineByVideo = item => AutoTimeline(AutoTimelineMode.Video);
            _mainBar.OnClipMediaHeadAndTail = item => AutoTimeline(AutoTimelineMode.OnlyHeadAndTails);
            _mainBar.OnClipMediaTail = item => AutoTimeline(AutoTimelineMode.OnlyTail);
            _mainBar.OnTapMode = item => ToggleTapMode();
            _mainBar.OnRecogAudio = item => AutoRecog(SubtitleRecogMode.Speech);
            _mainBar.OnRecogVideo = item => AutoRecog(SubtitleRecogMode.ImageBottom);
            _mainBar.OnRecogMediaHeadAndTail = item => AutoRecog(SubtitleRecogMode.Image);
            _mainBar.OnImport = item => ImportSubtitles(null);
            _mainBar.OnAutoTranslate = item => AutoTranslate();
            _mainBar.OnExportText = item => ExportHelper.Export(_workspace.Subtitles, _workspace.ExportMode, _workspace.TotalTime, _workspace.FrameWidth, _workspace.FrameHeight);
            _mainBar.OnSave = item => Save();
            _mainBar.OnShowGroupCmdList = list =>
            {
                _mainBar.Parent.Controls.Add(list);
                list.BringToFront();
            };
            _mainBar.InitCmdBar();

            _topCmdList.OnOpenVideoFile = Menu(_topCmdList, _workspace.OnOpenVideo);
            _topCmdList.OnOpenVideoList = Menu(_topCmdList, () => Popup(new FrmVideoList { OnOpen = LoadVideo }));
            _topCmdList.OnSetShortcutKey = Menu(_topCmdList, () => Popup(new FrmShortcutKeys()));
            _topCmdList.OnRecogSetting = Menu(_topCmdList, () => Popup(new FrmEngineSetting()));
            _topCmdList.OnSave = Menu(_topCmdList, Save);
            _topCmdList.OnSaveAudioHashFeatures = Menu(_topCmdList, _workspace.SaveAudioHashFeatures);
            _topCmdList.OnSensitivePartDetect = Menu(_topCmdList, _workspace.DetectSensitivePart);
            _topCmdList.Init(true);
            _userCmdList.OnShowTasks = Menu(_userCmdList, ShowTasks);
            AddBars(true, box, _mainBar);

            ElevatedDragDropManager.Instance.EnableDragDrop(this);
            ElevatedDragDropManager.Instance.ElevatedDragDrop += (s, e) =>
            {
                if (e.HWnd == Handle && e.Files.Count > 0) OpenFile(e.Files[0]);
            };
            Application.AddMessageFilter(this);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (_workspace != null && !string.IsNullOrEmpty(DefaultVideoPath)) OpenFile(DefaultVideoPath);
            AccountCommands.Start();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            Application.RemoveMessageFilter(this);
            if (_workspace != null) _workspace.CloseVideo(true);
            base.OnFormClosed(e);
        }

        /// <summary>
        /// In tap mode, while a local video plays, Space goes to the workspace: a press opens a
        /// subtitle and the next press closes it. Otherwise Space reaches the focused control.
        /// </summary>
        public bool PreFilterMessage(ref Message m)
        {
            if ((m.Msg == 0x100 || m.Msg == 0x101) && (Keys)(int)m.WParam == Keys.Space
                && _workspace != null && AccountSession.Instance.PatMode && ContainsFocus
                && _workspace.Session.Video != null && !_workspace.Session.Video.IsOnlineVideo && !_workspace.Paused)
            {
                _workspace.PressSpace(ref m);
                return true;
            }
            return false;
        }

        #region menus

        /// <summary>
        /// The user menu (its handlers set before Init) and the top bar, the same in both editions,
        /// added after the edition's own controls.
        /// </summary>
        private void AddBars(bool isProVersion, params Control[] content)
        {
            _userCmdList.OnShowMyInfo = Menu(_userCmdList, AccountCommands.ShowMyInfo);
            _userCmdList.OnShowMsgs = Menu(_userCmdList, ShowMessages);
            _userCmdList.OnSignOut = Menu(_userCmdList, SignOut);
            _userCmdList.Init(isProVersion);
            _topBar.BackColor = Setting.ThemeColor;
            _topBar.Controls.Add(_lbStatus);
            _topBar.Controls.Add(_menuButtons);
            AddMenuButton(SR.PersonalCenterSR, _userCmdList);
            AddMenuButton(SR.SetSR, _topCmdList);
            Controls.AddRange(content);
            Controls.Add(_topBar);
            Controls.Add(_topCmdList);
            Controls.Add(_userCmdList);
        }

        /// <summary>
        /// A button on the right of the top bar that shows or hides the menu below it.
        /// </summary>
        private void AddMenuButton(string text, UCBaseCmdList menu)
        {
            var btn = new Label { Text = text, AutoSize = true, ForeColor = Color.White, Cursor = Cursors.Hand, Margin = new Padding(10, 0, 10, 0) };
            btn.Click += (s, e) =>
            {
                menu.Visible = !menu.Visible;
                menu.Location = PointToClient(btn.PointToScreen(new Point(btn.Width - menu.Width, btn.Height + 8)));
                menu.BringToFront();
            };
            _menuButtons.Controls.Add(btn);
        }

        /// <summary>
        /// A menu item's handler: the menu closes, then the work runs.
        /// </summary>
        private static TAction Menu(Control menu, TAction work)
        {
            return () =>
            {
                menu.Visible = false;
                work();
            };
        }

        private static void Popup(Form frm)
        {
            using (frm) frm.ShowDialog();
        }

        #endregion

        #region opening files

        /// <summary>
        /// .srt and .ass files are imported as subtitles; any other file is opened as the video.
        /// </summary>
        private void OpenFile(string path)
        {
            string ext = Path.GetExtension(path).ToLower();
            if (ext == ".srt" || ext == ".ass")
                ImportSubtitles(path);
            else
                OpenVideo(path);
        }

        /// <summary>
        /// Opens the saved project of this file when there is one: the same path, or after
        /// confirmation the project of a file with the same name or content (rebound to this path
        /// when its own file is gone). Otherwise a new project is made for the file.
        /// </summary>
        private void OpenVideo(string path)
        {
            if (!File.Exists(path))
            {
                FrmMessageBox.Show(SR.FileNotExistSR, false);
                return;
            }
            List<VideoData> videos = AccountSession.Instance.GetLocalVideos();
            VideoData video = CommonHelper.FindVideoData(videos, path);
            var file = new FileInfo(path);
            string hash = CommonHelper.CalcFileHash(path);
            if (video == null)
            {
                VideoMatchResult match = CommonHelper.Match(videos, file.Name, hash);
                if (match.NeedConfirm() && FrmMessageBox.Show(match.GetMatchTypeString() + "\n" + match.GetOpenActionName() + "?",
                    SR.ConfirmSR, MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    video = match.Match;
                    if (!match.HasLocalVideo())
                    {
                        video.VideoPath = path;
                        video.VideoFileName = file.Name;
                        video.FileHash = hash;
                    }
                }
            }
            if (video == null)
            {
                video = new VideoData
                {
                    VideoId = AccountSession.CreateGuid(),
                    Title = CommonHelper.GetValidTitle(videos, CommonHelper.GetFileNameWithNoPostfix(path)),
                    VideoPath = path,
                    VideoFileName = file.Name,
                    FileHash = hash,
                    LangFrom = "CN",
                    LangTo = "EN",
                    CreatedAt = DateTime.Now,
                    Account = AccountSession.Instance.AccountId
                };
            }
            LoadVideo(video);
        }

        private void LoadVideo(VideoData video)
        {
            if (!File.Exists(video.VideoPath))
            {
                FrmMessageBox.Show(SR.FileNotExistSR, false);
                return;
            }
            try
            {
                _workspace.LoadVideo(video);
            }
            catch (Exception ex)
            {
                Log.Save(ex);
                FrmMessageBox.Show(ex.Message, false);
            }
        }

        #endregion

        #region commands

        /// <summary>
        /// A file, or a URL typed on the player's index page; a video that cannot be played is
        /// reported.
        /// </summary>
        private static void PlayVideo(UCComboPlayer player, string path, bool isOnlineVideo)
        {
            if (string.IsNullOrEmpty(path)) return;
            try
            {
                player.PlayVideo(path, isOnlineVideo);
            }
            catch (Exception ex)
            {
                Log.Save(ex);
                FrmMessageBox.Show(ex.Message, false);
            }
        }

        /// <summary>
        /// The lab's upload of the player's automatic subtitles to the cloud cache (AutoSubSession),
        /// under the id the player looks them up by: the file hash, or "url" and the path's hash
        /// for an online video.
        /// </summary>
        private void UploadAutoSubtitles(VideoData video)
        {
            if (video == null || video.Subtitles == null || video.Subtitles.Count == 0)
            {
                FrmMessageBox.Show(SR.NoDataSaveSR, false);
                return;
            }
            var data = new VideoData
            {
                VideoId = video.IsOnlineVideo ? "url" + Math.Abs(video.VideoPath.GetHashCode()) : video.FileHash,
                Title = video.Title,
                LangFrom = video.LangFrom,
                LangTo = video.LangTo,
                IsOnlineVideo = video.IsOnlineVideo,
                Subtitles = new List<SubtitleData>(video.Subtitles)
            };
            new AsyncInvoke<bool>(() => AutoSubSession.Instance.Add(data))
                .OnComplete(ok => FormClassHelper.InvokeAction(this, () =>
                {
                    if (ok) _lbStatus.Text = SR.SaveSuccessSR;
                    else AutoSubSession.Instance.ShowWebRequestError();
                }))
                .AsyncRun();
        }

        private bool HasVideo()
        {
            if (_workspace.Reader != null && AccountSession.Instance.Video != null) return true;
            FrmMessageBox.Show(SR.FirstOpenVideoSR, false);
            return false;
        }

        /// <summary>
        /// Copies of the timeline's subtitles for a job dialog, whose worker thread fills them; the
        /// editor shows them once the dialog ends with OK.
        /// </summary>
        private List<SubtitleInfo> GetSubtitles()
        {
            var list = new List<SubtitleInfo>();
            for (int i = 0; i < _workspace.Subtitles.Count; i++)
                list.Add(_workspace.Subtitles[i].Clone());
            return list;
        }

        private void AutoTimeline(AutoTimelineMode mode)
        {
            if (HasVideo()) _workspace.AutoCreateSubtitles(mode);
        }

        private void AutoAll()
        {
            if (!HasVideo()) return;
            var video = AccountSession.Instance.Video;
            var frm = new FrmAutoAll { Reader = _workspace.Reader, LangFrom = video.LangFrom, LangTo = video.LangTo };
            if (frm.ShowDialog() == DialogResult.OK) _workspace.LoadSubtitles(frm.Subtitles);
        }

        /// <summary>
        /// Recognition fills the text of the subtitles on the timeline, so it needs one. Every line
        /// is heard again, as after a restart, where the recognised flag isn't kept.
        /// </summary>
        private void AutoRecog(SubtitleRecogMode mode)
        {
            if (!HasVideo()) return;
            if (_workspace.Subtitles.Count == 0)
            {
                FrmMessageBox.Show(SR.TimelineWarnSR, false);
                return;
            }
            List<SubtitleInfo> subtitles = GetSubtitles();
            subtitles.ForEach(s => s.IsRecognized = false);
            var frm = new FrmAutoRecog
            {
                Mode = mode,
                LangFrom = AccountSession.Instance.Video.LangFrom == "EN" ? Langs.ENG : Langs.CHN,
                Reader = _workspace.Reader,
                Subtitles = subtitles
            };
            if (frm.ShowDialog() == DialogResult.OK) _workspace.LoadSubtitles(frm.Subtitles);
        }

        private void AutoTranslate()
        {
            if (!HasVideo()) return;
            if (_workspace.Subtitles.Count == 0)
            {
                FrmMessageBox.Show(SR.SubWarnSR, false);
                return;
            }
            var video = AccountSession.Instance.Video;
            var frm = new FrmAutoTranslate { LangFrom = video.LangFrom, LangTo = video.LangTo, Subtitles = GetSubtitles() };
            if (frm.ShowDialog() == DialogResult.OK) _workspace.LoadSubtitles(frm.Subtitles);
        }

        /// <summary>
        /// path fills the import form's file box; null leaves it to be chosen there.
        /// </summary>
        private void ImportSubtitles(string path)
        {
            if (AccountSession.Instance.Video == null)
            {
                FrmMessageBox.Show(SR.FirstOpenVideoSR, false);
                return;
            }
            var frm = new Forms.FrmImportSub { Session = AccountSession.Instance, Path = path };
            if (frm.ShowDialog() == DialogResult.OK) _workspace.ReloadSubtitles();
        }

        /// <summary>
        /// The first time tap mode starts, the message also tells how it works.
        /// </summary>
        private void ToggleTapMode()
        {
            var session = AccountSession.Instance;
            session.PatMode = !session.PatMode;
            _lbStatus.Text = !session.PatMode ? Setting.MsgClosePatMode : _tapModeUsed ? Setting.MsgEnablePatMode : Setting.MsgFirstEnablePatMode;
            _tapModeUsed = true;
        }

        private void Save()
        {
            if (AccountSession.Instance.Video == null)
            {
                FrmMessageBox.Show(SR.NoDataSaveSR, false);
                return;
            }
            _workspace.SaveText();
            AccountSession.Instance.Save(true);
            _lbStatus.Text = SR.SaveSuccessSR;
        }

        /// <summary>
        /// The message centre; its task tab opens the team tasks in the editor edition, which alone
        /// offers them in the user menu.
        /// </summary>
        private void ShowMessages()
        {
            using (var frm = new Form { Text = SR.MsgCenterSR, ClientSize = new Size(480, 400), StartPosition = FormStartPosition.CenterParent, ShowInTaskbar = false })
            {
                var panel = new UCInfoCenter { Dock = DockStyle.Fill, Workspace = _workspace, OnShowTasks = _workspace != null ? (Action)ShowTasks : null };
                frm.Controls.Add(panel);
                panel.Init();
                panel.UpdateDisplay();
                frm.ShowDialog(this);
            }
        }

        /// <summary>
        /// The team tasks; a task opened from the list is loaded once the list has closed.
        /// </summary>
        private void ShowTasks()
        {
            if (!UIHelper.EnsureLogin(Strings.NeedLogin)) return;
            VideoData chosen = null;
            using (var frm = new Form { Text = SR.SubtitleTaskSR, ClientSize = new Size(900, 480), StartPosition = FormStartPosition.CenterParent, ShowInTaskbar = false })
            {
                var list = new UCTaskList { Dock = DockStyle.Fill, OnLoadVideo = video => { chosen = video; frm.Close(); } };
                frm.Controls.Add(list);
                list.UpdateDisplay();
                list.UpdateTasks();
                frm.ShowDialog(this);
            }
            if (chosen != null) TeamSession.Instance.PrepairLoadVideoData(chosen, LoadVideo);
        }

        private void SignOut()
        {
            AccountSession.Instance.SignOut(err => FrmMessageBox.Show(err, false),
                () => FrmMessageBox.Show(SR.AccountSuccessfullyExitedSR, false));
        }

        #endregion
    }
}
