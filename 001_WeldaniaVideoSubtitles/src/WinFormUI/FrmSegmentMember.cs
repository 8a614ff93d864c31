using System.Drawing;
using System.Windows.Forms;
using Weldania.Video.Subtitles.Serialize;

namespace Weldania.Video.Subtitles.WinFormUI
{
    /// <summary>
    /// One member of a team segment: its account, the segment's times and the answer so far. The
    /// creator (MasterMode) may take the invitation back; the invited account may accept or reject
    /// it. Result tells which was chosen when the dialog closes with OK.
    /// </summary>
    public class FrmSegmentMember : BaseFieldPopupForm
    {
        public enum ActionResult
        {
            None,
            Accept,
            Reject,
            Delete
        }

        public SegmentInfo Segment { get; set; }
        public SegmentMemberData Member { get; set; }
        public string Title { get; set; }
        public bool MasterMode { get; set; }
        public ActionResult Result { get; private set; }

        public FrmSegmentMember()
        {
            btnOk.Visible = false;
            btnCancel.Text = "关闭";
        }

        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);
            Text = Title;
            string status = Member.Status == (int)TeamSegmentMemberStatus.Approved ? "已接受"
                : Member.Status == (int)TeamSegmentMemberStatus.Rejected ? "已拒绝" : "等待回复";
            AddField("译员", new Label { Text = Member.Account });
            AddField("片段", new Label { Text = Segment.StartStr + " - " + Segment.EndStr });
            AddField("状态", new Label { Text = status });
            var bar = AddField(null, new FlowLayoutPanel { Height = 32 }, 360);
            if (MasterMode)
                bar.Controls.Add(ResultButton("删除邀请", ActionResult.Delete));
            else if (Member.Account == AccountSession.Instance.AccountId)
            {
                bar.Controls.Add(ResultButton("接受", ActionResult.Accept));
                bar.Controls.Add(ResultButton("拒绝", ActionResult.Reject));
            }
        }

        Button ResultButton(string text, ActionResult result)
        {
            var btn = new Button { Text = text, Size = new Size(90, 28), FlatStyle = FlatStyle.Flat };
            btn.Click += (s, e) =>
            {
                Result = result;
                DialogResult = DialogResult.OK;
            };
            return btn;
        }
    }
}
