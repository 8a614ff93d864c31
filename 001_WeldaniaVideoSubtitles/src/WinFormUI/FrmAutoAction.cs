using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Weldania.Utils;
using Weldania.Video.Subtitles.WinFormUI.FlatUI;
using Weldania.Video.Subtitles.WinFormUI.Language;

namespace Weldania.Video.Subtitles.WinFormUI
{
    /// <summary>
    /// Dialog of an automatic job: it shows the confirmation and what starting does, runs RunWork
    /// on a worker thread with its progress, and ends with OK when the job finished, Cancel when
    /// it was stopped, closed or failed.
    /// </summary>
    public abstract class FrmAutoAction : BasePopupForm
    {
        /// <summary>
        /// Set by the stop button; the job's loops poll it.
        /// </summary>
        public Stop StopCmd { get; private set; }

        private readonly Label lbConfirm = new Label { Location = new Point(30, 60), Size = new Size(640, 24) };
        private readonly Label lbStart = new Label { Location = new Point(30, 90), Size = new Size(640, 40) };
        private readonly ProgressBar pbProgress = new ProgressBar { Location = new Point(30, 140), Size = new Size(640, 20), Visible = false };
        private readonly Forms.UCButton btnStart = new Forms.UCButton { Location = new Point(430, 170), Size = new Size(110, 30) };
        private readonly Forms.UCButton btnSetting = new Forms.UCButton { Location = new Point(300, 170), Size = new Size(110, 30) };
        private readonly Forms.UCButton btnStop = new Forms.UCButton { Location = new Point(560, 170), Size = new Size(110, 30) };
        private BackgroundWorker _worker;

        protected FrmAutoAction()
        {
            StopCmd = new Stop();
            this.ClientSize = new Size(709, 215);
            this.StartPosition = FormStartPosition.CenterParent;
            foreach (var button in new[] { btnStart, btnSetting, btnStop })
            {
                button.FlatStyle = FlatStyle.Flat;
                button.BackColor = Color.FromArgb(57, 80, 101);
                button.ForeColor = Color.White;
            }
            this.Controls.AddRange(new Control[] { lbConfirm, lbStart, pbProgress, btnStart, btnSetting, btnStop });
            btnStart.Click += (s, e) => StartWork();
            btnSetting.Click += (s, e) => ShowSetting();
            btnStop.Click += (s, e) => StopWork();
        }

        protected virtual string GetTitle()
        {
            return this.Text;
        }

        protected virtual string GetWeblogTag()
        {
            return GetType().Name;
        }

        protected virtual string GetConfirmMessage()
        {
            return string.Empty;
        }

        protected virtual string GetStartText()
        {
            return SR.BeginAnalyseSR;
        }

        protected virtual string GetBusyMessage()
        {
            return SR.BeingProcessedSR;
        }

        protected virtual bool IsSettingVisible()
        {
            return false;
        }

        protected virtual void ShowSetting()
        {
        }

        /// <summary>
        /// The job itself; runs on the worker thread.
        /// </summary>
        protected abstract void RunWork();

        /// <summary>
        /// Progress from 0 to 1, callable from any thread.
        /// </summary>
        protected void OnProgress(double val)
        {
            int percent = (int)Math.Round(Math.Max(0, Math.Min(1, val)) * 100);
            if (IsHandleCreated)
                BeginInvoke(new Action(() => pbProgress.Value = percent));
        }

        protected override void OnLoad(EventArgs e)
        {
            // Set before the base Load handler copies Text into the title bar.
            this.Text = GetTitle();
            lbConfirm.Text = GetConfirmMessage();
            lbStart.Text = GetStartText();
            btnStart.Text = SR.StartSR;
            btnSetting.Text = SR.SetSR;
            btnSetting.Visible = IsSettingVisible();
            btnStop.Text = SR.CancelSR;
            base.OnLoad(e);
        }

        private void StartWork()
        {
            AccountSession.WebLog(GetWeblogTag());
            btnStart.Visible = false;
            btnSetting.Visible = false;
            lbStart.Text = GetBusyMessage();
            pbProgress.Visible = true;
            _worker = new BackgroundWorker();
            _worker.DoWork += (s, e) =>
            {
                // Bound from the worker thread, so closing the dialog aborts the job's thread.
                BindWorker(_worker);
                RunWork();
            };
            _worker.RunWorkerCompleted += (s, e) =>
            {
                if (e.Error != null)
                    FrmMessageBox.Show(e.Error.Message, false);
                this.DialogResult = e.Error == null && !StopCmd.On ? DialogResult.OK : DialogResult.Cancel;
            };
            _worker.RunWorkerAsync();
        }

        /// <summary>
        /// Before the start this closes the dialog; while running it asks the job to stop, and the
        /// dialog closes once RunWork returns.
        /// </summary>
        private void StopWork()
        {
            if (_worker == null)
            {
                this.DialogResult = DialogResult.Cancel;
                return;
            }
            StopCmd.On = true;
            btnStop.Enabled = false;
        }
    }
}
