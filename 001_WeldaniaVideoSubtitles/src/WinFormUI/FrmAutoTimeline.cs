/*
 * Dialog step that builds a subtitle timeline from a media file in one of four modes: audio,
 * video, head and tail only, or tail only. RunWork opens the file named by Reader and passes Mode
 * and the form's AudioSegmentSetting to timeline generation. It then stores the returned list in
 * Subtitles. The settings button is offered only in Audio mode, where ShowSetting edits the
 * segmentation values that later runs use.
 */
using Weldania.Media.IO;
using Weldania.Utils;
using Weldania.Video.Subtitles.WinFormUI.Language;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Weldania.Video.Subtitles.WinFormUI
{
    public class FrmAutoTimeline : FrmAutoAction
    {
        public AutoTimelineMode Mode 
        { 
            get; 
            set; 
        }
        public MediaFile Reader
        {
            get;
            set;
        }
        public List<SubtitleInfo> Subtitles
        {
            get;
            private set;
        }
        #region 内部设置
        /// <summary>
        /// Kept for the life of the form, so dialog choices persist across runs.
        /// </summary>
        private AudioSegmentSetting AudioSetting = new AudioSegmentSetting();
        #endregion
        public FrmAutoTimeline() 
        {
        }
        #region FrmAutoAction
        protected override string GetTitle()
        {
            string str = null;
            // Default shares the Audio branch, so an unlisted Mode gets the speech timeline title.
            switch(Mode)
            {
                default:
                case AutoTimelineMode.Audio:
                    str = SR.SpeechAutoTimelineSR;
                    break;
                case AutoTimelineMode.Video:
                    str = SR.ImageAutoTimeLineSR;
                    break;
                case AutoTimelineMode.OnlyHeadAndTails:
                    str = SR.CutHeadEndSR;
                    break;
                case AutoTimelineMode.OnlyTail:
                    str = SR.CutEndSR;
                    break;
            }
            return str;
        }
        protected override string GetWeblogTag()
        { 
            // Every mode except Audio, including the head and tail modes, is tagged as
            // video-based.
            return Mode == AutoTimelineMode.Audio ? "AutoSubtitlesByAudio" : "AutoSubtitlesByVideo"; 
        }
        protected override string GetConfirmMessage()
        {
            return SR.AllInOneOverrideSR + "?";
        }
        protected override string GetBusyMessage()
        {
            return SR.BeingAnalysedSR;
        }
        protected override bool IsSettingVisible()
        {
            // These settings feed audio segmentation, so they are shown only for Audio mode.
            return Mode == AutoTimelineMode.Audio;
        }
        protected override void RunWork()
        {
            using (MediaFile reader = new MediaFile(Reader.Filename))
            {
                // Subtitles is replaced on each run. Its setter is private, so this is the only
                // place it is assigned.
                Subtitles = WorkspaceHelper.AutoGenerateTimeline(reader, Mode, OnProgress, StopCmd, AudioSetting);
            }
        }
        protected override void ShowSetting()
        {
            // Values are copied back into AudioSetting only when the dialog returns OK.
            FrmAudioSegSetting frm = new FrmAudioSegSetting();
            frm.Threshold = AudioSetting.Threshold;
            frm.HeadExtendMS = AudioSetting.HeadExtendMS;
            frm.TailExtendMS = AudioSetting.TailExtendMS;
            frm.SplitTimeSpanMS = AudioSetting.SplitTimeSpanMS;
            if(frm.ShowDialog() == DialogResult.OK)
            {
                AudioSetting.Threshold = frm.Threshold;
                AudioSetting.HeadExtendMS = frm.HeadExtendMS;
                AudioSetting.TailExtendMS = frm.TailExtendMS;
                AudioSetting.SplitTimeSpanMS = frm.SplitTimeSpanMS;
            }
        }
        #endregion
        #region InitializeComponent 由VS生成
        /// <summary>
        /// Designer layout that sets the client size, the name and an empty caption.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // FrmAutoTimeline
            // 
            this.ClientSize = new System.Drawing.Size(709, 209);
            this.Name = "FrmAutoTimeline";
            this.Text = "";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
