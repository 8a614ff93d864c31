using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Weldania.Controls;
using System.Collections;
using Weldania.Video.Subtitles.Serialize;

namespace Weldania.Video.Subtitles.WinFormUI
{
    public class UCSegmentTable : UserControl
    {
        private UCTeamWorkspace _workspace;
        private Queue<UCSegmentEditor> _editorsCache = new Queue<UCSegmentEditor>();
        private object LayoutSync = new object();
        private Timer _updateTimer;
        private List<SegmentInfo> _pendingUpdateList = new List<SegmentInfo>();
        private int _updateTickCount = 0;
        private System.ComponentModel.IContainer components = null;

        public UCSegmentTable()
        {
            InitializeComponent();
        }

        public UCTeamWorkspace Player
        {
            get
            {
                return _workspace;
            }
            set
            {
                _workspace = value;
                if (_workspace != null)
                {
                    _workspace.OnVideoChanged += new BaseWorkspace.VideoChangedEventHandler(Player_OnVideoChanged);
                }
            }
        }
        internal TeamWorkViewMode ViewMode
        {
            get
            {
                return _workspace.ViewMode;
            }
        }
        public UCSubTableBottomBar Pager
        {
            get;
            set;
        }

        public SegmentSet Segments
        {
            get;
            set;
        }

        public double Current
        {
            get
            {
                return Player == null ? 0 : Player.Current;
            }
        }

        public int PageSize
        {
            get;
            private set;
        }

        public int PageNum
        {
            get;
            private set;
        }

        void Player_OnVideoChanged(BaseWorkspace sender, EventArgs e)
        {
            UpdateDisplay();
        }

        public void Clear()
        {
            Pager.Clear();
        }

        public void Active(SegmentInfo sub)
        {
            int idx = Segments.IndexOf(sub);
            int page = idx / PageSize;
            if (page != this.PageNum)
            {
                this.PageNum = page;
                UpdateDisplayCore(false);
            }

            var subset = Segments.FindForTable(PageNum * PageSize, PageSize);
            for (int i = 0; i < subset.Count; i++)
            {
                var editor = GetOrCreateEditor(subset[i]);
                if (editor.Segment == sub)
                {
                    if (editor.OnActive != null) editor.OnActive(sub);
                }
            }
        }

        public void UpdateDisplay()
        {
            if (!Visible) return;
            if (Segments == null || Segments.Count == 0)
            {
                Controls.Clear();
            }
            else if (Segments.Count > 0)
            {
                this.PageSize = CalcPageSize();
                int last = PageNum;
                PageNum = Segments.FindPage(Current, PageSize);
                UpdateDisplayCore(false);
            }
        }

        public void UpdateButtons()
        {
            for (int i = 0; i < Controls.Count; i++)
            {
                var item = Controls[i] as UCSegmentEditor;
                if (item != null) item.UpdateButtons();
            }
        }

        private void UpdateDisplayCore(bool gotoFirstSubtitle = false)
        {
            SegmentSet set = Segments.FindForTable(PageNum * PageSize, PageSize);
            
            lock (LayoutSync)
            {


                bool needLayout = true;
                if (set.Count == Controls.Count)
                {
                    if (set.Count == 0)
                        needLayout = false;
                    else if (set.Count > 0)
                    {
                        if (((UCSegmentEditor)Controls[0]).Segment == set[0] &&
                            ((UCSegmentEditor)Controls[set.Count - 1]).Segment == set[set.Count - 1])
                            needLayout = false;
                    }
                }
                if (needLayout)
                {
                    List<UCSegmentEditor> items = new List<UCSegmentEditor>();
                    for (int i = 0; i < Controls.Count; i++)
                    {
                        var item = Controls[i] as UCSegmentEditor;

                        if (item.Segment == null || !set.Contains(item.Segment))
                        {
                            items.Add(item);
                        }
                    }

                    SuspendLayout();
                    foreach (var item in items)
                    {
                        Controls.Remove(item);
                        item.Clear();
                        ReleaseEditor(item);
                    }
                    LayoutEditors(set);
                    ResumeLayout(true);
                }
                else
                {

                    var current = set.FindCurrent(this.Current);
                    for (int i = 0; i < Controls.Count; i++)
                    {
                        var ed = Controls[i] as UCSegmentEditor;
                        ed.Selected = ed.Segment == current;
                    }
                }
            

                UpdatePagers();
            }

            if (set != null &&
                set.Count > 0 &&
                gotoFirstSubtitle)
            {
                var first = set[0];
                Player.Seek(first.Start, first.End, true);
            }
        }

        private UCSegmentEditor GetEditor()
        {
            UCSegmentEditor item ;

            item= new UCSegmentEditor();
            return item;

        }

        private void ReleaseEditor(UCSegmentEditor editor)
        {
            editor.Dispose();
        }

        internal void UpdateEditorsDisplay()
        {
            for (int i = 0; i < Controls.Count; i++)
            {
                var item = Controls[i] as UCSegmentEditor;
                if (item != null) item.UpdateDisplay();
            }
        }

        private UCSegmentEditor GetOrCreateEditor(SegmentInfo subtitle)
        {
            UCSegmentEditor item = null;
            for (int i = 0; i < Controls.Count; i++)
            {
                item = Controls[i] as UCSegmentEditor;
                if (item.Segment == subtitle) return item;
            }
            item = GetEditor();
            item.Editable = _workspace.Editable; 
            item.OnFocus = OnEditorFocus;
            item.OnActive = OnEditorActive;
            item.OnPrepareInvite = OnPrepareInvite;
            item.OnButtonClick = this.OnButtonClick;
            item.OnSegmentDelete = this.OnSegmentDelete;
            item.OnSegmentPreview = this.OnSegmentPreview;
            item.Segment = subtitle;
            item.Segments = this.Segments;
            item.OnSegmentEdited = OnSegmentEdited;
            item.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            item.InitControls(this.Width, item.Height);
            this.Controls.Add(item);
            return item;
        }

        private void OnSegmentEdited(SegmentInfo seg)
        {
            if (ViewMode == TeamWorkViewMode.Update)
            {
                lock (this)
                {
                    if (!_pendingUpdateList.Contains(seg)) _pendingUpdateList.Add(seg);
                    if (_pendingUpdateList.Count > 0 && _updateTimer == null)
                    {
                        _updateTimer = new Timer();
                        _updateTickCount = 0;
                        _updateTimer.Interval = 2000;
                        _updateTimer.Tick += _updateTimer_Tick;
                        _updateTimer.Start();
                    }
                }
            }
        }

        void _updateTimer_Tick(object sender, EventArgs e)
        {
            this._updateTickCount++;
            if (this._updateTickCount <= 1) return;
            _updateTimer.Stop();
            _updateTimer = null;


            List<SegmentInfo> list = null;
            lock (this)
            {
                if (_pendingUpdateList.Count > 0)
                {
                    list = new List<SegmentInfo>();
                    list.AddRange(_pendingUpdateList);
                    _pendingUpdateList.Clear();
                }
            }

            if (list != null && list.Count > 0)
            {
                StringBuilder sb = new StringBuilder();
                foreach (var seg in list)
                {
                    if (sb.Length > 0) sb.Append('|');
                    sb.Append(seg.Id).Append('|').Append(seg.Start).Append('|').Append(seg.End);
                }
                string segs = sb.ToString();
                TeamSession.Instance.BatchUpdateSegments(Segments.VData.VideoId, AccountSession.Instance.AccountId, segs);
            }
        }

        private void OnEditorFocus(SegmentInfo item)
        {
            if (item != null && Player != null)
            {
                if (item.Start > Current ||item.End< Current)
                {
                    Player.Seek(item.Start, item.End, true);
                }

                foreach (var c in Controls)
                {
                    var col = c as UCSegmentEditor;
                    col.Selected = col.Segment == item;
                }
            }
        }

        private void OnEditorActive(SegmentInfo item)
        {
            if (item != null && Player != null)
            {
                if (!Player.Paused) Player.Pause();
               
                foreach (var c in Controls)
                {
                    var col = c as UCSegmentEditor;
                    col.Selected = col.Segment == item;
                }
            }
        }

        private void LayoutEditors(SegmentSet set)
        {
            var current = set.FindCurrent(this.Current);
            int x = 0;
            int y = 1;
            for (int i = 0; i < set.Count; i++)
            {
                var item = GetOrCreateEditor(set[i]);
                item.Location = new System.Drawing.Point(x, y);
                item.Selected = item.Segment == current;
                y += item.Height - 1;
            }
        }

        private int CalcPageSize()
        {
            int height = this.Height;
            return Math.Max(1, height / 65);
        }

        private void OnSegmentDelete(SegmentInfo seg)
        {
            if (seg != null)
            {

                bool b = true;
                if (seg.Members != null)
                {
                    foreach (var m in seg.Members)
                    {
                        if (m.Account != AccountSession.Instance.AccountId && m.Status == 1)//如果这个片段已经被 *别人* 接受了邀请了
                        {
                            b = false;
                            break;
                        }
                    }
                }
                if (!b)
                {
                    FrmMessageBox.Show("已经有用户接受了该片段的邀请，无法删除该片段", false);
                }
                else
                {

                    this.Player.Pause();
                    if (FrmMessageBox.Show("删除这一个片段?", "删除确认", MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        bool canRemove = ViewMode != TeamWorkViewMode.Update;
                        if (!canRemove)
                        {
                            canRemove = TeamSession.Instance.DeleteSegment(this.Segments.VData.VideoId, seg.Id, AccountSession.Instance.AccountId);
                            if (!canRemove)
                            {
                                FrmMessageBox.Show("删除请求失败", false);
                                return;
                            }
                        }
                        if (canRemove)
                        {
                            this.Player.Segments.ForbiddenFireEvents = true;
                            this.Player.Segments.Remove(seg);
                            this.Player.Segments.ForbiddenFireEvents = false;
                            this.Player.Segments.UpdateNum();
                            this.Player.FireVideoChangedEvent();
                        }
                    }
                }
            }
        }

        private bool OnPrepareInvite(SegmentInfo seg, string account)
        {
            if (ViewMode == TeamWorkViewMode.Add)
                return true;
            else if (ViewMode == TeamWorkViewMode.Update)
            {
                return TeamSession.Instance.Invite(this.Segments.VData.VideoId, seg.Id, account, account == AccountSession.Instance.AccountId ? 1 : 0);
            }
            return false;
        }

        private void OnButtonClick(UCSegmentEditor editor, SegmentInfo seg, UCTextButton btn)
        {
            SegmentMemberData member = btn.Tag as SegmentMemberData;
            if (ViewMode == TeamWorkViewMode.View)
            {
                var f = new FrmSegmentMember();
                f.Segment = seg;
                f.Member = member;
                f.Title = Segments.VData.Title;
                if (f.ShowDialog() == DialogResult.OK)
                {
                    UpdateSegmentInvite(editor, seg, btn, f.Result);
                    Segments.FireOnChangedEvent();
                }
            }
            else
            {
                var f = new FrmSegmentMember();
                f.Segment = seg;
                f.Member = member;
                f.Title = Segments.VData.Title;
                f.MasterMode = true;
                if (f.ShowDialog() == DialogResult.OK)
                {
                    if (ViewMode == TeamWorkViewMode.Add)
                        editor.Remove(member);
                    else
                        UpdateSegmentInvite(editor, seg, btn, f.Result);
                    Segments.FireOnChangedEvent();
                }
            }
        }

        private void UpdateSegmentInvite(UCSegmentEditor editor, SegmentInfo seg, UCTextButton btn, FrmSegmentMember.ActionResult result)
        {
            SegmentMemberData member = btn.Tag as SegmentMemberData;
            if (result == FrmSegmentMember.ActionResult.None)
                return;
            else if (result == FrmSegmentMember.ActionResult.Delete)
            {
                if (TeamSession.Instance.Invite(this.Segments.VData.VideoId, seg.Id, member.Account, -99))
                {
                    editor.Remove(member);
                }
            }
            else
            {
                int status = result == FrmSegmentMember.ActionResult.Accept ? 1 : -1;
                if (TeamSession.Instance.Invite(this.Segments.VData.VideoId, seg.Id, member.Account, status))
                    member.Status = status;
                else
                    FrmMessageBox.Show("向服务器发送请求失败", false);
            }
        }

        private void OnSegmentPreview(SegmentInfo sub)
        {
            if (sub != null)
            {
                Player.PlayTimeSpan(sub.Start, sub.End);
            }
        }


        private void UpdatePagers()
        {
            if (Pager == null) return;
            Pager.Update(Segments.Count, PageSize, PageNum);
        }

        private void OnPage(int pageNum)
        {
            if (pageNum == PageNum) return;
            Player.Pause();
            PageNum = pageNum;

            UpdateDisplayCore(true);
        }

        private void UCSegmentTable_Load(object sender, EventArgs e)
        {
            if (Pager != null)
            {
                Pager.OnPage = this.OnPage;
            }
        }

        private void UCSegmentTable_Resize(object sender, EventArgs e)
        {
            UpdateDisplay();
            this.UpdateEditorsDisplay();
        }
        #region 组件设计器生成的代码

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
            this.SuspendLayout();
            // 
            // UCSegmentTable
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "UCSegmentTable";
            this.Size = new System.Drawing.Size(100, 100);
            this.Load += new System.EventHandler(this.UCSegmentTable_Load);
            this.Resize += new System.EventHandler(this.UCSegmentTable_Resize);
            this.ResumeLayout(false);

        }

        #endregion

        #endregion
    }
}
