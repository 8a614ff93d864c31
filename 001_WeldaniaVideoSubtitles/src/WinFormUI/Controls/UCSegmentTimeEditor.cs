using System;
using System.Drawing;
using System.Windows.Forms;

namespace Weldania.Video.Subtitles.WinFormUI.Controls
{
    /// <summary>
    /// Start or end time of one team segment in the segment table. A typed time is kept 0.2 s
    /// inside the other edge and 0.02 s clear of the neighbouring segments, then set on the
    /// segment and passed to OnEdited (and OnChanged).
    /// </summary>
    public class UCSegmentTimeEditor : UserControl
    {
        TextBox _tb = new TextBox { BorderStyle = BorderStyle.None, Font = new Font("Microsoft YaHei", 9f), TextAlign = HorizontalAlignment.Center };
        double _time;
        bool _selected;

        public SegmentInfo Segment { get; set; }
        public SegmentSet Segments { get; set; }
        public bool IsStart { get; set; }
        public Action<double> OnChanged { get; set; }
        public Action OnActive { get; set; }
        public Action<SegmentInfo> OnEdited { get; set; }

        public bool Editable
        {
            get { return !_tb.ReadOnly; }
            set { _tb.ReadOnly = !value; _tb.BackColor = BackColor; }
        }

        public UCSegmentTimeEditor()
        {
            _tb.SetBounds(2, 3, Width - 4, Height - 4);
            _tb.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            _tb.GotFocus += (s, e) => { if (OnActive != null) OnActive(); };
            _tb.Leave += (s, e) => Commit();
            _tb.KeyDown += (s, e) => { if (e.KeyCode == Keys.Return) { e.SuppressKeyPress = true; Commit(); } };
            Controls.Add(_tb);
        }

        public double Time
        {
            get { return _time; }
            set { _time = value; _tb.Text = CommonHelper.FormatTimeToMiniSeconds(value); }
        }

        public bool Selected
        {
            get { return _selected; }
            set { _selected = value; _tb.BackColor = BackColor = value ? Color.FromArgb(230, 240, 250) : Color.White; }
        }

        void Commit()
        {
            if (Segment == null || !Editable) return;
            double time = CommonHelper.ParseTime(_tb.Text);
            if (time != _time)
            {
                int i = Segments == null ? -1 : Segments.IndexOf(Segment);
                double min = i > 0 ? Segments[i - 1].End + 0.02 : 0;
                double max = i >= 0 && i < Segments.Count - 1 ? Segments[i + 1].Start - 0.02 : double.MaxValue;
                if (IsStart) Segment.Start = Math.Max(min, Math.Min(time, Segment.End - 0.2));
                else Segment.End = Math.Min(max, Math.Max(time, Segment.Start + 0.2));
                if (OnEdited != null) OnEdited(Segment);
            }
            Time = IsStart ? Segment.Start : Segment.End;
            if (OnChanged != null) OnChanged(Time);
        }

        public void Clear()
        {
            Segment = null;
            OnChanged = null;
            OnActive = null;
            OnEdited = null;
        }
    }
}
