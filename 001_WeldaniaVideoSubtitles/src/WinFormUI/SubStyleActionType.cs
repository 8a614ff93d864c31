/*
 * Declares three subtitle style actions: edit, accept and delete.
 */
namespace Weldania.Video.Subtitles.WinFormUI
{
    public enum SubStyleActionType
    {
        Edit,
        Accept,
        Delete
    }

}
