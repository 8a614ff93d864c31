using System.Windows.Forms;

namespace Weldania.Video.Subtitles.WinFormUI.Forms
{
    /// <summary>
    /// Push button of the popup forms; the designer sets its flat style and colours.
    /// </summary>
    public class UCButton : Button
    {
    }
}
