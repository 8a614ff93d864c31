using System;
using System.Windows.Forms;
using Weldania.Video.Subtitles.WinFormUI.Language;

namespace Weldania.Video.Subtitles.WinFormUI
{
    /// <summary>
    /// Asks the title of a new style; CheckStyleName throws for a title that is taken, and its
    /// message is shown with the dialog kept open.
    /// </summary>
    public class FrmSetSubStyleTitle : BaseFieldPopupForm
    {
        TextBox _tb;

        public Action<string> CheckStyleName { get; set; }

        public FrmSetSubStyleTitle()
        {
            Text = SR.AddStyleSR;
            _tb = AddField(SR.EnterNewStyleSR, new TextBox());
        }

        public string StyleTitle
        {
            get { return _tb.Text.Trim(); }
            set { _tb.Text = value; }
        }

        protected override bool Accept()
        {
            try
            {
                if (CheckStyleName != null) CheckStyleName(StyleTitle);
                return true;
            }
            catch (Exception ex)
            {
                FrmMessageBox.Show(ex.Message, false);
                return false;
            }
        }
    }
}
