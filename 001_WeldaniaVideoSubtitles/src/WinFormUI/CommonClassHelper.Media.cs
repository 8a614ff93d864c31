using Weldania.Media.IO;

namespace Weldania.Video.Subtitles.WinFormUI
{
    static partial class CommonClassHelper
    {
        /// <summary>
        /// The video stream's frame rate; dftFrameRate when there is no video stream or it reports
        /// no rate.
        /// </summary>
        public static double GetFrameRate(MediaFile file, int dftFrameRate)
        {
            var video = file.VideoStream;
            return video != null && video.FrameRate > 0 ? video.FrameRate : dftFrameRate;
        }
    }
}
