using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Weldania.Utils;
using Weldania.Video.Subtitles.WinFormUI.Forms;
using Weldania.Video.Subtitles.WinFormUI;
namespace Weldania.Video.Subtitles.WinFormUI
{
    public class UCTable : UserControl
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region 属性
        UCWorkspace _player;
        public UCWorkspace Player
        {
            get { return _player; }
            set
            {
                _player = value;
                if (_player != null)
                {
                    _player.OnVideoChanged += Player_OnVideoChanged;
                }
            }
        }

        public UCPager Pager { get; set; }

        public SubtitleSet Subtitles { get; set; }
        public double Current
        {
            get
            {
                if (Player != null)
                {
                    return Player.Current;
                }
                return 0;
            }
        }

        public int PageSize { get; private set; }
        public int PageNum { get; private set; }

        SubtitleSet _filterSet;
        #endregion

        #region 事件
        void Player_OnVideoChanged(BaseWorkspace sender, EventArgs e)
        {
            UpdateDisplay();
        }
        #endregion

        #region 构造器
        bool _isTranslateMode = true;
        Queue<UCSubEditor> _editorsCache = new Queue<UCSubEditor>();
        Object LayoutSync = new object();

        public UCTable()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// 初始化组件
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // UCTable
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = Color.Black;
            this.DoubleBuffered = true;
            this.Name = "UCTable";
            this.Size = new System.Drawing.Size(378, 395);
            this.Load += new System.EventHandler(this.UCTable_Load);
            this.Resize += new System.EventHandler(this.UCTable_Resize);
            this.ResumeLayout(false);

        }
        #endregion

        public void Clear()
        {
            Keyword = null;
            _filterSet = null;
            Pager.Clear();
        }

        public bool IsTranslateMode
        {
            get
            {
                return _isTranslateMode;
            }
            set
            {
                if (_isTranslateMode == value) return;
                _isTranslateMode = value;
                UpdateDisplay();
            }
        }

        #region 激活某字幕编辑器
        public void Active(SubtitleInfo sub)
        {
            if (_filterSet == null) return;
            int pageNum = _filterSet.IndexOf(sub) / PageSize;
            if (pageNum != PageNum)
            {
                PageNum = pageNum;
                UpdateDisplayCore();
            }

            SubtitleSet subSet = _filterSet.FindForTable(PageNum * PageSize, PageSize);
            for (int i = 0; i < subSet.Count; i++)
            {
                UCSubEditor editor = GetOrCreateEditor(subSet[i]);
                if (editor.Subtitle == sub && editor.OnActive != null)
                {
                    editor.OnActive(sub);
                }
            }
        }
        #endregion

        string Keyword
        {
            get;
            set;
        }
        /// <summary>
        /// 更新显示
        /// </summary>
        public void UpdateDisplay()
        {
            if (!Visible) return;
            if (Subtitles == null || Subtitles.Count == 0)
            {
                Controls.Clear();
            }
            if (Subtitles != null)
            {
                _filterSet = Subtitles.FindSet(Keyword);
                PageSize = CalcPageSize();
                int oldPageNum = PageNum;
                PageNum = _filterSet.FindPage(Current, PageSize);
                if (oldPageNum != PageNum)
                {
                    Console.WriteLine(PageNum);
                }
                UpdateDisplayCore();
            }
        }

        #region 字幕显示部份

        void UpdateDisplayCore(bool gotoFirstSubtitle = false)
        {
            SubtitleSet subSet = _filterSet.FindForTable(PageNum * PageSize, PageSize);
            lock (LayoutSync)
            {
                bool recompute = true;
                if (subSet.Count == Controls.Count)
                {
                    if (subSet.Count == 0)
                    {
                        recompute = false;
                    }
                    else if (subSet.Count > 0
                        && ((UCSubEditor)Controls[0]).Subtitle == subSet[0]
                        && ((UCSubEditor)Controls[subSet.Count - 1]).Subtitle == subSet[subSet.Count - 1])
                    {
                        recompute = false;
                    }
                }

                if (recompute)
                {
                    List<UCSubEditor> editorsToRemove = new List<UCSubEditor>();
                    for (int i = 0; i < Controls.Count; i++)
                    {
                        UCSubEditor item = Controls[i] as UCSubEditor;
                        if (item.Subtitle == null || !subSet.Contains(item.Subtitle))
                        {
                            editorsToRemove.Add(item);
                        }
                    }

                    SuspendLayout();
                    foreach (var editor in editorsToRemove)
                    {
                        Controls.Remove(editor);
                        editor.Clear();
                        ReleaseSubEditor(editor);
                    }
                    LayoutEditors(subSet);
                    ResumeLayout(true); 
                }
                else
                {
                    SubtitleInfo current = subSet.FindCurrent(Current);
                    for (int i = 0; i < Controls.Count; i++)
                    {
                        UCSubEditor subEditor = Controls[i] as UCSubEditor;
                        subEditor.Selected = subEditor.Subtitle == current;
                        subEditor.IsTranslateMode = this.IsTranslateMode;
                    }
                }
                UpdatePagers();
            }
            if (subSet != null && subSet.Count > 0 && gotoFirstSubtitle)
            {
                SubtitleInfo firstSub = subSet[0];
                Player.Seek(firstSub.Start, firstSub.End, true);
            }
        }

        #endregion

        #region 字幕编辑器管理
        UCSubEditor GetSubEditor()
        {
            return new UCSubEditor();
        }
        void ReleaseSubEditor(UCSubEditor editor)
        {
            editor.Dispose();
        }
        UCSubEditor GetOrCreateEditor(SubtitleInfo subtitle)
        {
            UCSubEditor item = null;
            for (int i = 0; i < Controls.Count; i++)
            {
                item = Controls[i] as UCSubEditor;
                if (item.Subtitle == subtitle) return item;
            }

            item = GetSubEditor();

            item.OnFocus = OnEditorFocus;
            item.OnActive = OnEditorActive;
            item.OnSubtitleDelete = OnSubtitleDelete;
            item.OnSubtitlePreview = OnSubtitlePreview;
            item.Subtitle = subtitle;
            item.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            item.InitControls(Width, item.Height);
            Controls.Add(item);
            return item;
        }
        void OnEditorFocus(SubtitleInfo item)
        {
            if (item == null || Player == null) return;
            if (item.Start > Current || item.End < Current)
            {
                Player.Seek(item.Start, item.End, true);
            }
            foreach (var control in Controls)
            {
                UCSubEditor editor = control as UCSubEditor;
                editor.Selected = editor.Subtitle == item;
            }
        }
        void OnEditorActive(SubtitleInfo item)
        {
            if (item == null || Player == null) return;
            if (!Player.Paused)
            {
                Player.Pause();
            }
            foreach (var control in Controls)
            {
                UCSubEditor editor = control as UCSubEditor;
                editor.Selected = editor.Subtitle == item;
            }
        }
        #endregion

        #region 布局
        void LayoutEditors(SubtitleSet set)
        {
            SubtitleInfo current = set.FindCurrent(Current);
            int x = 0, y = 1;
            for (int i = 0; i < set.Count; i++)
            {
                var editor = GetOrCreateEditor(set[i]);
                editor.Location = new Point(x, y);
                editor.Selected = editor.Subtitle == current;
                editor.IsTranslateMode = this.IsTranslateMode;
                y = y + editor.Height - 1;
            }
        }
        int CalcPageSize()
        {
            int height = Height;
            return Math.Max(1, height / 65);
        }

        private void UCTable_Resize(object sender, EventArgs e)
        {
            UpdateDisplay();
        }
        #endregion


        #region 字幕删除预览事件处理
        private void OnSubtitleDelete(SubtitleInfo sub)
        {
            if (sub != null)
            {
                Player.Pause();
                if (FrmMessageBox.Show("删除这一条字幕?", "删除确认", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    Player.Subtitles.ForbiddenFireEvents = true;
                    Player.Subtitles.Remove(sub);
                    Player.Subtitles.ForbiddenFireEvents = false;
                    Player.Subtitles.UpdateNum();
                }
                AccountSession.Instance.Save();
            }
        }
        private void OnSubtitlePreview(SubtitleInfo sub)
        {
            if (sub != null)
            {
                Player.PlayTimeSpan(sub.Start, sub.End);
            }
        }
        #endregion
        #region 字幕翻页相关
        private void UCTable_Load(object sender, EventArgs e)
        {
            if (Pager != null)
            {
                Pager.OnPage = OnPage;
                Pager.OnSearch = ApplyKeyword;
            }
        }
        private void ApplyKeyword(string keyword)
        {
            Keyword = keyword;
            UpdateDisplay();
        }
        private void UpdatePagers()
        {
            if (Pager == null || _filterSet == null) return;
            Pager.Update(_filterSet.Count, PageSize, PageNum);
        }
        private void OnPage(int pageNum)
        {
            if (pageNum == PageNum) return;
            Player.Pause();
            PageNum = pageNum;
            UpdateDisplayCore(true);
        }

        #endregion
    }
}
