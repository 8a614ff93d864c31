using Weldania.Video.Subtitles.WinFormUI;

namespace Weldania.Video.Subtitles.Serialize
{
    /// <summary>
    /// The subtitle text the player shows between Start and End (seconds).
    /// </summary>
    public class SubtitleTextInfo
    {
        public double Start { get; set; }
        public double End { get; set; }
        public string Text { get; set; }

        public string StartStr
        {
            get { return CommonHelper.FormatTimeToMiniSeconds(Start); }
        }

        public string EndStr
        {
            get { return CommonHelper.FormatTimeToMiniSeconds(End); }
        }
    }
}
