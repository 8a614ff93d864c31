/*
 * Declares an empty class with no members.
 */
namespace Weldania.Video.Subtitles.WinFormUI.Controls.SidePages
{
    public class UCBarrageList
    {
    }
}
