using System;
using System.Drawing;
using System.Windows.Forms;
using Weldania.Video.Subtitles.Serialize;

namespace Weldania.Video.Subtitles.WinFormUI
{
    /// <summary>
    /// The team workspace as a dialog: a new task (VData null) or a stored one. The workspace
    /// closes this form itself before it hands a created, deleted, edited or reviewed task on.
    /// Space, while the video plays, cuts a segment as on the editor's timeline.
    /// </summary>
    public class FrmTeamWorkspace : BaseSizeablePopupForm
    {
        UCTeamWorkspace _ws = new UCTeamWorkspace();

        public Action<TeamVideoData> OnNewTeamWork { set { _ws.OnNewTeamWork = value; } }
        public Action<TeamVideoData> OnStoreTeamWork { set { _ws.OnStoreTeamWork = value; } }
        public Action<TeamVideoData> OnDeleteTeamWork { set { _ws.OnDeleteTeamWork = value; } }
        public Action<TeamVideoData> OnEditTeamWork { set { _ws.OnEditTeamWork = value; } }
        public Action<TeamVideoData> OnReviewTeamWork { set { _ws.OnReviewTeamWork = value; } }

        public TeamVideoData VData
        {
            get { return _ws.VData; }
            set { _ws.VData = value; }
        }

        public FrmTeamWorkspace()
        {
            Text = "团队任务";
            StartPosition = FormStartPosition.CenterScreen;
            CanResize = true;
            HideMinButtons();
            ClientSize = new Size(_ws.Width, _ws.Height + TitleHeight);
            _ws.Location = new Point(0, TitleHeight);
            _ws.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            Controls.Add(_ws);
            KeyPreview = true;
            KeyDown += (s, e) => { if (e.KeyCode == Keys.Space && _ws.PressSpace(true)) e.SuppressKeyPress = true; };
            KeyUp += (s, e) => { if (e.KeyCode == Keys.Space) _ws.PressSpace(false); };
            FormClosed += (s, e) => _ws.CloseVideo(true);
        }
    }
}
