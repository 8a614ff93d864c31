/*
 * Declares a control whose painting only defers to the base Control paint.
 */
namespace Weldania.Video.Subtitles.WinFormUI.Controls
{
    using System.Windows.Forms;

    public class UCEditorTableHeader : Control
    {
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
        }
    }
}
