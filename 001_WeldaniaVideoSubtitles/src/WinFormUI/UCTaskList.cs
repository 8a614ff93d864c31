/*
 * Lists team-work task messages with a header row and a header bar that switches among three
 * views. Each view sets a message predicate and an action filter, and UpdateRows rebuilds the rows
 * from every message received. UpdateTasks requests messages asynchronously, and
 * LoadTeamWorkMessageSet appends them and refreshes on the UI thread. Clicking a row calls
 * OnTaskClick, which loads the task from TeamSession and opens a workspace, edits, merges,
 * reviews, accepts or rejects by action type. The workspace dialog reports changes back through
 * the handlers here.
 */
namespace Weldania.Video.Subtitles.WinFormUI
{
    using Weldania.Utils;
    using Weldania.Utils.WinForm;
    using Weldania.Video.Subtitles.Serialize;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;

    public class UCTaskList : UCBaseList
    {
        /// <summary>
        /// Decides which entries of _msgs become rows in UpdateRows; null lets every message
        /// through.
        /// </summary>
        private Predicate<TeamWorkMessage> TeamWorkPredicate;
        /// <summary>
        /// Handed to each new row; rows keep the filter they were built with, so switching views
        /// must rebuild the rows.
        /// </summary>
        private Predicate<TeamWorkActionType> ActionFilter;
        /// <summary>
        /// Every message received or created so far; the only source UpdateRows filters from.
        /// </summary>
        private List<TeamWorkMessage> _msgs = new List<TeamWorkMessage>();
        private List<TeamWorkMessage> _currentMsgs = new List<TeamWorkMessage>();
        private IContainer components;
        private ToolTip toolTip;

        public UCTaskList()
        {
            this.InitializeComponent();
            // Starts in the owner view, the same state OnSwitchToMyTasks sets.
            this.TeamWorkPredicate = new Predicate<TeamWorkMessage>(this.IsOwner);
            this.ActionFilter = new Predicate<TeamWorkActionType>(this.IsOwnerAction);
        }

        internal void AddHeader(bool invalidata = true)
        {
            TeamWorkRowHeader row = new TeamWorkRowHeader {
                FontColor = Color.Black,
                DeepLineColor = Color.FromArgb(0xcf, 0xcf, 0xcf),
                LightLineColor = Color.FromArgb(0xff, 0xff, 0xff)
            };
            this.Add(row, invalidata, false);
        }

        internal void Add(TeamWorkMessage workMsg, bool invalidata = true)
        {
            // Clicks on the row come back to OnTaskClick with the row and the action clicked.
            TeamWorkRow row = new TeamWorkRow {
                TeamWork = workMsg,
                Time = workMsg.Time,
                FontColor = Color.Black,
                DeepLineColor = Color.FromArgb(0xcf, 0xcf, 0xcf),
                LightLineColor = Color.FromArgb(0xff, 0xff, 0xff),
                OnClick = new TAction<TeamWorkRow, TeamWorkActionType>(this.OnTaskClick),
                ActionFilter = this.ActionFilter
            };
            this.Add(row, invalidata, false);
        }

        protected override ListHeader CreateHeader()
        {
            return new TaskListCmdHeader { 
                DeepLineColor = Color.FromArgb(0xcf, 0xcf, 0xcf),
                LightLineColor = Color.FromArgb(0xff, 0xff, 0xff),
                OnSwitchToMyTasks = delegate (UIElement btn) {
                    // Owner view: messages whose account matches the session, with Review and
                    // Merge actions. The two views below select editable messages with Edit, and
                    // invite-pending messages with Accept and Reject.
                    this.TeamWorkPredicate = new Predicate<TeamWorkMessage>(this.IsOwner);
                    this.ActionFilter = new Predicate<TeamWorkActionType>(this.IsOwnerAction);
                    this.UpdateRows();
                },
                OnSwitchToMyTasksAccepted = delegate (UIElement btn) {
                    this.TeamWorkPredicate = new Predicate<TeamWorkMessage>(this.IsAccept);
                    this.ActionFilter = new Predicate<TeamWorkActionType>(this.IsEditAction);
                    this.UpdateRows();
                },
                OnSwitchToMyTasksPending = delegate (UIElement btn) {
                    this.TeamWorkPredicate = new Predicate<TeamWorkMessage>(this.IsInvitePending);
                    this.ActionFilter = new Predicate<TeamWorkActionType>(this.IsPendingAction);
                    this.UpdateRows();
                },
                OnCreate = delegate (UIElement btn) {
                    // Passing null opens the workspace for a new task.
                    this.ShowTeamWorkspace(null);
                }
            };
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns the first row whose message has this video id, or null.
        /// </summary>
        private TeamWorkRow FindTeamWorkRow(string taskId)
        {
            TeamWorkRow row = null;
            foreach (ListRow row2 in this._list)
            {
                TeamWorkRow row3 = row2 as TeamWorkRow;
                if ((row3 != null) && (row3.TeamWork.VideoId == taskId))
                {
                    row = row3;
                    break;
                }
            }
            return row;
        }

        private bool IsAccept(TeamWorkMessage msg) => 
            msg.IsEditable;

        private bool IsEditAction(TeamWorkActionType action)
        {
            TeamWorkActionType type = action;
            if (type != TeamWorkActionType.Edit)
            {
                return false;
            }
            return true;
        }

        private bool IsInvitePending(TeamWorkMessage msg) => 
            msg.IsInvitePending;

        private bool IsOwner(TeamWorkMessage msg) => 
            (msg.Account == TeamSession.Instance.Account);

        private bool IsOwnerAction(TeamWorkActionType action)
        {
            TeamWorkActionType type = action;
            return ((type == TeamWorkActionType.Review) || (type == TeamWorkActionType.Merge));
        }

        private bool IsPendingAction(TeamWorkActionType action)
        {
            TeamWorkActionType type = action;
            if ((type != TeamWorkActionType.Accept) && (type != TeamWorkActionType.Reject))
            {
                return false;
            }
            return true;
        }

        protected void LoadTeamWorkMessageSet(TeamWorkMessageSet msgSet)
        {
            // A null set, null message list or set for another account is ignored. Accepted
            // messages are appended, not merged, so a repeated load can add the same message
            // twice.
            if ((msgSet != null) && ((msgSet.Messages != null) && (msgSet.Account == AccountSession.Instance.AccountId)))
            {
                _msgs.AddRange(msgSet.Messages);
                // The set may arrive off the UI thread, so the rebuild is marshalled through
                // InvokeAction in that case.
                if (base.InvokeRequired)
                {
                    FormClassHelper.InvokeAction(this, new Weldania.Utils.WinForm.Action(this.UpdateRows));
                }
                else
                {
                    UpdateRows();
                }
            }
        }

        private void DeleteTeamWorkMessage(string taskId)
        {
            TeamWorkRow row = this.FindTeamWorkRow(taskId);
            if (row != null)
            {
                // The message stays in _msgs with IsEditable false and Mask 0, so whether it
                // appears after the next UpdateRows depends on the active predicate.
                row.TeamWork.IsEditable = false;
                row.TeamWork.Mask = 0;
                this._list.Remove(row);
                // ScrollMode.None keeps the current scroll position.
                this.UpdateDisplayList(UCBaseList.ScrollMode.None);
            }
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            base.SuspendLayout();
            base.ResumeLayout(false);
        }

        private void LoadVideo(VideoData vData)
        {
            if (this.OnLoadVideo != null)
            {
                this.OnLoadVideo(vData);
            }
        }

        private void OnDeleteTeamWork(TeamVideoData vData)
        {
            // The local row and message are removed only after the session reports a successful
            // delete; otherwise a message is shown.
            if (!TeamSession.Instance.DeleteVideoData(vData.VideoId))
            {
                FrmMessageBox.Show("删除失败", false);
            }
            else
            {
                TeamWorkRow row = null;
                // The loop does not stop early, so the last matching row is the one removed.
                foreach (ListRow row2 in this._list)
                {
                    TeamWorkRow row3 = row2 as TeamWorkRow;
                    if ((row3 != null) && (row3.TeamWork.VideoId == vData.VideoId))
                    {
                        row = row3;
                    }
                }
                if (row != null)
                {
                    this._list.Remove(row);
                    this._msgs.Remove(row.TeamWork);
                    this.UpdateDisplayList(UCBaseList.ScrollMode.ToHead);
                    base.Invalidate();
                }
            }
        }

        private void OnEditTeamWork(TeamVideoData vData)
        {
            // A null result shows nothing; data without editable clips gets a message instead of
            // being loaded.
            VideoData data = TeamSession.Instance.LoadPrivateVideoData(vData, vData.VideoId, AccountSession.Instance.AccountId);
            if (data != null)
            {
                if ((data.EditableClips == null) || (data.EditableClips.Count == 0))
                {
                    FrmMessageBox.Show("您尚不能编辑该视频。请检查您是否接受了该视频的编辑邀请？", false);
                }
                else
                {
                    this.LoadVideo(data);
                }
            }
        }

        protected void OnLoadException(Exception ex)
        {
        }

        private void OnNewTeamWork(TeamVideoData vData)
        {
            TeamWorkMessage message = vData.ToMessage();
            // The new task is editable here only when the current account is among its members.
            message.IsEditable = vData.ContainMember(AccountSession.Instance.AccountId);
            this._msgs.Add(message);
            // The task is saved through the session before the list is rebuilt.
            TeamSession.Instance.Save(vData);
            this.UpdateRows();
        }

        private void OnStoreTeamWork(TeamVideoData vData)
        {
            FrmMessageBox.Show(TeamSession.Instance.Store(vData) ? "保存成功" : "保存失败", false);
        }

        private void OnTaskClick(TeamWorkRow row, TeamWorkActionType clickType)
        {
            string videoId = row.TeamWork.VideoId;
            // Rows without a video id do nothing; action types not handled below also do nothing.
            if (!string.IsNullOrEmpty(videoId))
            {
                TeamVideoData vData = TeamSession.Instance.Load(videoId);
                if (vData == null)
                {
                    FrmMessageBox.Show("未找到任务.", false);
                }
                else if (clickType == TeamWorkActionType.Setting)
                {
                    this.ShowTeamWorkspace(vData);
                }
                else if (clickType == TeamWorkActionType.Edit)
                {
                    // For a finished task the user must confirm with Yes before editing; any other
                    // answer cancels.
                    if (vData.Finished == 1)
                    {
                        if (FrmMessageBox.Show("任务已经结束，您可以继续编辑视频，但你做的任何改变不会保存在服务器（您可以导出在本地），是否继续编辑？", "操作确认", MessageBoxButtons.YesNo) != DialogResult.Yes)
                        {
                            return;
                        }
                    }
                    this.OnEditTeamWork(vData);
                }
                else if (clickType == TeamWorkActionType.Merge)
                {
                    // Merge and Review are open only to the task's initiator, whose account
                    // matches the current account id.
                    if (vData.Account != AccountSession.Instance.AccountId)
                    {
                        FrmMessageBox.Show("您不是任务发起者，无法预览与合并字幕", false);
                    }
                    else
                    {
                        new FrmTeamWorkSegmentsPreview { VData = vData }.ShowDialog();
                    }
                }
                else if (clickType == TeamWorkActionType.Review)
                {
                    if (vData.Account != AccountSession.Instance.AccountId)
                    {
                        FrmMessageBox.Show("您不是任务发起者，无法审校字幕", false);
                    }
                    else
                    {
                        try
                        {
                            VideoData data2 = TeamSession.Instance.LoadReviewVideoData(vData.VideoId, AccountSession.Instance.AccountId);
                            if (data2 == null)
                            {
                                FrmMessageBox.Show("没有找到合并后的待审字幕，请先合并字幕再进行审阅", false);
                            }
                            else
                            {
                                this.LoadVideo(data2);
                            }
                        }
                        catch (IOException exception)
                        {
                            // Only IOException is caught and shown; other exceptions from loading
                            // review data propagate.
                            FrmMessageBox.Show(exception.Message, false);
                        }
                    }
                }
                else if (clickType == TeamWorkActionType.Accept)
                {
                    if (!vData.ContainMember(AccountSession.Instance.AccountId))
                    {
                        FrmMessageBox.Show("您并没有受邀参加该任务.", false);
                    }
                    else if (TeamSession.Instance.SetSegmentMemberStatus(vData.VideoId, 1))
                    {
                        // The local copy is updated only after the server call succeeds; Accept
                        // writes status 1 and Reject -1. UpdateTeamWorkList then drops or unmarks
                        // the row before the rebuild.
                        vData.SetMatchedSegmentsStatus(AccountSession.Instance.AccountId, 1);
                        FrmNote.ShowDialog("", 0x3e8);
                        this.UpdateTeamWorkList(vData);
                        this.UpdateRows();
                    }
                }
                else if (clickType == TeamWorkActionType.Reject)
                {
                    if (!vData.ContainMember(AccountSession.Instance.AccountId))
                    {
                        FrmMessageBox.Show("您并没有受邀参加该任务.", false);
                    }
                    else if (TeamSession.Instance.SetSegmentMemberStatus(vData.VideoId, -1))
                    {
                        vData.SetMatchedSegmentsStatus(AccountSession.Instance.AccountId, -1);
                        FrmNote.ShowDialog("", 0x3e8);
                        this.UpdateTeamWorkList(vData);
                        this.UpdateRows();
                    }
                }
            }
        }

        protected override VScoller CreateScroller()
        {
            // Grey thumb colors for the task list's scroller.
            return new VScoller { 
                ThumbColor = Color.FromArgb(150, 150, 150),
                ThumbLineColor = Color.FromArgb(120, 120, 120)
            };
        }

        private void RemoveTeamWorkMessageInvitePendingMask(string taskId)
        {
            TeamWorkRow row = this.FindTeamWorkRow(taskId);
            if (row != null)
            {
                // Nothing changes unless the row is still invite-pending; clearing the mask makes
                // it editable.
                if (row.TeamWork.IsInvitePending)
                {
                    row.TeamWork.Mask = 0;
                    row.TeamWork.IsEditable = true;
                    this.UpdateDisplayList(UCBaseList.ScrollMode.None);
                }
            }
        }

        private void RemoveTeamWorkMessageStateChangeMask(string taskId, int finished)
        {
            TeamWorkRow row = this.FindTeamWorkRow(taskId);
            if (row != null)
            {
                // Acts when the state-changed flag is set or the stored Finished differs. The row
                // takes the new value and the session mark is cleared too.
                if (row.TeamWork.IsStateChanged || (row.TeamWork.Finished != finished))
                {
                    row.TeamWork.Mask = 0;
                    row.TeamWork.Finished = finished;
                    this.UpdateDisplayList(UCBaseList.ScrollMode.None);
                    TeamSession.Instance.RemoveTaskStateChangedMask(taskId);
                }
            }
        }

        protected void ShowTeamWorkspace(TeamVideoData vData)
        {
            // The review callback wraps the task in a temporary row only to reuse OnTaskClick;
            // that row is never added to the list.
            FrmTeamWorkspace workspace = new FrmTeamWorkspace {
                OnNewTeamWork = new System.Action<TeamVideoData>(this.OnNewTeamWork),
                OnStoreTeamWork = new System.Action<TeamVideoData>(this.OnStoreTeamWork),
                OnDeleteTeamWork = new System.Action<TeamVideoData>(this.OnDeleteTeamWork),
                OnEditTeamWork = new System.Action<TeamVideoData>(this.OnEditTeamWork),
                OnReviewTeamWork = v => this.OnTaskClick(new TeamWorkRow { TeamWork = v.ToMessage() }, TeamWorkActionType.Review),
                VData = vData
            };
            workspace.ShowDialog();
            // After the dialog closes, a non-initiator's row is dropped or unmarked by membership,
            // and the initiator's row gets its state mark cleared with the current Finished value.
            if (vData != null)
            {
                if (vData.Account != AccountSession.Instance.AccountId)
                {
                    this.UpdateTeamWorkList(vData);
                }
                else
                {
                    this.RemoveTeamWorkMessageStateChangeMask(vData.VideoId, vData.Finished);
                }
            }
        }

        public void UpdateDisplay()
        {
            this.Init();
            // Init must come first because VScroller is null until Init creates it.
            base.VScroller.BackColor = Color.FromArgb(0xea, 0xea, 0xea);
            this.UpdateDisplayList(UCBaseList.ScrollMode.ToHead);
        }

        /// <summary>
        /// Rebuilds the rows from scratch with the current predicate, so switching views or adding
        /// messages never needs incremental edits.
        /// </summary>
        protected void UpdateRows()
        {
            this._currentMsgs.Clear();
            foreach (TeamWorkMessage message in this._msgs)
            {
                if ((this.TeamWorkPredicate == null) || this.TeamWorkPredicate(message))
                {
                    this._currentMsgs.Add(message);
                }
            }
            this._list.Clear();
            // The header row is added with an immediate redraw; message rows use invalidate false,
            // and the list is drawn once more at the end.
            this.AddHeader(true);
            foreach (TeamWorkMessage message2 in this._currentMsgs)
            {
                this.Add(message2, false);
            }
            // Sorting uses ListRow's own ordering, so row order, the header's place included, is
            // decided there rather than by arrival order.
            this._list.Sort();
            this.UpdateDisplayList(UCBaseList.ScrollMode.ToHead);
        }

        private void UpdateTeamWorkList(TeamVideoData vData)
        {
            // If the account no longer counts as a member apart from full rejections, the row is
            // removed. If it is a member with no pending invite, only the pending mark is cleared.
            if (!vData.ContainMemberWithoutFullRejected(AccountSession.Instance.AccountId))
            {
                this.DeleteTeamWorkMessage(vData.VideoId);
            }
            else if (!vData.ContainMemberInvitePending(AccountSession.Instance.AccountId))
            {
                this.RemoveTeamWorkMessageInvitePendingMask(vData.VideoId);
            }
        }

        public void UpdateTasks()
        {
            // Does nothing while teamwork is disabled in Setting.
            if (Setting.IsTeamworkEnable)
            {
                // Results go to LoadTeamWorkMessageSet and errors to OnLoadException.
                TeamSession.Instance.AsynGetTaskMessage(AccountSession.Instance.AccountId, new TAction<TeamWorkMessageSet>(this.LoadTeamWorkMessageSet), new TAction<Exception>(this.OnLoadException));
            }
        }

        /// <summary>
        /// Raised by LoadVideo with data opened for editing or review; when null, loading has no
        /// effect.
        /// </summary>
        public Weldania.Utils.WinForm.Action<VideoData> OnLoadVideo { get; set; }
    }
}
