using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Weldania.Video.Subtitles.Serialize;
using Weldania.Video.Subtitles.WinFormUI.Controls;

namespace Weldania.Video.Subtitles.WinFormUI
{
    /// <summary>
    /// The creator's preview of a task: per segment, the members who took part, one of them chosen
    /// as main translator (the first by default), and a preview of each one's text. Merge builds
    /// the review copy on the server from the chosen translations.
    /// </summary>
    public class FrmTeamWorkSegmentsPreview : BaseSizeablePopupForm
    {
        UCSegmentPreviewTable _table = new UCSegmentPreviewTable();

        public TeamVideoData VData
        {
            get { return _table.VData; }
            set
            {
                _table.VData = value;
                if (value != null) Text = "预览与合并字幕 - " + value.Title;
            }
        }

        public FrmTeamWorkSegmentsPreview()
        {
            StartPosition = FormStartPosition.CenterScreen;
            HideCmdButtons();
            ClientSize = new Size(840, 560);
            var all = AnchorStyles.Left | AnchorStyles.Right;
            var header = new UCSegmentPreviewTableHeader { Bounds = new Rectangle(0, TitleHeight, 840, 29), Anchor = AnchorStyles.Top | all };
            var pager = new UCSubTableBottomBar { Bounds = new Rectangle(0, 478, 840, 28), Anchor = AnchorStyles.Bottom | all, HideSearchBox = true };
            _table.Bounds = new Rectangle(0, header.Bottom, 840, pager.Top - header.Bottom);
            _table.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | all;
            _table.Pager = pager;
            var btnMerge = new Button { Text = "合并字幕", Bounds = new Rectangle(640, 516, 90, 30), Anchor = AnchorStyles.Bottom | AnchorStyles.Right, FlatStyle = FlatStyle.Flat };
            var btnClose = new Button { Text = "关闭", Bounds = new Rectangle(740, 516, 90, 30), Anchor = AnchorStyles.Bottom | AnchorStyles.Right, FlatStyle = FlatStyle.Flat, DialogResult = DialogResult.Cancel };
            btnMerge.Click += (s, e) => Merge();
            CancelButton = btnClose;
            Controls.AddRange(new Control[] { header, _table, pager, btnMerge, btnClose });
        }

        /// <summary>
        /// Each segment with a main translator takes that member's text.
        /// </summary>
        void Merge()
        {
            var data = new TeamWorkMergeSelectData { Selects = new Dictionary<string, string>() };
            for (int i = 0; i < _table.Segments.Count; i++)
            {
                var seg = _table.Segments[i];
                if (seg.ActiveMemberAccount != null) data.Selects[seg.Id] = seg.ActiveMemberAccount;
            }
            if (data.Selects.Count == 0)
            {
                FrmMessageBox.Show("请先选择主译", false);
                return;
            }
            if (TeamSession.Instance.MergeVideoData(VData.VideoId, AccountSession.Instance.AccountId, data))
            {
                FrmMessageBox.Show("合并成功，您可以在任务列表中审校合并后的字幕", false);
                DialogResult = DialogResult.OK;
            }
            else FrmMessageBox.Show("合并失败", false);
        }
    }
}
