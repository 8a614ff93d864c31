using System;
using System.Drawing;
using System.Windows.Forms;

namespace Weldania.Video.Subtitles.WinFormUI.Controls
{
    /// <summary>
    /// Start or end time in a row editor: a borderless text box that commits on Return or on
    /// leaving. A typed time that differs from the shown one goes to Apply; the box then shows the
    /// stored edge and passes it to OnChanged.
    /// </summary>
    public abstract class BaseTimeEditor : UserControl
    {
        protected readonly TextBox _tb = new TextBox { BorderStyle = BorderStyle.None, Font = new Font("Microsoft YaHei", 9f), TextAlign = HorizontalAlignment.Center };
        double _time;
        bool _selected;

        public bool IsStart { get; set; }
        public Action<double> OnChanged { get; set; }
        public Action OnActive { get; set; }

        protected BaseTimeEditor()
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

        /// <summary>
        /// False while there is nothing to edit; the typed text then stays as it is.
        /// </summary>
        protected abstract bool CanCommit { get; }

        /// <summary>
        /// Stores the typed time under the editor's rules.
        /// </summary>
        protected abstract void Apply(double time);

        /// <summary>
        /// The stored time of the edge this editor shows.
        /// </summary>
        protected abstract double StoredTime { get; }

        void Commit()
        {
            if (!CanCommit) return;
            double time = CommonHelper.ParseTime(_tb.Text);
            if (time != _time) Apply(time);
            Time = StoredTime;
            if (OnChanged != null) OnChanged(Time);
        }

        public virtual void Clear()
        {
            OnChanged = null;
            OnActive = null;
        }
    }
}
