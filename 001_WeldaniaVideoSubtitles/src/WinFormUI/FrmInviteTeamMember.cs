using System.Windows.Forms;

namespace Weldania.Video.Subtitles.WinFormUI
{
    /// <summary>
    /// Asks the account to invite to a segment; the segment row checks it and sends the invitation.
    /// </summary>
    public class FrmInviteTeamMember : BaseFieldPopupForm
    {
        TextBox _tb;

        public FrmInviteTeamMember()
        {
            Text = "邀请译员";
            _tb = AddField("译员帐号", new TextBox());
        }

        public string Account
        {
            get { return _tb.Text.Trim(); }
        }

        protected override bool Accept()
        {
            if (Account.Length > 0) return true;
            FrmMessageBox.Show("请输入要邀请的帐号", false);
            return false;
        }
    }
}
