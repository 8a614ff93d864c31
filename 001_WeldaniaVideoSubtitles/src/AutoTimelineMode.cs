/*
 * Declares four named options selecting how an automatic timeline is produced.
 */
namespace Weldania.Video.Subtitles
{
    public enum AutoTimelineMode
    {
        Audio,
        Video,
        OnlyHeadAndTails,
        OnlyTail,
    }
}
