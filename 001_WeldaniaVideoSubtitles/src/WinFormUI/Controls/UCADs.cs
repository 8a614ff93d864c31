using System.Drawing;
using System.Windows.Forms;

namespace Weldania.Video.Subtitles.WinFormUI.Controls
{
    /// <summary>
    /// The ads page of the side box; ADSidePage fills it with one picture box per ad.
    /// </summary>
    public class UCADs : UserControl
    {
        public UCADs()
        {
            BackColor = Color.White;
        }
    }
}
