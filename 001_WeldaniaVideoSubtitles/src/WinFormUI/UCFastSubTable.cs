/*
 * A paged, scrolling table of subtitle editors bound to a workspace player. The player's video
 * changes, the subtitle collection's change and click events, and the pager's page and search
 * callbacks all lead into UpdateDisplay. That method filters the subtitles by keyword, picks the
 * page holding the current playback time and rebuilds the editor views only when the visible slice
 * differs. Player must be assigned before Init, and Init must run before the table is used.
 * LayoutSync guards every change to the view list and child controls.
 */
using Weldania.Controls;
using Weldania.Video.Subtitles.WinFormUI.Language;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Weldania.Video.Subtitles.WinFormUI
{
    public class UCFastSubTable : ScollableListView
    {
        private UCWorkspace _player;
        /// <summary>
        /// The keyword-filtered subtitles. Null means nothing has been shown yet or Clear was
        /// called, and OnPaint then draws the welcome text.
        /// </summary>
        private SubtitleSet _filterSet;

        /// <summary>
        /// 外部的播放对象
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
        /// 控制器 上下页控制
        /// </summary>
        public UCSubTableBottomBar Pager { get; set; }

        public SubtitleSet Subtitles { get; set; }

        /// <summary>
        /// 播放对象的当前时间
        /// </summary>
        public double Current
        {
            get
            {
                return this.Player == null ? 0 : this.Player.Current;
            }
        }

        /// <summary>
        /// Set from CalcPageSize on each UpdateDisplay, so Active and OnPage rely on at least one
        /// earlier UpdateDisplay call.
        /// </summary>
        public int PageSize { get; private set; }
        public int PageNum { get; private set; }

        public bool IsPagable { get; set; } = true;

        public UCFastSubTable()
        {
            this.PageNum = -1;
            this.DoubleBuffered = true;
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.ExStyle |= 0x2000000;
                return cp;
            }
        }

        private void Player_OnVideoChanged(BaseWorkspace sender, EventArgs e)
        {
            this.UpdateDisplay();
        }

        public override void Init()
        {
            this.PageNum = -1;

            // Dereferences _player directly, so Player must already be set. Collection changes
            // refresh the table without forcing a rebuild.
            this._player.Subtitles.OnChanged += (sub, eventarg) =>
            {
                UpdateDisplay(false, false);
            };

            this._player.Subtitles.OnClick += Subtitles_OnClick;

            base.Init();

            if (this.Pager != null)
            {
                this.Pager.OnPage = OnPage;
                this.Pager.OnSearch = ApplyKeyword;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (this._filterSet == null)
            {
                Font font = new Font("Microsoft YaHei", 9f);
                SolidBrush _brush = new SolidBrush(Color.Wheat);
                StringFormat sf = new StringFormat();
                sf.Alignment = StringAlignment.Center;
                sf.LineAlignment = StringAlignment.Center;

                e.Graphics.DrawString(SR.Welcom2SR, font, _brush
                    , new System.Drawing.Rectangle(0, 0, this.Width, this.Height)
                    , sf);
            }

            base.OnPaint(e);
        }

        private SubEditView _selectView = null;
        private SubtitleInfo _current = null;
        private void Subtitles_OnClick(SubtitleInfo obj)
        {
            if (obj == null) return;

            if (this._current == obj) return;

            // _noRoll is set by OnEditorSeek, so the first new-subtitle click notification after
            // an editor seek is swallowed and the selection made by that seek stays as it is.
            if (_noRoll)
            {
                this._noRoll = false;
                return;
            }

            if (_selectView != null)
            {
                _selectView.Selected = false;
            }

            this._current = obj;

            var view = this._cvs.GetDisplay(obj);
            if (view == null) return;

            this._selectView = view;
            this._selectView.Selected = true;
        }

        protected override bool ProcessKeyPreview(ref Message m)
        {
            // Returning false without calling the base skips key previewing here and in the
            // parents, so keys go straight to the focused child editor.
            return false;
        }

        public void Clear()
        {
            this.Keyword = null;
            this._filterSet = null;
            // Pager is dereferenced without a null check, so Clear needs a Pager.
            this.Pager.Clear();
            lock (LayoutSync)
            {
                for (int i = base.Controls.Count - 1; i >= 0; i--)
                {
                    if (base.Controls[i] is TextBox)
                        base.Controls.RemoveAt(i);
                }
            }
        }

        private bool _isTranslateMode = true;
        public bool IsTranslateMode
        {
            get { return this._isTranslateMode; }
            set
            {
                // An unchanged value returns early. Any real change forces a full refresh.
                if (this._isTranslateMode == value)
                    return;

                this._isTranslateMode = value;
                UpdateDisplay();
            }
        }

        public void Active(SubtitleInfo sub)
        {
            if (this._filterSet == null)
                return;

            int index = this._filterSet.IndexOf(sub);
            // The page holding sub, by integer division. For example, index 25 with PageSize 10
            // gives page 2.
            int pagenum = index / this.PageSize;

            if (pagenum != this.PageNum)
            {
                this.PageNum = pagenum;
                UpdateDisplayCore();
            }

            this.ForEach(view =>
            {
                if (view.Data == sub && view.OnActive != null)
                    view.OnActive(sub);
            });
        }

        /// <summary>
        /// 当前过滤的关键字
        /// </summary>
        private string Keyword { get; set; }
        public void UpdateDisplay()
        {
            this.UpdateDisplay(true, false);
        }

        object LayoutSync = new object();
        /// <summary>
        /// force rebuilds even when the page is unchanged. firstLine resets the scroll position to
        /// the top, as a keyword search does.
        /// </summary>
        public void UpdateDisplay(bool force, bool firstLine)
        {
            if (this.Subtitles == null || this.Subtitles.Count == 0)
            {
                lock (this.LayoutSync)
                    this.ClearContents();
            }

            // A hidden table is not filtered or laid out, but an empty source is still cleared
            // above.
            if (!base.Visible)
                return;

            if (this.Subtitles != null)
            {
                this._filterSet = Subtitles.FindSet(this.Keyword);

                this.PageSize = this.CalcPageSize();
                int lastpage = PageNum;
                //总是检查翻页
                this.PageNum = this._filterSet.FindPage(this.Current, this.PageSize);
                // Rebuilds when the page moved, when the canvas has no views, or when forced.
                // Otherwise the current views are kept.
                if ((lastpage != this.PageNum || this._cvs.Controls == null || this._cvs.Controls.Count == 0) || force)
                {
                    if (firstLine)
                    {
                        _cvs.Y = 0;
                    }
                    this.UpdateDisplayCore();
                }
            }
        }

        private void UpdateDisplayCore(bool gotoFirstSubtitle = false)
        {
            // Takes the page slice. For example, PageNum 2 and PageSize 10 take up to 10 subtitles
            // starting at index 20.
            SubtitleSet set = this._filterSet.FindForTable(this.PageNum * this.PageSize, this.PageSize);

            lock (this.LayoutSync)
            {
                this.UpdatePagers();

                bool reflush = false;

                int controlscount = this._cvs.Controls == null ? 0 : this._cvs.Controls.Count;
                // The views are compared with the slice by position and identity. Any difference
                // in count or order leads to a full rebuild.
                if (set.Count != controlscount)
                {
                    reflush = true;
                }
                else
                {
                    if (set.Count > 0)
                    {
                        for (int i = 0; i < set.Count; i++)
                        {
                            if (set[i] != ((SubEditView)this._cvs.Controls[i]).Data)
                            {
                                reflush = true;
                                break;
                            }
                        }
                    }
                }


                if (reflush)
                {
                    ClearContents();

                    for (int i = 0; i < set.Count; i++)
                    {
                        SubtitleInfo sub = set[i];
                        var edit = this.GetOrCreateEditor(sub);
                        _cvs.Add(edit);
                    }
                }
                else
                {
                    // Same subtitles in the same order, so only the translation display flag is
                    // pushed to the existing views.
                    for (int i = 0; i < set.Count; i++)
                    {
                        SubEditView e = (SubEditView)this._cvs.Controls[i];
                        e.IsTranslateMode = IsTranslateMode;//仅更新是否显示翻译字幕
                    }
                }
            }

            // Only OnPage asks for this, so moving to a new page also moves playback to its first
            // subtitle.
            if (set != null && set.Count > 0 && gotoFirstSubtitle)
            {
                var s = set[0];
                this.Player.Seek(s.Start, s.End, true);
            }

            this.ScrollToCurrentSubtitle();
            this.Invalidate();
        }


        protected void ClearContents()
        {
            this._cvs.Clear();
            // RichTextBox children are not removed but moved to TextEditor.CachingLocation.
            for (int i = base.Controls.Count - 1; i >= 0; i--)
            {
                if (base.Controls[i] is RichTextBox)
                    base.Controls[i].Location = TextEditor.CachingLocation;
            }
        }

        protected void ScrollToCurrentSubtitle()
        {
            // Auto-scroll only happens while playing, and it is skipped while the user drags the
            // thumb or has just used the mouse wheel, so it does not fight a manual scroll.
            if (this.Player == null || this.Player.Paused)
                return;

            if (this.IsScrollerThumbDragging)
                return;

            if (IsJustScrollByMouseWheel())
                return;

            lock (this.LayoutSync)
            {
                SubtitleSet set = this._filterSet.FindForTable(this.PageNum * this.PageSize, this.PageSize);
                if (set == null || set.Count == 0)
                    return;

                // Finds the subtitle at the playback time within the visible page only. A subtitle
                // on another page is not scrolled to.
                SubtitleInfo sub = set.FindCurrent(this.Player.Current);

                if (sub == null)
                    return;

                foreach (var control in this._cvs.Controls)
                {
                    var view = control as SubEditView;
                    if (view != null && view.Data == sub)
                    {
                        this.ScrollToItem(view);
                        break;
                    }
                }
            }
        }

        internal void SaveText()
        {
            this.ForEach(view =>
            {
                view.SaveText();
            });
        }

        private SubEditView GetOrCreateEditor(SubtitleInfo subtitle)
        {
            // A new editor is made on every call. Its callbacks tie it back to this table's seek,
            // activate, delete and preview handlers.
            SubEditView edit = new SubEditView();
            edit.Data = subtitle;
            edit.IsTranslateMode = IsTranslateMode;
            edit.OnActive = OnEditorActive;
            edit.OnSeek = OnEditorSeek;
            edit.OnSubtitleDelete = OnSubtitleDelete;
            edit.OnSubtitlePreview = OnSubtitlePreview;
            return edit;
        }

        protected void ForEach(Action<SubEditView> onItem)
        {
            if (onItem == null || this._cvs == null || this._cvs.Controls == null)
                return;
            foreach (var c in this._cvs.Controls)
            {
                var edit = c as SubEditView;
                // Children that are not SubEditView are skipped.
                if (edit != null) onItem(edit);
            }
        }

        bool _noRoll = false;

        void OnEditorSeek(SubtitleInfo item)
        {
            if (item == null || this.Player == null)
                return;

            // Marks the coming click notification to be ignored by Subtitles_OnClick.
            this._noRoll = true;
            // Seeks only when the playback time lies outside the item's start and end, so clicking
            // the subtitle already playing does not restart it.
            if (item.Start > this.Current || item.End < this.Current)
            {
                this.Player.Seek(item.Start, item.End, true);
            }

            if (_selectView != null)
            {
                _selectView.Selected = false;
            }

            this.ForEach(view =>
            {
                if (view.Data == item)
                {
                    this._selectView = view;
                    this._current = item;
                }

                view.Selected = (view.Data == item);
            });

            // This raises OnVideoChanged, which reaches this table's Player_OnVideoChanged and
            // forces a refresh.
            this.Player.FireVideoChangedEvent();
            this.Invalidate();
        }


        void OnEditorActive(SubtitleInfo item)
        {
            if (item == null || this.Player == null)
                return;
            // Activating an editor pauses playback and marks it selected, but does not change
            // _selectView or _current.
            if (!this.Player.Paused)
                this.Player.Pause();

            this.ForEach(view =>
            {
                view.Selected = (view.Data == item);
            });

            this.Invalidate();
        }

        private void LayoutEditors(SubtitleSet set)
        {
            SubtitleInfo curSubtitle = set.FindCurrent(this.Current);

            this.ForEach(view =>
            {
                view.Selected = (view.Data == curSubtitle);
                view.IsTranslateMode = IsTranslateMode;
            });
            this.Invalidate();
        }

        int CalcPageSize()
        {
            // With paging off, a single page holds up to 32767 subtitles.
            if (!this.IsPagable)
                return 32767;

            int h = this.Height;
            // One row per 65 pixels of height, with at least 1. For example, a height of 600 gives
            // 9 and a height of 40 gives 1.
            return Math.Max(1, h / 65);
        }

        private void OnSubtitleDelete(SubtitleInfo sub)
        {
            if (sub != null)
            {
                this.Player.Pause();
                if ( FrmMessageBox.Show(SR.DeleteOneSubSR + "?", SR.DeleteConfirmSR
                            , MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    // Events are held back during Remove, so the collection's OnChanged handler
                    // does not refresh while the item is being removed. UpdateNum then runs after
                    // events are turned back on.
                    this.Player.Subtitles.ForbiddenFireEvents = true;

                    this.Player.Subtitles.Remove(sub);

                    this.Player.Subtitles.ForbiddenFireEvents = false;

                    this.Player.Subtitles.UpdateNum();
                }
                // The session is saved whether or not the deletion was confirmed.
                AccountSession.Instance.Save(false);
            }
        }

        private void OnSubtitlePreview(SubtitleInfo sub)
        {
            if (sub != null)
            {
                this.Player.PlayTimeSpan(sub.Start, sub.End);
            }
        }

        private void ApplyKeyword(string keyword)
        {
            this.Keyword = keyword;

            // A new keyword forces a rebuild and scrolls back to the top.
            this.UpdateDisplay(true, true);
        }

        private void UpdatePagers()
        {
            if (this.Pager == null || this._filterSet == null)
                return;

            // The pager gets the filtered count, not the full subtitle count.
            this.Pager.Update(this._filterSet.Count, this.PageSize, this.PageNum);
        }


        private void OnPage(int pageNum)
        {
            // Choosing the current page does nothing. Any other page pauses playback, rebuilds and
            // seeks to that page's first subtitle.
            if (pageNum == this.PageNum)
                return;

            this.Player.Pause();
            this.PageNum = pageNum;
            this.UpdateDisplayCore(true);
        }
    }
}
