using System;
using System.Drawing;
using System.Windows.Forms;
using Weldania.Video.Subtitles.WinFormUI.FlatUI;
using Weldania.Video.Subtitles.WinFormUI.Language;

namespace Weldania.Video.Subtitles.WinFormUI
{
    /// <summary>
    /// Edits the audio segmentation: the mute threshold (shown x1000, 2-5), the sentence gap
    /// (0.1-20 s) and the head and tail extensions (0-1 s). OK also keeps the values in
    /// Setting.AutoSubParams.
    /// </summary>
    public class FrmAudioSegSetting : BasePopupForm
    {
        /// <summary>
        /// The threshold box shows the value times 1000, so 2-5 means 0.002-0.005. The other boxes
        /// are in seconds.
        /// </summary>
        private readonly NumericUpDown nudThreshold = Box(2, 5, 1);
        private readonly NumericUpDown nudSplit = Box(0.1m, 20, 1);
        private readonly NumericUpDown nudHead = Box(0, 1, 2);
        private readonly NumericUpDown nudTail = Box(0, 1, 2);

        /// <summary>
        /// Threshold 0.003 shows as 3.0. SplitTimeSpanMS 500 shows as 0.5, and reads back as 500.
        /// </summary>
        public double Threshold { get { return (double)nudThreshold.Value / 1000; } set { Set(nudThreshold, value * 1000); } }
        public double SplitTimeSpanMS { get { return (double)nudSplit.Value * 1000; } set { Set(nudSplit, value / 1000); } }
        public double HeadExtendMS { get { return (double)nudHead.Value * 1000; } set { Set(nudHead, value / 1000); } }
        public double TailExtendMS { get { return (double)nudTail.Value * 1000; } set { Set(nudTail, value / 1000); } }

        public FrmAudioSegSetting()
        {
            this.Text = SR.SetSR;
            this.ClientSize = new Size(462, 260);
            this.StartPosition = FormStartPosition.CenterParent;
            var toolTip = new ToolTip();
            var rows = new[] { Tuple.Create(SR.MuteThresholdSR, SR.MuteThresholdInfoSR, nudThreshold), Tuple.Create(SR.SentenceIntervalSR, SR.SentenceInfoSR, nudSplit),
                Tuple.Create(SR.ForwardInterceptionSR, SR.ForwardInfoSR, nudHead), Tuple.Create(SR.BackwardInterceptionSR, SR.BackwardInfoSR, nudTail) };
            // Rows are 36 px apart. Labels sit 2 px lower than their boxes so the text lines up.
            for (int i = 0; i < rows.Length; i++)
            {
                var label = new Label { Text = rows[i].Item1, Location = new Point(40, 62 + i * 36), AutoSize = true };
                rows[i].Item3.Location = new Point(200, 60 + i * 36);
                toolTip.SetToolTip(label, rows[i].Item2);
                toolTip.SetToolTip(rows[i].Item3, rows[i].Item2);
                this.Controls.Add(label);
                this.Controls.Add(rows[i].Item3);
            }
            var btnOk = new Forms.UCButton { Text = SR.SubmitSR, Location = new Point(200, 212), Size = new Size(100, 30) };
            var btnCancel = new Forms.UCButton { Text = SR.CancelSR, Location = new Point(320, 212), Size = new Size(100, 30), DialogResult = DialogResult.Cancel };
            // Setting is written only on OK; Cancel leaves it as it was.
            btnOk.Click += (s, e) =>
            {
                Setting.AutoSubParams.Threshold = Threshold;
                Setting.AutoSubParams.SplitTimeSpanMS = SplitTimeSpanMS;
                Setting.AutoSubParams.HeadExtendMS = HeadExtendMS;
                Setting.AutoSubParams.TailExtendMS = TailExtendMS;
                this.DialogResult = DialogResult.OK;
            };
            this.Controls.Add(btnOk);
            this.Controls.Add(btnCancel);
            this.AcceptButton = btnOk;
            this.CancelButton = btnCancel;
        }

        private static NumericUpDown Box(decimal min, decimal max, int decimals)
        {
            // One-decimal boxes step by 0.1, others by 0.05.
            return new NumericUpDown { Minimum = min, Maximum = max, DecimalPlaces = decimals, Increment = decimals == 1 ? 0.1m : 0.05m, Width = 100 };
        }

        /// <summary>
        /// Values outside the box's range are brought to its nearest end.
        /// </summary>
        private static void Set(NumericUpDown box, double value)
        {
            // Threshold 0.01 becomes 10 and is set to 5. NaN, infinity or a value beyond decimal's
            // range makes the cast throw OverflowException.
            box.Value = Math.Max(box.Minimum, Math.Min(box.Maximum, (decimal)value));
        }
    }
}
