using System;
using System.Drawing;
using System.Windows.Forms;
using Weldania.Video.Subtitles.WinFormUI.Language;

namespace Weldania.Video.Subtitles.WinFormUI
{
    /// <summary>
    /// Popup dialog of labelled fields stacked under the title bar, closed by OK, which first asks
    /// Accept, or by Cancel.
    /// </summary>
    public class BaseFieldPopupForm : BaseSizeablePopupForm
    {
        int _y;
        protected Button btnOk = new Button { Text = SR.SubmitSR, Size = new Size(80, 28), FlatStyle = FlatStyle.Flat };
        protected Button btnCancel = new Button { Text = SR.CancelSR, Size = new Size(80, 28), FlatStyle = FlatStyle.Flat, DialogResult = DialogResult.Cancel };

        public BaseFieldPopupForm()
        {
            StartPosition = FormStartPosition.CenterScreen;
            HideCmdButtons();
            ClientSize = new Size(400, 0);
            _y = TitleHeight + 16;
            btnOk.Click += (s, e) => { if (Accept()) DialogResult = DialogResult.OK; };
            AcceptButton = btnOk;
            CancelButton = btnCancel;
            Controls.Add(btnOk);
            Controls.Add(btnCancel);
            LayoutButtons();
        }

        /// <summary>
        /// Adds a row: the label on the left, the control after it; the dialog grows to fit.
        /// </summary>
        protected T AddField<T>(string label, T control, int width = 220) where T : Control
        {
            if (label != null) Controls.Add(new Label { Text = label, Location = new Point(16, _y + 4), Size = new Size(120, 20), BackColor = Color.Transparent });
            control.Location = new Point(label == null ? 16 : 140, _y);
            control.Width = width;
            Controls.Add(control);
            _y += Math.Max(30, control.Height + 8);
            LayoutButtons();
            return control;
        }

        void LayoutButtons()
        {
            ClientSize = new Size(ClientSize.Width, _y + 52);
            btnOk.Location = new Point(ClientSize.Width - 184, _y + 10);
            btnCancel.Location = new Point(ClientSize.Width - 96, _y + 10);
        }

        /// <summary>
        /// Checks and stores the fields; false keeps the dialog open.
        /// </summary>
        protected virtual bool Accept()
        {
            return true;
        }
    }
}
