/*
 * Hosts a team subtitling task: a video player, a seek slider, the Sound strip, a paged segment
 * table and the Info panel, all sharing one SegmentSet and one TeamVideoData. A task either
 * arrives through VData before Load, which picks Update mode for its owner or View mode for anyone
 * else and fills Segments from the stored data, or is built from a local file opened through the
 * player, which switches to Add mode. Segment edits in Sound pass through OnPrepareAddSegment and
 * OnPrepareUpdateSegment, which go to TeamSession in Update mode. Info's buttons call the OnBefore
 * handlers, which validate, copy the screen state into the task and then raise the matching On
 * callback.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Weldania.Video.Subtitles.Serialize;
using Weldania.Utils;

namespace Weldania.Video.Subtitles.WinFormUI
{
    public class UCTeamWorkspace : BaseWorkspace
    {
        /// <summary>
        /// Decides whether segments may be edited and whether edits are sent to the server. It is
        /// set in Load from the task owner, and set to Add when a local file is opened.
        /// </summary>
        internal TeamWorkViewMode ViewMode;

        private UCWorkspace _workspace;
        public UCWorkspace Workspace
        {
            get { return _workspace; }
            set { _workspace = value; }
        }

        /// <summary>
        /// Raised after the matching OnBefore handler has validated the request, with the current
        /// task as argument. A null value means no action is taken.
        /// </summary>
        internal Action<TeamVideoData> OnNewTeamWork { get; set; }
        internal Action<TeamVideoData> OnStoreTeamWork { get; set; }
        internal Action<TeamVideoData> OnDeleteTeamWork { get; set; }
        internal Action<TeamVideoData> OnAcceptTeamWork { get; set; }
        internal Action<TeamVideoData> OnRejectTeamWork { get; set; }
        internal Action<TeamVideoData> OnEditTeamWork { get; set; }
        internal Action<TeamVideoData> OnReviewTeamWork { get; set; }

        private TeamVideoData _video;
        internal TeamVideoData VData
        {
            get { return _video; }
            set
            {
                _video = value;
            }
        }

        /// <summary>
        /// True in Add or Update mode. Load and LoadVideo(string) apply the same rule to
        /// Sound.Editable.
        /// </summary>
        public bool Editable { get { return ViewMode == TeamWorkViewMode.Add || ViewMode == TeamWorkViewMode.Update; } }

        /// <summary>
        /// The one segment collection shared by Sound and Table. Its changes re-enable Info's
        /// controls.
        /// </summary>
        public SegmentSet Segments = new SegmentSet();

        #region 构造

        public UCTeamWorkspace()
        {
            InitializeComponent();
            // Hands the designer-created player and slider to the base class fields before
            // anything else uses them.
            _player = Player;
            _trace = trace;
            Sound.OnPrepareAddSegment = OnPrepareAddSegment;
            Sound.OnPrepareUpdateSegment = OnPrepareUpdateSegment;
            // Data and callback wiring is skipped while the control is being edited in the
            // designer.
            if (!this.DesignMode)
            {
                Sound.Segments = Segments;
                Sound.Player = this;
                Sound.CanAddByDrag = true;
                Segments.OnChanged += Segments_OnChanged;
                Segments.OnSegChanged += Segments_OnSubtitleChanged;
                Info.OnNewTeamWork = OnBeforeNewTeamWork;
                Info.OnStoreTeamWork = OnBeforeStoreTeamWork;
                Info.OnDeleteTeamWork = OnBeforeDeleteTeamWork;
                Info.OnAcceptTeamWork = OnBeforeAcceptTeamWork;
                Info.OnRejectTeamWork = OnBeforeRejectTeamWork;
                Info.OnEditTeamWork = OnBeforeEditTeamWork;
                Info.OnReviewTeamWork = OnBeforeReviewTeamWork;
                Table.Pager = TablePager;
                Table.Segments = Segments;
                Table.Player = this;
            }
            Info.Workspace = this;
        }

        #endregion

        #region 页面事件


        /// <summary>
        /// Player callbacks and the slider handler are attached here, not in the constructor, so
        /// they are only attached when the control is loaded.
        /// </summary>
        private void UCTeamWorkspace_Load(object sender, EventArgs e)
        {
            Player.OnOpenMediaClick = OpenVideoFile;
            Player.OnToogle = Toogle;
            Player.OnVolumeChange = OnVolumeChange;
            Player.Volume = Setting.Volume;
            trace.ValueChanged += trace_ValueChanged;
            // VData must be assigned before Load for a stored task to be shown. Its segments are
            // added, sorted and renumbered before the video is opened.
            if (VData != null)
            {
                if (VData.Account == AccountSession.Instance.AccountId)
                    ViewMode = TeamWorkViewMode.Update;
                else
                    ViewMode = TeamWorkViewMode.View;
                Segments.VData = VData;
                if (VData.Segments != null)
                {
                    foreach (var seg in VData.Segments)
                    {
                        Segments.Add(SegmentInfo.CreateFrom(seg));
                    }
                    Segments.Sort();
                    Segments.UpdateNum();
                }
                LoadVideo(VData);
            }
            Sound.Editable = ViewMode == TeamWorkViewMode.Add || ViewMode == TeamWorkViewMode.Update;
            Info.LayoutControls();
        }

        #endregion

        #region 视频打开

        void OpenVideoFile()
        {
            // Opening a local file needs a logged-in account, because the new task is stamped with
            // AccountSession's id.
            if (!UIHelper.EnsureLogin(Strings.NeedLogin))
            {
                return;
            }
            Action<string> action = LoadVideo;
            FormHelper.OpenVideoFile(this.ParentForm, action, Setting.MediaFileFilter);
        }

        /// <summary>
        /// Sound calls this before adding a segment. In Add mode the segment is kept only locally.
        /// In View mode it is refused. In Update mode the server must accept the insert first, and
        /// a failure shows a message and returns false.
        /// </summary>
        bool OnPrepareAddSegment(SegmentInfo seg)
        {
            if (ViewMode == TeamWorkViewMode.Add)
                return true;
            if (ViewMode == TeamWorkViewMode.View)
                return false;
            var added = TeamSession.Instance.InsertSegment(VData.VideoId, seg.Id, AccountSession.Instance.AccountId, seg.Start, seg.End);
            if (!added)
            {
                FrmMessageBox.Show("新增片段请求失败", false);
            }
            return added;
        }

        /// <summary>
        /// Same gate as OnPrepareAddSegment for changes to a segment, except that a failed server
        /// update shows no message.
        /// </summary>
        bool OnPrepareUpdateSegment(SegmentInfo seg)
        {
            if (ViewMode == TeamWorkViewMode.Add)
                return true;
            if (ViewMode == TeamWorkViewMode.View)
                return false;
            bool updated = TeamSession.Instance.UpdateSegment(VData.VideoId, seg.Id, AccountSession.Instance.AccountId, seg.Start, seg.End);
            return updated;
        }

        /// <summary>
        /// Builds a fresh task in Add mode from a local file, using its name, content hash and
        /// title, English to Chinese languages and status New. Errors while reading the file are
        /// logged and shown instead of thrown.
        /// </summary>
        void LoadVideo(string path)
        {
            System.IO.FileInfo info = new System.IO.FileInfo(path);
            if (info.Exists)
            {
                try
                {
                    string fileName = info.Name;
                    string fileHash = CommonHelper.CalcFileHash(path);
                    string title = CommonHelper.GetFileNameWithNoPostfix(info.FullName);
                    TeamVideoData v = new TeamVideoData();
                    // Appending the current UTC file time makes the id unique, so opening the same
                    // file twice gives two ids with the same hash prefix.
                    v.VideoId = fileHash + "_" + DateTime.Now.ToFileTimeUtc();
                    v.Account = AccountSession.Instance.AccountId;
                    v.CreatedAt = DateTime.Now;
                    v.VideoFileName = fileName;
                    v.VideoPath = info.FullName;
                    v.FileHash = fileHash;
                    v.Title = title;
                    v.LangFrom = "EN";
                    v.LangTo = "CN";
                    v.Status = (int)TeamVideoStatus.New;
                    v.AudioHash = "";
                    ViewMode = TeamWorkViewMode.Add;
                    Sound.Editable = true;
                    LoadVideo(v);
                    Info.LayoutControls();
                }
                catch (Exception ex)
                {
                    Log.Save(ex);
                    CommonClassHelper.ShowDialog(ex);
                }
            }
            else
            {
                FrmMessageBox.Show("视频文件不存在", false);
            }
        }

        /// <summary>
        /// Makes the given task current for Info and Segments. When the stored path is empty or
        /// gone, it falls back to the path that FileHistory remembers for this video id and hash,
        /// and keeps the stored path if there is none.
        /// </summary>
        public void LoadVideo(TeamVideoData video)
        {
            _video = video;
            Info.VData = video;
            Segments.VData = video;
            if (string.IsNullOrEmpty(video.VideoPath) || !System.IO.File.Exists(video.VideoPath))
            {
                string path = FileHistory.Instance.GetHistoryPath(video.VideoId, video.FileHash);
                if (path != null && System.IO.File.Exists(path))
                {
                    video.VideoPath = path;
                }
            }
            LoadVideo(video.VideoPath, video.Title);
        }

        protected override bool CanPlay
        {
            // An online video can play without a local reader. Otherwise _reader must already be
            // set.
            get { return _video != null && (_video.IsOnlineVideo || _reader != null); }
        }

        protected override void UpdateTimeDisplayCore(double rate)
        {
            // While _traceTimer is set, the slider is left where it is.
            if (_traceTimer!=null)
                return;
            // Converts the playback rate to slider units without raising the change event. With
            // Maximum 1000000, a rate of 0.25 gives 250000.
            trace.SetValueWithOutFireVideoChangedEvent((int)(rate * trace.Maximum));
        }

        protected override void AfterTime(double time)
        {
            Sound.UpdateTmpSubtitle(time);
        }

        /// <summary>
        /// Space down and up from the form, taken while the video plays in an editable task.
        /// </summary>
        internal bool PressSpace(bool down)
        {
            // Returns false when the key was not used, which happens when Sound is read-only or
            // playback is paused.
            if (!Sound.Editable || Paused) return false;
            if (down) Sound.PressSpaceDown(); else Sound.PressSpaceUp();
            return true;
        }

        /// <summary>
        /// Any change to the segment set raises the video changed event and refreshes which Info
        /// controls are enabled.
        /// </summary>
        void Segments_OnChanged(SegmentSet sender, EventArgs e)
        {
            FireVideoChangedEvent();
            Info.UpdateControlsEnable();
        }

        private void Segments_OnSubtitleChanged(SegmentInfo sender, EventArgs e)
        {
        }

        #endregion

        #region 页面元素事件

        /// <summary>
        /// Checks run in order and the first failure stops with a message: a video must be open,
        /// the two languages must differ, at least one segment must exist, and at least one member
        /// must be invited. The form input and segments are then written into _video before the
        /// callback sees it.
        /// </summary>
        void OnBeforeNewTeamWork(UCTeamWorkInfo sender)
        {
            if (_video == null)
            {
                FrmMessageBox.Show("请先打开视频文件", false);
                return;
            }
            if (!sender.CheckLangs())
            {
                FrmMessageBox.Show("原文语言和译文语言不能是相同的语言", false);
                return;
            }
            if (Segments.Count == 0)
            {
                FrmMessageBox.Show("请先对视频分段", false);
                return;
            }
            if (Segments.GetMemberCount() == 0)
            {
                FrmMessageBox.Show("您还没有邀请译员参与您的任务（提示：您也可以邀请自己参与）", false);
                return;
            }
            sender.SaveInputToVData();
            SaveSegmentInfoToVData();
            this.ParentForm.Close();
            FileHistory.Instance.StoreHistoryPath(_video.VideoId, _video.FileHash, _video.VideoPath);
            if (OnNewTeamWork != null) OnNewTeamWork(_video);
        }

        /// <summary>
        /// Only the language check applies when saving. The screen state is copied into _video
        /// before OnStoreTeamWork runs.
        /// </summary>
        void OnBeforeStoreTeamWork(UCTeamWorkInfo sender)
        {
            if (!sender.CheckLangs())
            {
                FrmMessageBox.Show("原文语言和译文语言不能是相同的语言", false);
                return;
            }
            sender.SaveInputToVData();
            SaveSegmentInfoToVData();
            if (OnStoreTeamWork != null) OnStoreTeamWork(_video);
        }

        /// <summary>
        /// Deletion is refused when Segments.CanSafeDelete is false. Otherwise it asks for a Yes/No
        /// confirmation, closes the form and raises OnDeleteTeamWork.
        /// </summary>
        void OnBeforeDeleteTeamWork(UCTeamWorkInfo sender)
        {
            if (!Segments.CanSafeDelete())
            {
                FrmMessageBox.Show("已有译员接受了您的任务，无法删除", false);
                return;
            }
            if (FrmMessageBox.Show("确认删除任务？", "删除确认", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                this.ParentForm.Close();
                if (OnDeleteTeamWork != null) OnDeleteTeamWork(_video);
            }
        }

        /// <summary>
        /// Only invited members may accept. The local segment statuses and the callback are updated
        /// only after TeamSession reports success, and a false result leaves everything unchanged
        /// and silent.
        /// </summary>
        void OnBeforeAcceptTeamWork(UCTeamWorkInfo sender)
        {
            if (!_video.ContainMember(AccountSession.Instance.AccountId))
            {
                FrmMessageBox.Show("您并没有受邀参加该任务.", false);
                return;
            }
            if (TeamSession.Instance.SetSegmentMemberStatus(_video.VideoId,(int)TeamSegmentMemberStatus.Approved))
            {
                _video.SetMatchedSegmentsStatus(AccountSession.Instance.AccountId, (int)TeamSegmentMemberStatus.Approved);
                if (OnAcceptTeamWork != null)
                    OnAcceptTeamWork(_video);
                FrmMessageBox.Show("您已接收该任务", false);
                Table.UpdateEditorsDisplay();
            }
        }

        /// <summary>
        /// Mirror of accepting, using the Rejected status.
        /// </summary>
        void OnBeforeRejectTeamWork(UCTeamWorkInfo sender)
        {
           
            if (!_video.ContainMember(AccountSession.Instance.AccountId))
            {
                FrmMessageBox.Show("您并没有受邀参加该任务.", false);
                return;
            }
            if (TeamSession.Instance.SetSegmentMemberStatus(_video.VideoId, (int)TeamSegmentMemberStatus.Rejected))
            {
                _video.SetMatchedSegmentsStatus(AccountSession.Instance.AccountId, (int)TeamSegmentMemberStatus.Rejected);
                if (OnRejectTeamWork != null) OnRejectTeamWork(_video);
                FrmMessageBox.Show("您已拒绝该任务", false);
                Table.UpdateEditorsDisplay();
            }
        }


        /// <summary>
        /// Only invited members may open the task for editing. The form is closed before
        /// OnEditTeamWork runs.
        /// </summary>
        void OnBeforeEditTeamWork(UCTeamWorkInfo sender)
        {
            if (!_video.ContainMember(AccountSession.Instance.AccountId))
            {
                FrmMessageBox.Show("您并没有受邀参加该任务.", false);
                return;
            }
            this.ParentForm.Close();
            if (OnEditTeamWork != null) OnEditTeamWork(_video);
        }

        /// <summary>
        /// Only the account that created the task may review it.
        /// </summary>
        void OnBeforeReviewTeamWork(UCTeamWorkInfo sender)
        {
            if (_video.Account != AccountSession.Instance.AccountId)
            {
                FrmMessageBox.Show("您不是任务的发起者，无法进行审阅.", false);
                return;
            }
            this.ParentForm.Close();
            if (OnReviewTeamWork != null) OnReviewTeamWork(_video);
        }

        #endregion

        /// <summary>
        /// Replaces _video.Segments with a snapshot of Segments, in their current order. The
        /// existing list is reused when there is one.
        /// </summary>
        void SaveSegmentInfoToVData()
        {
            if (_video.Segments == null)
                _video.Segments = new System.Collections.Generic.List<SegmentData>();
            else
                _video.Segments.Clear();
            for (int i = 0; i < Segments.Count; i++)
            {
                _video.Segments.Add(Segments[i].ToSegmentData());
            }
        }

        #region Code Created By Designer

        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary> 
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UCTeamWorkspace));
            this.Table = new Weldania.Video.Subtitles.WinFormUI.UCSegmentTable();
            this.Sound = new Weldania.Video.Subtitles.WinFormUI.UCTeamWorkSoundDisplay(this.components);
            this.Player = new Weldania.Video.Subtitles.WinFormUI.UCVideoPlayer();
            this.Info = new Weldania.Video.Subtitles.WinFormUI.UCTeamWorkInfo();
            this.trace = new Weldania.Video.Subtitles.WinFormUI.UCColorSlider();
            this.TableHeader = new Weldania.Video.Subtitles.WinFormUI.Controls.UCSegmentTableHeader();
            this.TablePager = new Weldania.Video.Subtitles.WinFormUI.UCSubTableBottomBar();
            this.SuspendLayout();
            // 
            // Table
            // 
            this.Table.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.Table.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
            this.Table.Location = new System.Drawing.Point(0, 458);
            this.Table.Margin = new System.Windows.Forms.Padding(2);
            this.Table.Name = "Table";
            this.Table.Pager = null;
            this.Table.Player = null;
            this.Table.Segments = null;
            this.Table.Size = new System.Drawing.Size(664, 246);
            this.Table.TabIndex = 3;
            // 
            // Sound
            // 
            this.Sound.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.Sound.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(36)))), ((int)(((byte)(63)))), ((int)(((byte)(85)))));
            this.Sound.CanAddByDrag = false;
            this.Sound.Editable = true;
            this.Sound.Location = new System.Drawing.Point(0, 361);
            this.Sound.Name = "Sound";
            this.Sound.OnPrepareAddSegment = null;
            this.Sound.OnPrepareUpdateSegment = null;
            this.Sound.Player = null;
            this.Sound.Size = new System.Drawing.Size(664, 70);
            this.Sound.TabIndex = 2;
            this.Sound.Text = "ucTeamTaskSoundDisplay1";
            // 
            // Player
            // 
            this.Player.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.Player.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(20)))), ((int)(((byte)(20)))), ((int)(((byte)(20)))));
            this.Player.EmptyImage = null;
            this.Player.Image = null;
            this.Player.IsPlaying = false;
            this.Player.Location = new System.Drawing.Point(0, 0);
            this.Player.Name = "Player";
            this.Player.OnOpenMediaClick = null;
            this.Player.OnToogle = null;
            this.Player.OnVolumeChange = null;
            this.Player.Size = new System.Drawing.Size(664, 355);
            this.Player.TabIndex = 1;
            this.Player.Volume = 0;
            // 
            // Info
            // 
            this.Info.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.Info.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
            this.Info.Location = new System.Drawing.Point(662, 0);
            this.Info.Name = "Info";
            this.Info.Size = new System.Drawing.Size(345, 736);
            this.Info.TabIndex = 0;
            // 
            // trace
            // 
            this.trace.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.trace.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(44)))), ((int)(((byte)(60)))), ((int)(((byte)(75)))));
            this.trace.BarInnerColor = System.Drawing.Color.LightSteelBlue;
            this.trace.BarOuterColor = System.Drawing.Color.LightSteelBlue;
            this.trace.BorderRoundRectSize = new System.Drawing.Size(8, 8);
            this.trace.Clips = null;
            this.trace.ClipsBackColor = System.Drawing.Color.Empty;
            this.trace.Cursor = System.Windows.Forms.Cursors.Hand;
            this.trace.Duration = 0D;
            this.trace.LargeChange = ((uint)(1u));
            this.trace.Location = new System.Drawing.Point(0, 355);
            this.trace.Maximum = 1000000;
            this.trace.Name = "trace";
            this.trace.Size = new System.Drawing.Size(664, 6);
            this.trace.SmallChange = ((uint)(1u));
            this.trace.TabIndex = 13;
            this.trace.Text = "ucColorSlider1";
            this.trace.ThumbRoundRectSize = new System.Drawing.Size(8, 8);
            this.trace.ThumbSize = 0;
            this.trace.Value = 0;
            // 
            // TableHeader
            // 
            this.TableHeader.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.TableHeader.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("TableHeader.BackgroundImage")));
            this.TableHeader.Location = new System.Drawing.Point(0, 431);
            this.TableHeader.Name = "TableHeader";
            this.TableHeader.Size = new System.Drawing.Size(664, 29);
            this.TableHeader.TabIndex = 14;
            // 
            // TablePager
            // 
            this.TablePager.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.TablePager.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
            this.TablePager.Count = 0;
            this.TablePager.HideSearchBox = true;
            this.TablePager.Location = new System.Drawing.Point(4, 706);
            this.TablePager.Margin = new System.Windows.Forms.Padding(4);
            this.TablePager.Name = "TablePager";
            this.TablePager.PageNum = 0;
            this.TablePager.Pages = 0;
            this.TablePager.PageSize = 1;
            this.TablePager.Size = new System.Drawing.Size(660, 28);
            this.TablePager.TabIndex = 15;
            // 
            // UCTeamWorkspace
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
            this.Controls.Add(this.TablePager);
            this.Controls.Add(this.TableHeader);
            this.Controls.Add(this.trace);
            this.Controls.Add(this.Table);
            this.Controls.Add(this.Sound);
            this.Controls.Add(this.Player);
            this.Controls.Add(this.Info);
            this.Name = "UCTeamWorkspace";
            this.Size = new System.Drawing.Size(1010, 736);
            this.Load += new System.EventHandler(this.UCTeamWorkspace_Load);
            this.ResumeLayout(false);

        }


        #endregion

        /// <summary>
        /// Designer-created child controls. Info, Sound and Table are bound to this workspace in
        /// the constructor.
        /// </summary>
        private UCTeamWorkInfo Info;
        private UCVideoPlayer Player;
        private UCTeamWorkSoundDisplay Sound;
        private UCSegmentTable Table;
        private UCColorSlider trace;
        private Weldania.Video.Subtitles.WinFormUI.Controls.UCSegmentTableHeader TableHeader;
        private UCSubTableBottomBar TablePager;

        #endregion
    }

}
