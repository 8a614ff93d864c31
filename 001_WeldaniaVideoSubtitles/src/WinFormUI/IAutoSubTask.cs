using System;
using Weldania.Video.Subtitles.Serialize;

namespace Weldania.Video.Subtitles.WinFormUI
{
    /// <summary>
    /// Background subtitle task of the older live pipeline (recognition and translation while
    /// playing). OnUpdate reports new results.
    /// </summary>
    public interface IAutoSubTask
    {
        Action OnUpdate { get; set; }

        void MustRecognizedLessThan(double time);

        void Start(VideoData videoData, double time);

        void Stop();
    }
}
