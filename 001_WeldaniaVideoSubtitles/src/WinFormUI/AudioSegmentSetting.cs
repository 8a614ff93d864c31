/*
 * Default energy-split values for audio timeline detection: threshold and millisecond spans.
 */
namespace Weldania.Video.Subtitles.WinFormUI
{
    public class AudioSegmentSetting
    {
        public double Threshold = 0.0025;
        public double SplitTimeSpanMS = 500;
        public double HeadExtendMS = 200;
        public double TailExtendMS = 500;
    }
}
