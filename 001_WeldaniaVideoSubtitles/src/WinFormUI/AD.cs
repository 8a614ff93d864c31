namespace Weldania.Video.Subtitles.WinFormUI
{
    /// <summary>
    /// An advertisement shown from Start to End seconds of the video: an image that opens Url.
    /// </summary>
    public class AD
    {
        public double Start { get; set; }
        public double End { get; set; }
        public string ImageUrl { get; set; }
        public string Url { get; set; }
    }
}
