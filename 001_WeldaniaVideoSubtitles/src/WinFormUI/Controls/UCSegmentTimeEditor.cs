using System;

namespace Weldania.Video.Subtitles.WinFormUI.Controls
{
    /// <summary>
    /// Start or end time of one team segment in the segment table. A typed time is kept 0.2 s
    /// inside the other edge and 0.02 s clear of the neighbouring segments, then set on the
    /// segment and passed to OnEdited.
    /// </summary>
    public class UCSegmentTimeEditor : BaseTimeEditor
    {
        public SegmentInfo Segment { get; set; }
        public SegmentSet Segments { get; set; }
        public Action<SegmentInfo> OnEdited { get; set; }

        public bool Editable
        {
            get { return !_tb.ReadOnly; }
            set { _tb.ReadOnly = !value; _tb.BackColor = BackColor; }
        }

        protected override bool CanCommit
        {
            get { return Segment != null && Editable; }
        }

        protected override double StoredTime
        {
            get { return IsStart ? Segment.Start : Segment.End; }
        }

        protected override void Apply(double time)
        {
            int i = Segments == null ? -1 : Segments.IndexOf(Segment);
            double min = i > 0 ? Segments[i - 1].End + 0.02 : 0;
            double max = i >= 0 && i < Segments.Count - 1 ? Segments[i + 1].Start - 0.02 : double.MaxValue;
            if (IsStart) Segment.Start = Math.Max(min, Math.Min(time, Segment.End - 0.2));
            else Segment.End = Math.Min(max, Math.Max(time, Segment.Start + 0.2));
            if (OnEdited != null) OnEdited(Segment);
        }

        public override void Clear()
        {
            Segment = null;
            OnEdited = null;
            base.Clear();
        }
    }
}
