/*
 * Declares a detector that is fed frames with a vertical band given as ratios (0.7 to 1 by
 * default) and reports detections and matches.
 */
namespace Weldania.Video.Analysis.SubDetect
{
    public interface ISubDetector
    {
        Utils.TAction<SubFrame,int> OnDetected { get; set; }
        Utils.TAction<SubFrame> OnMatch { get; set; }

        void Handle(SubFrame frame, float yStartRatio = 0.7f, float yEndRatio = 1);
    }

}
