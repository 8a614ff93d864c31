using System.Drawing;
using System.Windows.Forms;
using Weldania.Utils;
using Weldania.Video.Subtitles.Serialize;

namespace Weldania.Video.Subtitles.WinFormUI
{
    /// <summary>
    /// Read-only text (a member's subtitles of a segment) that BackgroundInvoke loads once the
    /// dialog shows.
    /// </summary>
    public class FrmTextPreview : BaseSizeablePopupForm
    {
        /// <summary>
        /// Stays as the text when BackgroundInvoke is not set.
        /// </summary>
        TextBox _tb = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, BackColor = Color.White, Text = "正在加载..." };

        public AsyncInvoke<string> BackgroundInvoke { get; set; }

        public FrmTextPreview()
        {
            StartPosition = FormStartPosition.CenterScreen;
            HideCmdButtons();
            ClientSize = new Size(600, 440);
            _tb.SetBounds(10, TitleHeight + 10, ClientSize.Width - 20, ClientSize.Height - TitleHeight - 20);
            _tb.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            Controls.Add(_tb);
        }

        protected override void OnShown(System.EventArgs e)
        {
            base.OnShown(e);
            if (BackgroundInvoke == null) return;
            // Run from OnShown, so the form is on screen before the load starts; a failure puts
            // the exception message in the box instead of the text.
            BackgroundInvoke.OnComplete(ShowText).OnException(ex => ShowText(ex.Message)).AsyncRun();
        }

        void ShowText(string txt)
        {
            // The dialog can be closed before the load finishes; a disposed form is then left
            // alone.
            if (!IsDisposed) this.InvokeAction(() => _tb.Text = txt);
        }
    }
}
