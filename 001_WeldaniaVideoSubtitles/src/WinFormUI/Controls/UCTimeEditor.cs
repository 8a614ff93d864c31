using System;
using System.Drawing;
using System.Windows.Forms;

namespace Weldania.Video.Subtitles.WinFormUI.Controls
{
    /// <summary>
    /// Start or end time of one subtitle in the row editor. A typed time is kept at least 0.01 s
    /// away from the other edge and saved.
    /// </summary>
    public class UCTimeEditor : BaseTimeEditor
    {
        public SubtitleInfo Subtitle { get; set; }

        protected override bool CanCommit
        {
            get { return Subtitle != null; }
        }

        protected override double StoredTime
        {
            get { return IsStart ? Subtitle.Start : Subtitle.End; }
        }

        protected override void Apply(double time)
        {
            var set = AccountSession.Instance.Player.Subtitles;
            if (IsStart) set.AdjustTimeChecked(Subtitle, Math.Min(time, Subtitle.End - 0.01), double.MinValue);
            else set.AdjustTimeChecked(Subtitle, double.MinValue, Math.Max(time, Subtitle.Start + 0.01));
            AccountSession.Instance.Save(false);
        }

        public override void Clear()
        {
            Subtitle = null;
            base.Clear();
        }
    }

    /// <summary>
    /// Marker box of the row editor; a click flips Active.
    /// </summary>
    public class UCMaskBox : Control
    {
        bool _active;

        public bool Active
        {
            get { return _active; }
            set { _active = value; Invalidate(); }
        }

        public UCMaskBox()
        {
            MouseUp += (s, e) => Active = !Active;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            using (var brush = new SolidBrush(_active ? Color.FromArgb(255, 180, 0) : Color.FromArgb(200, 200, 200)))
                e.Graphics.FillRectangle(brush, 2, 2, Width - 4, Height - 4);
        }
    }
}
