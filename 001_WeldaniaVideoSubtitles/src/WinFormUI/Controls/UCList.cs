/*
 * A ListBox subclass whose constructor runs the designer setup and whose painting is left entirely
 * to ListBox.
 */
namespace Weldania.Video.Subtitles.WinFormUI.Controls
{
    using System.Windows.Forms;

    public partial class UCList : ListBox
    {
        public UCList()
        {
            InitializeComponent();
        }
        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
        }
    }
}
