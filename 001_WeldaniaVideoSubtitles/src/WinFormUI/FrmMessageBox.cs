using System.Drawing;
using System.Windows.Forms;
using Weldania.Video.Subtitles.WinFormUI.Language;

namespace Weldania.Video.Subtitles.WinFormUI
{
    /// <summary>
    /// The program's modal message box, with its buttons labelled in the interface language. Show
    /// returns the button chosen; closing the window gives Cancel.
    /// </summary>
    public class FrmMessageBox : Form
    {
        private FrmMessageBox(string msg, string title, MessageBoxButtons buttons)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            TopMost = true;
            var lbMsg = new Label { Text = msg, Location = new Point(20, 20) };
            lbMsg.Size = TextRenderer.MeasureText(msg ?? string.Empty, Font, new Size(380, 0), TextFormatFlags.WordBreak) + new Size(4, 4);
            Controls.Add(lbMsg);
            ClientSize = new Size(420, lbMsg.Bottom + 60);
            if (buttons == MessageBoxButtons.YesNo)
            {
                AddButton(SR.YesSR, DialogResult.Yes);
                AddButton(SR.NoSR, DialogResult.No);
            }
            else
            {
                AddButton(SR.SubmitSR, DialogResult.OK);
                if (buttons == MessageBoxButtons.OKCancel) AddButton(SR.CancelSR, DialogResult.Cancel);
            }
        }

        /// <summary>
        /// Buttons line up from the left in the order added, ending at the right edge; the first is
        /// the default (Enter) and the last answers Esc. Before a language is loaded the texts are
        /// empty, so the answer's own name is shown.
        /// </summary>
        private void AddButton(string text, DialogResult result)
        {
            var btn = new Button { Text = string.IsNullOrEmpty(text) ? result.ToString() : text, DialogResult = result, Size = new Size(90, 28) };
            foreach (Control c in Controls)
                if (c is Button) c.Left -= 100;
            btn.Location = new Point(ClientSize.Width - 110, ClientSize.Height - 42);
            Controls.Add(btn);
            if (AcceptButton == null) AcceptButton = btn;
            CancelButton = btn;
        }

        /// <summary>
        /// With showCancel the box offers OK and Cancel, otherwise OK alone.
        /// </summary>
        public static DialogResult Show(string msg, bool showCancel)
        {
            return Show(msg, SR.ConfirmSR, showCancel ? MessageBoxButtons.OKCancel : MessageBoxButtons.OK);
        }

        /// <summary>
        /// YesNo gives Yes or No, OKCancel OK or Cancel; any other value shows OK alone.
        /// </summary>
        public static DialogResult Show(string msg, string title, MessageBoxButtons buttons)
        {
            using (var frm = new FrmMessageBox(msg, title, buttons))
            {
                return frm.ShowDialog();
            }
        }
    }
}
