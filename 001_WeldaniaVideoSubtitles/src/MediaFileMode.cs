/*
 * Declares whether a media file is treated as none, video or audio.
 */
namespace Weldania.Video.Subtitles
{
    public enum MediaFileMode
    {
        None,
        Video,
        Audio,
    }
}
