/*
 * Declares six team-work action kinds and three view modes: add, update and view.
 */
namespace Weldania.Video.Subtitles.WinFormUI
{
    public enum TeamWorkActionType
    {
        Edit,

        Review,

        Merge,

        Setting,

        Accept,

        Reject,
    }

    public enum TeamWorkViewMode
    {
        Add,

        Update,

        View,
    }
}
