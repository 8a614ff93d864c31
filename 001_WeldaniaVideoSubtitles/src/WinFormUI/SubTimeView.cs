/*
 * Edits one time of a subtitle, its start when IsStart is true and its end otherwise, through a
 * text editor and two buttons that add or subtract 0.1 s. Every edit goes through AdjustTime. It
 * asks OnChange for the accepted time, shows that time and then raises OnChanged. OnChange either
 * defers to OnPrepareChange or moves the subtitle inside the player's subtitle set and saves the
 * session. Subtitle must be set before Create, which subscribes to its change event so that edits
 * made elsewhere are shown here.
 */
using Weldania.Controls;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Weldania.Video.Subtitles.WinFormUI
{
    public class SubTimeView : Container
    {
        private ImageView _btnAdd;
        private ImageView _btnSub;
        private SubtitleInfo _subtitle;
        private double _time;
        /// <summary>
        /// Set this before Subtitle, because the Subtitle setter reads it once to pick which time
        /// to show.
        /// </summary>
        public bool IsStart;
        /// <summary>
        /// When assigned, it fully replaces the default adjustment, and its return value becomes
        /// the displayed time.
        /// </summary>
        public OnChangeCallback OnPrepareChange;
        private bool _selected;
        private TextEditor _editor = new TextEditor();
        public System.Action<ImageView> OnClick { get; set; }
        public Action<TextEditor> OnFocus { get; set; }

        public SubtitleInfo Subtitle
        {
            get { return _subtitle; }
            set
            {
                _subtitle = value;
                if (_subtitle != null)
                {
                    Time = IsStart ? _subtitle.Start : _subtitle.End;
                }
            }
        }

        public double Time
        {
            get { return _time; }
            set
            {
                _time = value;
                // Only refreshes the shown text; it neither moves the subtitle nor raises
                // OnChanged, which AdjustTime does.
                _editor.Text=CommonHelper.FormatTimeToMiniSeconds(_time);
                _editor.UpdateText();
            }
        }

        public Action<double> OnChanged { get; set; }
        public Color SelectedBgColor = Color.FromArgb(255, 255, 255, 255);
        public Color BgColor = Color.FromArgb(255, 255, 255, 255);
        public Color FontColor = Color.FromArgb(0x59, 0x59, 0x59);
        public Color SelectedFontColor = Color.FromArgb(0x59, 0x59, 0x59);
        /// <summary>
        /// Returns the time to display. A time equal to the current one, or no subtitle, passes
        /// through unchanged.
        /// </summary>
        private double OnChange(double time)
        {
            if (OnPrepareChange != null)
            {
                return OnPrepareChange(time);
            }
            else if (Subtitle != null && _time != time)
            {
                SubtitleSet set = AccountSession.Instance.Player.Subtitles;
                if (IsStart)
                {
                    // The start is clamped to 0.01 s before the end: with End 10.0, typing 12.0
                    // requests 9.99.
                    set.AdjustTimeChecked(Subtitle, Math.Min(time, Subtitle.End - 0.01), double.MinValue);
                    AccountSession.Instance.Save(false);
                    // The value is read back from the subtitle, so the box shows whatever
                    // AdjustTimeChecked accepted.
                    return Subtitle.Start;
                }
                else
                {
                    // The end is kept at least 0.01 s after the start: with Start 5.0, typing 4.0
                    // requests 5.01.
                    set.AdjustTimeChecked(Subtitle, double.MinValue, Math.Max(time, Subtitle.Start + 0.01));
                    AccountSession.Instance.Save(false);
                    return Subtitle.End;
                }
            }
            else return time;
        }

        public bool Selected
        {
            get { return _selected; }
            set
            {
                // Only stores the flag; colours and redraw are handled by the focus handler and
                // UpdateTextBoxBgColor.
                if (_selected == value) return;
                _selected = value;
            }
        }



        private void UpdateTextBoxBgColor()
        {
            _editor.BackColor = _selected ? SelectedBgColor : BgColor;
        }

        private void tbTime_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Digits, ':' and control keys such as Backspace pass; every other key is swallowed by
            // setting Handled.
            if (char.IsDigit(e.KeyChar) || e.KeyChar == ':' || char.IsControl(e.KeyChar))
                return;
            e.Handled = true;
        }

        private void tbTime_Leave()
        {
            double time = CommonHelper.ParseTime(_editor.Text);
            AdjustTime(time);
        }

        private void AdjustTime(double newTime)
        {
            // Time gets OnChange's result, not the raw input, so a clamped or refused edit snaps
            // the box back.
            Time = OnChange(newTime);
            if (OnChanged != null) OnChanged(Time);
        }

        public override void Create()
        {
            _btnAdd = new ImageView();
            _btnAdd.Image = Properties.Resources.btnAddImage;
            _btnAdd.Cursor = Weldania.Controls.Cursors.Hand;
            _btnAdd.X = Width + 10;
            _btnAdd.Y = 4;
            _btnAdd.Width = 8;
            _btnAdd.Height = 5;
            _btnAdd.OnClick = btnAdd_Click;

            _btnSub = new ImageView();
            _btnSub.Image = Properties.Resources.btnSubImage;
            _btnSub.Cursor = Weldania.Controls.Cursors.Hand;
            _btnSub.X = Width + 10;
            // The subtract button sits below the add button: 7 + 5 gives Y = 12.
            _btnSub.Y = 7 + _btnAdd.Height;
            _btnSub.Width = 8;
            _btnSub.Height = 5;
            _btnSub.OnClick = btnSub_Click;

            _editor.X = 5;
            _editor.Y = 1;
            _editor.Height = Height - 2;
            _editor.Width = 100;
            _editor.FontSize = 9f;
            _editor.IsNeedTips = false;
            _editor.OnFocus = TextEditor =>
            {
                Selected = true;
                if (OnFocus != null) OnFocus(TextEditor);
                Invalidate(false);
                // OnClick is called here and by both buttons without a null check, so it must be
                // assigned before use.
                OnClick(null);
            };
            _editor.OnSave = str =>
            {
                // Saving in the editor commits the text the same way as leaving the box.
                tbTime_Leave();
            };
            _editor.ForeColor = Color.FromArgb(95, 93, 70);
            // Requires Subtitle to be non-null when Create runs.
            Subtitle.OnChanged += Subtitle_OnChanged;
            Add(_btnAdd);
            Add(_btnSub);
            Add(_editor);
        }

        private void Subtitle_OnChanged(SubtitleInfo sender, EventArgs e)
        {
            Time = IsStart ? _subtitle.Start : _subtitle.End;
        }

        private void btnSub_Click(ImageView obj)
        {
            OnClick(null);
            // Each click steps by 0.1 s before clamping, so 10.0 requests 9.9.
            AdjustTime(Time - 0.1);
        }

        private void btnAdd_Click(ImageView obj)
        {
            OnClick(null);
            AdjustTime(Time + 0.1);
        }

        protected override void DrawBackground(Graphics g)
        {
            DrawTimeEditorBox(g, 2);
        }

        protected void DrawTimeEditorBox(Graphics g, int cornerSize = 2)
        {
            Color borderColor = Color.FromArgb(207, 207, 207);
            using (SolidBrush sb = new SolidBrush(borderColor))
            {
                using (Pen p = new Pen(sb))
                {
                    Rectangle rect = new Rectangle(0, 0, (int)Width, (int)Height);
                    // Draws a light grey rounded border around the whole view, with a corner size
                    // of 2 by default.
                    GraphicsPath gp = FormHelper.CreateRoundedRectanglePath(rect, cornerSize);
                    g.DrawPath(p, gp);
                }
            }
        }

        public override void Update()
        {
            base.Update();
            // Create runs before the row gives this view its width.
            _btnAdd.X = _btnSub.X = Width + 10;
        }

        public void UpdateInnerState()
        {
            // The editor takes the container's background colour before refreshing its own state.
            _editor.BackColor = base.BackColor;
            _editor.UpdateInnerState();
        }

        public delegate double OnChangeCallback(double time);
    }
}
