/*
 * Shows the segments of a TeamVideoData as a page of UCSegmentPreview rows, sized for one
 * 65-pixel-high row per segment. Setting VData converts the data into a sorted, numbered
 * SegmentSet. UpdateDisplay then derives the page size from the control height, and
 * UpdateDisplayCore reuses, creates or removes rows for the current page before refreshing the
 * pager. The pager's OnPage callback, wired in Load, switches pages. A row's preview request loads
 * the active member's subtitles on a background invoker and shows those that fall inside the
 * segment's time range.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Weldania.Utils;
using Weldania.Video.Subtitles.Serialize;

namespace Weldania.Video.Subtitles.WinFormUI
{
    public partial class UCSegmentPreviewTable : UserControl
    {
        public UCSegmentPreviewTable()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Page bar; it must be set before Load for page clicks to be wired, and Clear requires it.
        /// </summary>
        public UCSubTableBottomBar Pager
        {
            get;
            set;
        }

        private TeamVideoData _vData = null;



        public TeamVideoData VData
        {
            get
            {
                return _vData;
            }
            // Replaces Segments with a new set built from the data; null data or a null segment
            // list gives an empty set. It does not redraw, so UpdateDisplay must be called
            // afterwards.
            set
            {
                _vData = value;
                SegmentSet list = new SegmentSet();
                if (_vData != null)
                {
                    if (_vData.Segments != null)
                    {
                        foreach (var segData in _vData.Segments)
                        {
                            list.Add(SegmentInfo.CreateFrom(segData));
                        }
                        // Sorts before UpdateNum so the numbers follow the sorted order.
                        list.Sort();
                        list.UpdateNum();
                    }
                }
                Segments = list;
            }
        }


        public SegmentSet Segments
        {
            get;
            private set;
        }

        /// <summary>
        /// Rows per page, recomputed from the current height on every UpdateDisplay.
        /// </summary>
        public int PageSize
        {
            get;
            private set;
        }

        /// <summary>
        /// Zero-based page index, changed only by OnPage.
        /// </summary>
        public int PageNum
        {
            get;
            private set;
        }


        /// <summary>
        /// Held while the row list is rebuilt, so two layout passes cannot interleave.
        /// </summary>
        private object LayoutSync = new object();

        public void Clear()
        {
            Pager.Clear();
        }

        public void UpdateDisplay()
        {
            // A hidden table skips the work, so UpdateDisplay must be called again once it is
            // shown.
            if (!this.Visible)
                return;

            if (Segments == null ||
                Segments.Count == 0
                )
            {
                // With no segments, all child controls are removed and the pager is not updated.
                this.Controls.Clear();
                return;
            }

            if (Segments.Count > 0)
            {
                PageSize = CalcPageSize();
                UpdateDisplayCore();
            }
        }

        private void UpdateDisplayCore(bool gotoFirstSubtitle = false)
        {
            // Takes the slice for the current page: page 2 with 8 rows per page asks for 8
            // segments starting at index 16.
            var set = Segments.FindForTable(PageNum * PageSize, PageSize);
            lock (this.LayoutSync)
            {
                bool needUpdate = true;
                // Skips the rebuild when the row count matches and the first and last rows already
                // show the same segment objects as the slice.
                if (set.Count == this.Controls.Count)
                {
                    if (set.Count == 0)
                        needUpdate = false;
                    else if (set.Count > 0)
                    {
                        if (
                        ((UCSegmentPreview)this.Controls[0]).Segment == set[0] &&
                        ((UCSegmentPreview)this.Controls[set.Count - 1]).Segment == set[set.Count - 1]
                        )
                            needUpdate = false;
                    }
                }
                if (needUpdate)
                {
                    List<UCSegmentPreview> toRemove = new List<UCSegmentPreview>();
                    for (int i = 0; i < this.Controls.Count; i++)
                    {
                        var editor = this.Controls[i] as UCSegmentPreview;
                        // Rows whose segment is no longer on this page are detached, cleared and
                        // disposed, and LayoutChilds reuses the rest.
                        if (editor.Segment == null || !set.Contains(editor.Segment))
                        {
                            toRemove.Add(editor);
                        }

                    }
                    this.SuspendLayout();
                    foreach (var editor in toRemove)
                    {
                        this.Controls.Remove(editor);
                        editor.Clear();
                        ReleaseChild(editor);
                    }
                    LayoutChilds(set);
                    this.ResumeLayout(true);
                }

                // The pager is refreshed even when the rows were kept.
                UpdatePagers();
            }
        }

        private void OnPreview(SegmentInfo seg)
        {
            // A preview needs a chosen active member; without one only a message is shown.
            if (seg.ActiveMemberAccount == null)
            {
                FrmMessageBox.Show( "请先选择主译",false);
            }
            else
            {
                // FrmTextPreview runs this invoker, which builds the text with Preview.
                AsyncInvoke<string> invoker = new AsyncInvoke<string>(() =>
                {
                    return Preview(seg, VData.VideoId, seg.ActiveMemberAccount);
                });

                FrmTextPreview frm = new FrmTextPreview();
                var title = VData.Title;
                // Titles over 10 characters are cut to 10 plus an ellipsis, so a 14-character
                // title shows only its first 10.
                if (title.Length > 10)
                    title = title.Substring(0, 10) + "...";
                frm.Text = title + " ( " + seg.ActiveMemberAccount + " , " + seg.StartStr + "-" + seg.EndStr + " )";
                frm.BackgroundInvoke = invoker;
                frm.ShowDialog();
            }
        }

        private string Preview(SegmentInfo seg,string videoId, string account)
        {
            // Loads the active member's video data for VData.VideoId.
            VideoData pData = TeamSession.Instance.LoadPrivateVideoData(VData , VData.VideoId, seg.ActiveMemberAccount);
            StringBuilder sb = new StringBuilder();
            if (pData != null && pData.Subtitles != null)
            {
                foreach (var sub in pData.Subtitles)
                {
                    // Only subtitles wholly inside the segment count, with inclusive bounds: for a
                    // 10–20 segment, a 12–20 subtitle is listed but an 8–12 one is not.
                    if (seg.Start <= sub.Start && seg.End >= sub.End)
                    {
                        // Each subtitle gives two lines, the source text (LangFrom) and then the
                        // translation (LangTo), each prefixed by its time range; missing text
                        // leaves just the prefix.
                        var left = sub[pData.LangFrom] == null ? null : sub[pData.LangFrom].Value;
                        var right = sub[pData.LangTo] == null ? null : sub[pData.LangTo].Value;
                        var tstr = string.Format("[{0}-{1}]",
                            CommonHelper.FormatTimeToMiniSeconds(sub.Start),
                            CommonHelper.FormatTimeToMiniSeconds(sub.End));
                        sb.Append(tstr + " 原文: ");
                        if (left != null)
                            sb.Append(left);
                        sb.AppendLine();
                        sb.Append(tstr + " 译文: ");
                        if (right != null)
                            sb.Append(right);
                        sb.AppendLine();
                    }
                }
            }
            var txt = sb.ToString();
            // When no subtitle matches, a placeholder text is returned instead of an empty string.
            if (String.IsNullOrEmpty(txt))
                txt = "没有字幕";
            return txt;
        }

        private UCSegmentPreview GetChildUI()
        {
            UCSegmentPreview editor = new UCSegmentPreview();
            editor.OnPreview = OnPreview;
            return editor;
        }

        private void ReleaseChild(UCSegmentPreview editor)
        {
            editor.Dispose();
        }

        internal void UpdateChildsDisplay()
        {
            for (int i = 0; i < this.Controls.Count; i++)
            {
                var editor = this.Controls[i] as UCSegmentPreview;
                if (editor != null)
                    editor.UpdateDisplay();
            }
        }

        /// <summary>
        /// Returns the row already showing this segment, matched by reference. Otherwise it creates
        /// a row that stretches with the table's width, initialises it at that width and adds it to
        /// Controls.
        /// </summary>
        private UCSegmentPreview GetOrCreateChildUI(SegmentInfo subtitle)
        {
            UCSegmentPreview editor = null;
            for (int i = 0; i < this.Controls.Count; i++)
            {
                editor = this.Controls[i] as UCSegmentPreview;
                if (editor.Segment == subtitle)
                    return editor;
            }
            editor = GetChildUI();

            editor.Segment = subtitle;
            editor.Segments = Segments;
            editor.Anchor =
                AnchorStyles.Top |
                AnchorStyles.Left | AnchorStyles.Right;
            editor.InitControls(this.Width, editor.Height);
            this.Controls.Add(editor);
            return editor;
        }

        /// <summary>
        /// Stacks rows from y=1, each overlapping the one above by 1 px so their borders coincide:
        /// 65-pixel rows land at 1, 65 and 129.
        /// </summary>
        private void LayoutChilds(SegmentSet set)
        {
            int x = 0;
            int y = 1;
            for (int i = 0; i < set.Count; i++)
            {
                var editor = GetOrCreateChildUI(set[i]);
                editor.Location = new Point(x,y);
                y += editor.Height - 1;
            }
        }

        int CalcPageSize()
        {
            int height = this.Height;
            // Always at least one row per page: a height of 400 gives 6, and 50 gives 1.
            return Math.Max(1, height / 65);
        }

        #region Pager

        void UpdatePagers()
        {
            if (Pager == null)
                return;
            Pager.Update(Segments.Count, PageSize, PageNum);
        }

        private void OnPage(int pageNum)
        {
            // Selecting the current page again does nothing.
            if (pageNum == PageNum)
                return;
            PageNum = pageNum;
            UpdateDisplayCore(true);
        }

        #endregion

      
        private void UCSegmentPreviewTable_Load(object sender, EventArgs e)
        {
            // Wires page clicks, then draws the first page.
            if (Pager != null)
            {
                this.Pager.OnPage = OnPage;
            }
            UpdateDisplay();
        }


    }
}
