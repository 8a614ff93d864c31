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
                // The player edition: its joins come with its own issue.
                ClientSize = new Size(1280, 760);
                Controls.Add(new UCComboPlayer { Dock = DockStyle.Fill });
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
            _mainBar.OnExportText = item => ExportHelper.Export(_workspace.Subtitles, "11", _workspace.TotalTime, _workspace.FrameWidth, _workspace.FrameHeight);
            _mainBar.OnSave = item => Save();
            _mainBar.OnShowGroupCmdList = list =>
            {
                _mainBar.Parent.Controls.Add(list);
                list.BringToFront();
            };
            _mainBar.InitCmdBar();

            _topCmdList.OnOpenVideoFile = Menu(_topCmdList, _workspace.OnOpenVideo);
            _topCmdList.OnOpenVideoList = Menu(_topCmdList, ShowVideoList);
            _topCmdList.OnSetShortcutKey = Menu(_topCmdList, EditShortcutKeys);
            _topCmdList.OnRecogSetting = Menu(_topCmdList, EditEngineSettings);
            _topCmdList.OnSave = Menu(_topCmdList, Save);
            _topCmdList.OnSaveAudioHashFeatures = Menu(_topCmdList, _workspace.SaveAudioHashFeatures);
            _topCmdList.OnSensitivePartDetect = Menu(_topCmdList, _workspace.DetectSensitivePart);
            _topCmdList.Init(true);
            _userCmdList.OnShowMsgs = Menu(_userCmdList, ShowMessages);
            _userCmdList.OnSignOut = Menu(_userCmdList, SignOut);
            _userCmdList.Init(true);

            _topBar.BackColor = Setting.ThemeColor;
            _topBar.Controls.Add(_lbStatus);
            AddMenuButton(SR.PersonalCenterSR, _userCmdList);
            AddMenuButton(SR.SetSR, _topCmdList);
            Controls.Add(box);
            Controls.Add(_mainBar);
            Controls.Add(_topBar);
            Controls.Add(_topCmdList);
            Controls.Add(_userCmdList);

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
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            Application.RemoveMessageFilter(this);
            if (_workspace != null) _workspace.CloseVideo(true);
            base.OnFormClosed(e);
        }

        /// <summary>
        /// In tap mode Space goes to the workspace: while playing, a press opens a subtitle and the
        /// next press closes it.
        /// </summary>
        public bool PreFilterMessage(ref Message m)
        {
            if ((m.Msg == 0x100 || m.Msg == 0x101) && (Keys)(int)m.WParam == Keys.Space
                && _workspace != null && AccountSession.Instance.PatMode && ContainsFocus)
            {
                _workspace.PressSpace(ref m);
                return true;
            }
            return false;
        }

        #region menus

        /// <summary>
        /// A button on the top bar, right-aligned, that shows or hides the menu below it.
        /// </summary>
        private void AddMenuButton(string text, UCBaseCmdList menu)
        {
            var btn = new Label { Text = text, AutoSize = true, ForeColor = Color.White, Cursor = Cursors.Hand, Anchor = AnchorStyles.Top | AnchorStyles.Right };
            int left = ClientSize.Width - 20;
            foreach (Control c in _topBar.Controls)
                if (c != _lbStatus) left = Math.Min(left, c.Left - 20);
            btn.Location = new Point(left - TextRenderer.MeasureText(text, btn.Font).Width, 12);
            btn.Click += (s, e) =>
            {
                menu.Visible = !menu.Visible;
                menu.Location = PointToClient(btn.PointToScreen(new Point(btn.Width - menu.Width, btn.Height + 8)));
                menu.BringToFront();
            };
            _topBar.Controls.Add(btn);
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

        /// <summary>
        /// The saved projects of the account (of this computer while signed out); the chosen one
        /// opens in the workspace.
        /// </summary>
        private void ShowVideoList()
        {
            List<VideoData> videos;
            try
            {
                videos = AccountSession.Instance.IsOnline ? AccountSession.GetVideos() : AccountSession.Instance.GetLocalVideos();
            }
            catch (Exception ex)
            {
                FrmMessageBox.Show(ex.Message, false);
                return;
            }
            if (videos.Count == 0)
            {
                FrmMessageBox.Show(SR.VideoListNullSR, false);
                return;
            }
            var list = new ListBox { Dock = DockStyle.Fill, DisplayMember = "Title", IntegralHeight = false };
            list.Items.AddRange(videos.ToArray());
            list.SelectedIndex = 0;
            list.DoubleClick += (s, e) => list.FindForm().DialogResult = DialogResult.OK;
            if (ShowPlainDialog(SR.MyMediaSR, list, new Size(420, 320)) != DialogResult.OK) return;
            var video = (VideoData)list.SelectedItem;
            if (!File.Exists(video.VideoPath))
            {
                FrmMessageBox.Show(SR.FileNotExistSR, false);
                return;
            }
            LoadVideo(video);
        }

        #endregion

        #region commands

        private bool HasVideo()
        {
            if (_workspace.Reader != null && AccountSession.Instance.Video != null) return true;
            FrmMessageBox.Show(SR.FirstOpenVideoSR, false);
            return false;
        }

        private List<SubtitleInfo> GetSubtitles()
        {
            var list = new List<SubtitleInfo>();
            for (int i = 0; i < _workspace.Subtitles.Count; i++)
                list.Add(_workspace.Subtitles[i]);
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
        /// Recognition fills the text of the subtitles on the timeline, so it needs one.
        /// </summary>
        private void AutoRecog(SubtitleRecogMode mode)
        {
            if (!HasVideo()) return;
            if (_workspace.Subtitles.Count == 0)
            {
                FrmMessageBox.Show(SR.TimelineWarnSR, false);
                return;
            }
            var frm = new FrmAutoRecog
            {
                Mode = mode,
                LangFrom = AccountSession.Instance.Video.LangFrom == "EN" ? Langs.ENG : Langs.CHN,
                Reader = _workspace.Reader,
                Subtitles = GetSubtitles()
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
            AccountSession.Instance.Save(false);
            _lbStatus.Text = SR.SaveSuccessSR;
        }

        private void ShowMessages()
        {
            var panel = new UCInfoCenter { Dock = DockStyle.Fill, Workspace = _workspace };
            panel.Init();
            panel.UpdateDisplay();
            ShowPlainDialog(SR.MsgCenterSR, panel, new Size(480, 400));
        }

        private void SignOut()
        {
            AccountSession.Instance.SignOut(err => FrmMessageBox.Show(err, false),
                () => FrmMessageBox.Show(SR.AccountSuccessfullyExitedSR, false));
        }

        #endregion

        #region settings

        /// <summary>
        /// The shortcut keys as global.dat keeps them, entries separated by ';'.
        /// </summary>
        private void EditShortcutKeys()
        {
            string[] values = EditValues(SR.ShortcutSettingsSR, new[] { SR.ShortcutSettingsSR }, new[] { Setting.ShorcutKeys });
            if (values == null) return;
            Setting.ShorcutKeys = values[0];
            Setting.Save();
        }

        /// <summary>
        /// The engine keys global.dat keeps, under the names it keeps them by.
        /// </summary>
        private void EditEngineSettings()
        {
            string[] values = EditValues(SR.EngineSettingsSR, new[] { "ms1", "ms2", "ms3", "ms4", "gid", "gsecret", "grefresh" },
                new[] { Setting.MS_Id1, Setting.MS_Id2, Setting.MS_Id3, Setting.MS_Id4, Setting.GoogleClient_id, Setting.GoogleClient_secret, Setting.GoogleRefresh_token });
            if (values == null) return;
            Setting.MS_Id1 = values[0];
            Setting.MS_Id2 = values[1];
            Setting.MS_Id3 = values[2];
            Setting.MS_Id4 = values[3];
            Setting.GoogleClient_id = values[4];
            Setting.GoogleClient_secret = values[5];
            Setting.GoogleRefresh_token = values[6];
            Setting.Save();
        }

        /// <summary>
        /// A form with one text box per value; the edited values on OK, null otherwise.
        /// </summary>
        private string[] EditValues(string title, string[] names, string[] values)
        {
            var table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, Padding = new Padding(10) };
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 110));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            var boxes = new TextBox[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                table.Controls.Add(new Label { Text = names[i], AutoSize = true, Anchor = AnchorStyles.Left }, 0, i);
                boxes[i] = new TextBox { Text = values[i], Dock = DockStyle.Fill };
                table.Controls.Add(boxes[i], 1, i);
            }
            if (ShowPlainDialog(title, table, new Size(460, values.Length * 30 + 30)) != DialogResult.OK) return null;
            return Array.ConvertAll(boxes, b => b.Text.Trim());
        }

        /// <summary>
        /// A modal form holding content above OK and Cancel.
        /// </summary>
        private DialogResult ShowPlainDialog(string title, Control content, Size contentSize)
        {
            using (var frm = new Form { Text = title, StartPosition = FormStartPosition.CenterParent, ShowInTaskbar = false, MinimizeBox = false, MaximizeBox = false })
            {
                var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 40, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(6) };
                var btnCancel = new Button { Text = SR.CancelSR, DialogResult = DialogResult.Cancel };
                var btnOk = new Button { Text = SR.SubmitSR, DialogResult = DialogResult.OK };
                buttons.Controls.Add(btnCancel);
                buttons.Controls.Add(btnOk);
                frm.ClientSize = new Size(contentSize.Width, contentSize.Height + buttons.Height);
                frm.Controls.Add(content);
                frm.Controls.Add(buttons);
                frm.AcceptButton = btnOk;
                frm.CancelButton = btnCancel;
                return frm.ShowDialog(this);
            }
        }

        #endregion
    }
}
