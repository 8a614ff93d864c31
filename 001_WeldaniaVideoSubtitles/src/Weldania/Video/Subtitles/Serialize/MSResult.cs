namespace Weldania.Video.Subtitles.Serialize
{
    /// <summary>
    /// Reply of the Microsoft speech recognition service (JSON).
    /// </summary>
    public class MSResult
    {
        public string RecognitionStatus { get; set; }
        public string DisplayText { get; set; }
    }
}
