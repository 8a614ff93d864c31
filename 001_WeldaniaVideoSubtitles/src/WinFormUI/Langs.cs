namespace Weldania.Video.Subtitles.WinFormUI
{
    /// <summary>
    /// Source language of a recognition task: CN/EN for speech engines, CHN/ENG for the
    /// all-in-one and sensitive-part jobs.
    /// </summary>
    public enum Langs
    {
        CN,
        EN,
        CHN,
        ENG
    }
}
