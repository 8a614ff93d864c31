/*
 * Declares a speech recognition task that starts on a video from a given time, with detection
 * parameters, a language pair, an update callback and a stop.
 */
using Weldania.Video.Subtitles.Serialize;

namespace Weldania.Video.Subtitles.WinFormUI
{
    public interface IAutoSubSpeechRecogTask
    {
        Utils.TAction OnUpdate { get; set; }

        AutoSubDetectParams DetectParams { get; }

        void MustRecognizedLessThan(double time);
        
        void Start(VideoData videoData,double time);

        void StartRecog();

        void ChangeLang(string langFrom,string langTo);

        void Stop();
    }
}
