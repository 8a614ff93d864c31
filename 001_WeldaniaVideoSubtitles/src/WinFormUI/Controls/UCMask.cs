/*
 * An empty user control whose designer code gives it a transparent background.
 */
using System.Windows.Forms;

namespace Weldania.Video.Subtitles.WinFormUI.Controls
{
    public partial class UCMask : UserControl
    {
        public UCMask()
        {
            this.InitializeComponent();
        }
    }
}
