/*
 * Runs the full automatic chain on one video: it builds a timeline, runs recognition on the cues,
 * then translates them, as the work step of an FrmAutoAction dialog. Whether the video has
 * burned-in subtitles decides two things: the timeline source (video or audio) and the recognition
 * mode (bottom-of-image text or speech). One AudioSegmentSetting instance holds the audio
 * segmentation settings. ShowSetting edits it and RunWork passes it to timeline generation, so
 * settings chosen before a run apply to it. Progress from the three stages is kept per stage and
 * blended with fixed weights into one value.
 */
using Weldania.Media.IO;
using Weldania.Utils;
using Weldania.Video.Subtitles.WinFormUI.Language;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Weldania.Video.Subtitles.WinFormUI
{
    public class FrmAutoAll : FrmAutoAction
    {
        public MediaFile Reader
        {
            get;
            set;
        }
        /// <summary>
        /// "EN" selects English recognition and any other value, null included, selects Chinese.
        /// The raw string is also handed unchanged to translation.
        /// </summary>
        public string LangFrom;
        public string LangTo;
        /// <summary>
        /// RunWork sets this to the whole generated timeline, before the editable-time filter is
        /// applied. It is null until a run assigns it.
        /// </summary>
        public List<SubtitleInfo> Subtitles { get; private set; }
        #region 内部设置
        /// <summary>
        /// Kept for the life of the form, so values picked in the settings dialog carry over to
        /// later runs.
        /// </summary>
        private AudioSegmentSetting AudioSetting = new AudioSegmentSetting();
        #endregion
        public FrmAutoAll() 
        {
            Subtitles = null;
        }
        #region FrmAutoAction
        protected override string GetTitle()
        {
            return SR.AutoAllInOneSR;
        }
        protected override string GetWeblogTag()
        {
            return "AutoAllInOneKey";
        }
        protected override string GetConfirmMessage()
        {
            return SR.AllInOneOverrideSR + "?";
        }
        protected override string GetStartText()
        {
            return SR.BeginProcessingSR;
        }
        protected override string GetBusyMessage()
        {
            return SR.BeingProcessedSR;
        }
        protected override bool IsSettingVisible()
        {
            return true;
        }
        /// <summary>
        /// Copies the current values into the dialog and writes them back only on OK, so Cancel
        /// leaves the settings unchanged.
        /// </summary>
        protected override void ShowSetting()
        {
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
        protected override void RunWork()
        {
            bool hasHardSub = AccountSession.Instance.Video.HasHardSub;
            AutoTimelineMode mode1 = hasHardSub ? AutoTimelineMode.Video : AutoTimelineMode.Audio;
            SubtitleRecogMode mode2 = hasHardSub ? SubtitleRecogMode.ImageBottom : SubtitleRecogMode.Speech;
            Langs recogLangFrom = LangFrom == "EN" ? Langs.ENG : Langs.CHN;
            using (MediaFile reader = new MediaFile(Reader.Filename))
            {
                // Subtitles keeps the full generated list. Only the filtered list built below is
                // passed on to recognition and translation.
                Subtitles = WorkspaceHelper.AutoGenerateTimeline(reader, mode1, OnAutoTimelineProgress, StopCmd, AudioSetting);
                List<SubtitleInfo> subtitles = new List<SubtitleInfo>();
                foreach (SubtitleInfo sub in Subtitles)
                {
                    // A cue is kept only when both its start and its end pass IsTimeEditable. A
                    // cue with either end failing the check is left out of the later stages.
                    if (AccountSession.Instance.Video.IsTimeEditable(sub.Start) && AccountSession.Instance.Video.IsTimeEditable(sub.End))
                    {
                        subtitles.Add(sub);
                    }
                }
                // Both stages run in order on the same filtered list. Each has its own progress
                // callback, and both share StopCmd.
                WorkspaceHelper.AutoRecogSubtitles(subtitles, Reader, mode2, recogLangFrom, OnAutoRecogProgress, StopCmd);
                WorkspaceHelper.AutoTranslate(subtitles, LangFrom, LangTo, OnAutoTranslateProgress, StopCmd);
            }
        }
        #endregion
        #region 执行进度计算
        private double _progressAutoTimeline = 0;
        private double _progressAutoRecog = 0;
        private double _progressAutoTranslate = 0;
        protected void OnAutoTimelineProgress(double val)
        {
            // Math.Max stops a stage's progress from moving backwards if a callback reports a
            // lower value.
            _progressAutoTimeline = Math.Max(_progressAutoTimeline, val);
            OnProgress();
        }
        protected void OnAutoRecogProgress(double val)
        {
            _progressAutoRecog = Math.Max(_progressAutoRecog, val);
            OnProgress();
        }
        protected void OnAutoTranslateProgress(double val)
        {
            _progressAutoTranslate = Math.Max(_progressAutoTranslate, val);
            OnProgress();
        }
        protected void OnProgress()
        {
            // The weights 0.2, 0.7 and 0.1 sum to 1, so the total stays on the stages' scale. For
            // example, timeline 1.0, recognition 0.5 and translation 0 give 0.2 + 0.35 = 0.55.
            double val = _progressAutoTimeline * 0.2 + _progressAutoRecog * 0.7 + _progressAutoTranslate * 0.1;
            OnProgress(val);
        }
        #endregion
    }
}
