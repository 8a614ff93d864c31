using System.Collections.Generic;

namespace Weldania.Video.Subtitles.Serialize
{
    /// <summary>
    /// Body of a Google Cloud Speech "speech:recognize" request (JSON).
    /// </summary>
    public class AudioConfig
    {
        public RecognitionConfig config { get; set; }
        public RecognitionAudio audio { get; set; }
    }

    public class RecognitionConfig
    {
        public string encoding { get; set; }
        public int sampleRateHertz { get; set; }
        public string languageCode { get; set; }
    }

    public class RecognitionAudio
    {
        /// <summary>
        /// The audio bytes; Json.NET writes them as Base64, as the API expects.
        /// </summary>
        public byte[] content { get; set; }
    }

    /// <summary>
    /// Reply of "speech:recognize"; DisplayText is filled by the caller from the transcripts.
    /// </summary>
    public class GoogleResult
    {
        public List<SpeechRecognitionResult> results { get; set; }
        public string DisplayText { get; set; }
    }

    public class SpeechRecognitionResult
    {
        public List<SpeechRecognitionAlternative> alternatives { get; set; }
    }

    public class SpeechRecognitionAlternative
    {
        public string transcript { get; set; }
    }
}
