using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Weldania.Media.IO;
using Weldania.Video.Subtitles.WinFormUI.FlatUI;
using Weldania.Video.Subtitles.WinFormUI.Language;

namespace Weldania.Video.Subtitles.WinFormUI
{
    /// <summary>
    /// Shown when a video is opened whose sound spectrum is not cached yet: decodes its audio into
    /// the spectrum cache with a progress bar, then closes by itself.
    /// </summary>
    public class FrmPrepareVideo : BasePopupForm
    {
        public MediaFile MediaFile { get; set; }
        public string VideoPath { get; set; }
        public string VideoTitle { get; set; }

        private readonly Label lbVideo = new Label { Location = new Point(30, 60), Size = new Size(400, 40) };
        private readonly ProgressBar pbProgress = new ProgressBar { Location = new Point(30, 110), Size = new Size(400, 20) };

        public FrmPrepareVideo()
        {
            this.ClientSize = new Size(462, 160);
            this.StartPosition = FormStartPosition.CenterParent;
            this.Controls.AddRange(new Control[] { lbVideo, pbProgress });
            HideCmdButtons();
        }

        protected override void OnLoad(EventArgs e)
        {
            // Set before the base Load handler copies Text into the title bar.
            this.Text = SR.AnalyseSoundSR;
            lbVideo.Text = VideoTitle;
            base.OnLoad(e);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            var worker = new BackgroundWorker();
            worker.DoWork += (s, ev) =>
            {
                VideoHelper.PrepareSoundData(MediaFile, CommonHelper.CalcFileHash(VideoPath), string.Empty, val =>
                {
                    int percent = (int)Math.Round(Math.Max(0, Math.Min(1, val)) * 100);
                    BeginInvoke(new Action(() => pbProgress.Value = percent));
                });
            };
            worker.RunWorkerCompleted += (s, ev) => this.Close();
            worker.RunWorkerAsync();
        }
    }
}
