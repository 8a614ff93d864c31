/*
 * Declares a component that shows a given tooltip text or hides it.
 */
namespace Weldania.Video.Subtitles.WinFormUI
{
    public interface IToolTipManager
    {
        void ShowToolTip(string tip);

        void HideToolTip();
    }
}
