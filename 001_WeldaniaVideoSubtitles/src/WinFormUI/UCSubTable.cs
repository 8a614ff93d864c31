/*
 * Shows subtitles as a scrolling, paged stack of UCSubEditor controls that follows a workspace
 * player. UpdateDisplay filters Subtitles by the search keyword into _filterSet, works out how
 * many rows fit, picks the page holding the player's position and hands off to UpdateDisplayCore.
 * UpdateDisplayCore reuses or rebuilds the child editors and refreshes the bottom pager. The
 * player's video-changed event, resizing, translate-mode changes and the pager's search callback
 * all lead back to UpdateDisplay, while page changes call UpdateDisplayCore directly. Editor
 * callbacks seek, pause, preview or delete entries through the player, and Pager must be assigned
 * before Load for paging and search to be wired.
 */
using ControlExs;
using Weldania.Image;
using Weldania.Utils;
using Weldania.Video.Subtitles;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Weldania.Video.Subtitles.WinFormUI
{
    public partial class UCSubTable : UserControl
    {
        #region construct
        public UCSubTable()
        {
            InitializeComponent();
        }
        #endregion

        #region fields
        private UCWorkspace _player;
        /// <summary>
        /// Keyword-filtered view of Subtitles that all paging indexes into; it stays null until
        /// UpdateDisplay runs, and Active does nothing while it is null.
        /// </summary>
        private SubtitleSet _filterSet;
        #endregion

        #region properties
        /// <summary>
        /// 播放器实例
        /// </summary>
        public UCWorkspace Player
        {
            get
            {
                return _player;
            }

            set
            {
                _player = value;
                if (_player != null)
                {
                    _player.OnVideoChanged += Player_OnVideoChanged;
                }
            }
        }
        /// <summary>
        /// 底部工具栏
        /// </summary>
        public UCSubTableBottomBar Pager { get; set; }
        /// <summary>
        /// 打开的字幕数据
        /// </summary>
        public SubtitleSet Subtitles { get; set; }
        /// <summary>
        /// 是否支持分页显示(默认支持)
        /// </summary>
        public bool IsPagable { get; set; } = true;
        /// <summary>
        /// 播放器当前进度
        /// </summary>
        public double Current
        {
            get
            {
                // With no player attached, position 0 is used, so page lookup and the current-item
                // highlight fall to the start of the set.
                return Player == null ? 0 : Player.Current;
            }

        }
        /// <summary>
        /// 每页显示的字幕数
        /// </summary>
        public int PageSize { get; private set; }
        /// <summary>
        /// 当前页数
        /// </summary>
        public int PageNum { get; private set; }
        #endregion

        #region event handler
        private void Player_OnVideoChanged(BaseWorkspace sender, EventArgs e)
        {
            UpdateDisplay();
        }
        #endregion

        #region methods
        /// <summary>
        /// 清空
        /// </summary>
        public void Clear()
        {
            // Resets the search and filter but leaves the existing editors in place; Pager must be
            // non-null here.
            Keyword = null;
            _filterSet = null;
            Pager.Clear();
        }
        private bool _isTranslateMode = true;
        /// <summary>
        /// 是否翻译模式:控制内容显示翻译或原文
        /// </summary>
        public bool IsTranslateMode
        {
            get
            {
                return _isTranslateMode;
            }

            set
            {
                // An unchanged value returns early and skips a full redisplay.
                if (_isTranslateMode == value)
                    return;
                _isTranslateMode = value;
                UpdateDisplay();
            }
        }
        /// <summary>
        /// 激活某一条目
        /// </summary>
        /// <param name="sub"></param>
        public void Active(SubtitleInfo sub)
        {
            if (_filterSet == null)
                return;
            // _filterSet is only set by UpdateDisplay, which also sets PageSize to at least 1.
            // Example: with PageSize 6, index 13 lands on page 13 / 6 = 2.
            int idx = _filterSet.IndexOf(sub);
            int pageindex = idx / PageSize;
            //如果不是同一页，要先转页
            if (pageindex != PageNum)
            {
                PageNum = pageindex;
                // Passes false so the player does not jump to the new page's first subtitle; only
                // the requested entry is activated below.
                UpdateDisplayCore(false);
            }
            var pageData = _filterSet.FindForTable(PageNum * PageSize, PageSize);
            for (int i = 0; i < pageData.Count; i++)
            {
                // For each page item this returns the editor already showing it and creates one
                // only if none exists; only the editor holding sub gets OnActive.
                var t = GetOrCreateEditor(pageData[i]);
                if (t.Subtitle == sub)
                {
                    t.OnActive?.Invoke(sub);
                }
            }
        }

        private string Keyword { get; set; }
        /// <summary>
        /// 更新显示:重新定位,调用者若在不确定父容器宽高情况下更新,可自行判断后延迟调用本方法
        /// </summary>
        public void UpdateDisplay()
        {
            // A hidden table does no work; a later resize or call refreshes it.
            if (Visible == false)
                return;
            // An empty set clears the editors but still goes on to filter and update the pager; a
            // null set returns right after clearing.
            if (Subtitles == null || Subtitles.Count == 0)
            {
                Controls.Clear();
            }
            if (Subtitles == null)
                return;
            _filterSet = Subtitles.FindSet(Keyword);
            PageSize = CalcPageSize();
            // The page follows the player's position, so a redisplay jumps to where playback is;
            // OnPage goes the other way and moves the player.
            PageNum = _filterSet.FindPage(Current, PageSize);
            UpdateDisplayCore();
        }

        private void UpdateDisplayCore(bool gotoFirstSubtitle = false)
        {
            var set = _filterSet.FindForTable(PageNum * PageSize, PageSize);
            lock (LayoutSync)
            {
                // Fast path: when the editor count matches and the first and last editors already
                // show the page's first and last items, the editors are kept. Only selection and
                // translate mode are refreshed then.
                bool needLayout = true;
                if (set.Count == Controls.Count)
                {
                    if (set.Count == 0)
                        needLayout = false;
                    else if (set.Count > 0)
                    {
                        if (((UCSubEditor)Controls[0]).Subtitle == set[0]
                            && ((UCSubEditor)Controls[set.Count - 1]).Subtitle == set[set.Count - 1])
                            needLayout = false;
                    }
                }
                if (needLayout)
                {
                    // Stale editors are gathered first and removed afterwards, because removing
                    // from Controls inside this loop would shift the indexes.
                    List<UCSubEditor> list = new List<UCSubEditor>();
                    for (int i = 0; i < Controls.Count; i++)
                    {
                        var t = Controls[i] as UCSubEditor;
                        if (t.Subtitle == null || set.Contains(t.Subtitle) == false)
                        {
                            list.Add(t);
                        }
                    }
                    // Batches the removals and repositioning into one layout pass.
                    this.SuspendLayout();
                    foreach (var item in list)
                    {
                        Controls.Remove(item);
                        item.Clear();
                        // Removed editors are disposed, so a later page builds fresh ones.
                        ReleaseSubEditor(item);
                    }
                    LayoutEditors(set);
                    this.ResumeLayout(true);
                }
                else
                {
                    var c = set.FindCurrent(Current);
                    for (int i = 0; i < Controls.Count; i++)
                    {
                        var t = Controls[i] as UCSubEditor;
                        t.Selected = t.Subtitle == c;
                        t.IsTranslateMode = IsTranslateMode;
                    }
                }
                UpdatePagers();
            }
            // Only OnPage passes true, making the player seek to the first subtitle of the newly
            // shown page.
            if (set != null && set.Count > 0 && gotoFirstSubtitle)
            {
                var idx0 = set[0];
                Player.Seek(idx0.Start, idx0.End, true);
            }
        }
        /// <summary>
        /// 保存修改文本
        /// </summary>
        internal void SaveText()
        {
            // Each editor writes its edited text back to its subtitle.
            for (int i = 0; i < Controls.Count; i++)
            {
                if (Controls[i] is UCSubEditor t)
                {
                    t.SaveText();
                }
            }
        }

        UCSubEditor GetSubEditor()
        {
            return new UCSubEditor();
        }
        void ReleaseSubEditor(UCSubEditor editor)
        {
            editor.Dispose();
        }
        Queue<UCSubEditor> _editorsCache = new Queue<UCSubEditor>();
        UCSubEditor GetOrCreateEditor(SubtitleInfo subtitle)
        {
            UCSubEditor editor = null;
            for (int i = 0; i < Controls.Count; i++)
            {
                editor = Controls[i] as UCSubEditor;
                if (editor.Subtitle == subtitle)
                    return editor;
            }
            editor = GetSubEditor();
            editor.OnFocus = OnEditorFocus;
            editor.OnActive = OnEditorActive;
            editor.OnSubtitleDelete = OnSubtitleDelete;
            editor.OnSubtitlePreview = OnSubtitlePreview;
            editor.Subtitle = subtitle;
            editor.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            // New editors take the table's current width, and the anchors keep them stretching on
            // later resizes.
            editor.InitControls(Width, editor.Height);

            Controls.Add(editor);
            return editor;
        }
        private void OnEditorFocus(SubtitleInfo item)
        {
            if (item == null || Player == null)
                return;
            // Seeks only when the current position lies outside the entry. Example: position 12.0
            // with an entry spanning 10 to 15 does not seek, but position 16.0 does.
            if (item.Start > Current || item.End < Current)
            {
                Player.Seek(item.Start, item.End, true);
            }
            // Moves the selection highlight to the focused entry across every editor.
            foreach (Control c in Controls)
            {
                var t = c as UCSubEditor;
                t.Selected = t.Subtitle == item;
            }
        }
        private void OnEditorActive(SubtitleInfo item)
        {
            if (item == null || Player == null)
                return;
            // Activating pauses playback but does not seek, unlike focusing.
            if (Player.Paused == false)
                Player.Pause();
            foreach (Control c in Controls)
            {
                var t = c as UCSubEditor;
                t.Selected = t.Subtitle == item;
            }
        }
        /// <summary>
        /// Guards UpdateDisplayCore so its check of Controls and any rebuild run as one unit.
        /// </summary>
        object LayoutSync = new object();
        /// <summary>
        /// 布局子编辑
        /// </summary>
        /// <param name="set"></param>
        private void LayoutEditors(SubtitleSet set)
        {
            var selected = set.FindCurrent(Current);
            int x = 0;
            // Editors are stacked from y = -1, and each next one starts at y + Height - 1, so
            // neighbouring borders overlap by one pixel. With a height of 65 the positions are -1,
            // 63 and 127.
            int y = -1;
            for (int i = 0; i < set.Count; i++)
            {
                var editor = GetOrCreateEditor(set[i]);
                editor.Location = new Point(x, y);
                editor.Selected = editor.Subtitle == selected;
                editor.IsTranslateMode = IsTranslateMode;
                y = y + editor.Height - 1;
            }
        }
        /// <summary>
        /// 计算一页应显示的数量
        /// </summary>
        /// <returns></returns>
        private int CalcPageSize()
        {
            // Without paging, short.MaxValue lets every filtered entry fit on a single page.
            if (IsPagable == false)
                return short.MaxValue;
            var rowHeight = Height;
            // Budgets 65 pixels per row: the designer height of 395 gives 6 per page, and anything
            // under 130 still gives 1.
            return Math.Max(1, rowHeight / 65);
        }
        private void UCTable_Resize(object sender, EventArgs e)
        {
            //控件第一次load时,目标样式的宽高可能还没计算,这里若重新计算一次
            UpdateDisplay();
        }

        #endregion

        #region 编辑字幕事件
        /// <summary>
        /// Removal runs with ForbiddenFireEvents set, and UpdateNum then renumbers the remaining
        /// entries. The save below runs whether or not the user confirmed.
        /// </summary>
        private void OnSubtitleDelete(SubtitleInfo sub)
        {
            if (sub != null)
            {
                //暂停
                Player.Pause();
                //确认
                if (FrmMessageBox.Show("删除这一条字幕?", "删除确认", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    //删除
                    Player.Subtitles.ForbiddenFireEvents = true;
                    Player.Subtitles.Remove(sub);
                    Player.Subtitles.ForbiddenFireEvents = false;
                    Player.Subtitles.UpdateNum();//修改序号
                }

                //保存
                AccountSession.Instance.Save(false);
            }
        }
        private void OnSubtitlePreview(SubtitleInfo sub)
        {
            if (sub != null)
            {
                // Plays only this subtitle's span.
                Player.PlayTimeSpan(sub.Start, sub.End);
                //播放此条字幕
            }
        }

        #endregion

        private void UCTable_Load(object sender, EventArgs e)
        {
            // Callbacks are wired once at Load, so a Pager assigned later gets no page or search
            // handlers.
            if (Pager != null)
            {
                Pager.OnPage = OnPage;
                Pager.OnSearch = ApplyKeyword;
            }
        }

        private void ApplyKeyword(string keyword)
        {
            //模糊查询
            Keyword = keyword;
            // The keyword takes effect through FindSet inside UpdateDisplay, which also re-picks
            // the page from the player position.
            UpdateDisplay();
        }

        private void UpdatePagers()
        {
            if (Pager == null || _filterSet == null)
                return;
            Pager.Update(_filterSet.Count, PageSize, PageNum);
        }
        private void OnPage(int pageNum)
        {
            // Choosing the current page again does nothing. Otherwise playback pauses, the page is
            // rebuilt, and the player seeks to the page's first entry.
            if (pageNum == PageNum)
                return;
            Player.Pause();
            PageNum = pageNum;
            UpdateDisplayCore(true);
        }
    }
}
