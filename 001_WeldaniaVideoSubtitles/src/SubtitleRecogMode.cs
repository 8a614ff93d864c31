/*
 * Declares three sources for subtitle recognition: speech, whole image, or image bottom.
 */
namespace Weldania.Video.Subtitles
{
    public enum SubtitleRecogMode
    {
        Speech,
        Image,
        ImageBottom,
    }
}
