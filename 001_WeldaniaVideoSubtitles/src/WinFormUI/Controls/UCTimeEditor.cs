using System;
using System.Drawing;
using System.Windows.Forms;

namespace Weldania.Video.Subtitles.WinFormUI.Controls
{
    /// <summary>
    /// Start or end time of one subtitle in the row editor. A typed time is kept at least 0.01 s
    /// away from the other edge, saved, shown as stored and passed to OnChanged.
    /// </summary>
    public class UCTimeEditor : UserControl
    {
        TextBox _tb = new TextBox { BorderStyle = BorderStyle.None, Font = new Font("Microsoft YaHei", 9f), TextAlign = HorizontalAlignment.Center };
        double _time;
        bool _selected;

        public SubtitleInfo Subtitle { get; set; }
        public bool IsStart { get; set; }
        public Action<double> OnChanged { get; set; }
        public Action OnActive { get; set; }

        public UCTimeEditor()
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
            if (Subtitle == null) return;
            double time = CommonHelper.ParseTime(_tb.Text);
            if (time != _time)
            {
                var set = AccountSession.Instance.Player.Subtitles;
                if (IsStart) set.AdjustTimeChecked(Subtitle, Math.Min(time, Subtitle.End - 0.01), double.MinValue);
                else set.AdjustTimeChecked(Subtitle, double.MinValue, Math.Max(time, Subtitle.Start + 0.01));
                AccountSession.Instance.Save(false);
            }
            Time = IsStart ? Subtitle.Start : Subtitle.End;
            if (OnChanged != null) OnChanged(Time);
        }

        public void Clear()
        {
            Subtitle = null;
            OnChanged = null;
            OnActive = null;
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
