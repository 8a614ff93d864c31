using System.Windows.Forms;

namespace Weldania.Video.Subtitles.WinFormUI.Controls
{
    /// <summary>
    /// Text shown as given: subtitle lines may hold '&amp;', which a plain label would take for a
    /// mnemonic.
    /// </summary>
    public class UCText : Label
    {
        public UCText()
        {
            UseMnemonic = false;
        }
    }

    /// <summary>
    /// Subtitle text box of the row editor.
    /// </summary>
    public class UCSubTextBox : TextBox
    {
    }
}
