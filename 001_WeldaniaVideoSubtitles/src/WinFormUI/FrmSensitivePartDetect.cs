/*
 * Finds cues whose recognised text contains any word from FilterWords. RunWork builds a timeline
 * and runs recognition on it. As in the all-in-one flow, the modes are chosen by whether the video
 * has burned-in subtitles. It then copies the matching cues into Subtitles. No translation runs,
 * so progress blends only the timeline and recognition stages. After RunWork returns, Subtitles is
 * a list, possibly empty, never null.
 */
using Weldania.Media.IO;
using Weldania.Utils;
using Weldania.Video.Subtitles.WinFormUI.Language;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Weldania.Video.Subtitles.WinFormUI
{
    public class FrmSensitivePartDetect : FrmAutoAction
    {
        public MediaFile Reader
        {
            get;
            set;
        }
        /// <summary>
        /// Must be set before the run for anything to match. When it is null, every cue is
        /// rejected.
        /// </summary>
        public List<string> FilterWords
        {
            get;
            set;
        }
        /// <summary>
        /// A LangFrom of "EN" picks English recognition, and any other value picks Chinese.
        /// </summary>
        public string LangFrom;
        public string LangTo;
        public List<SubtitleInfo> Subtitles { get; private set; }
        #region 内部设置
        /// <summary>
        /// The settings button is hidden for this form, so the defaults are what timeline
        /// generation receives.
        /// </summary>
        private AudioSegmentSetting AudioSetting = new AudioSegmentSetting();
        #endregion
        public FrmSensitivePartDetect() 
        {
            Subtitles = null;
        }
        #region FrmAutoAction
        protected override string GetTitle()
        {
            return SR.SensitiveContentDetectionSR;
        }
        protected override string GetWeblogTag()
        {
            return "SensitivePartDetect";
        }
        protected override string GetConfirmMessage()
        {
            return SR.AllInOneWarnSR + "?";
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
            return false;
        }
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
            List<SubtitleInfo> subtitles = new List<SubtitleInfo>();

            bool hasHardSub = AccountSession.Instance.Video.HasHardSub;
            AutoTimelineMode mode1 = hasHardSub ? AutoTimelineMode.Video : AutoTimelineMode.Audio;
            SubtitleRecogMode mode2 = hasHardSub ? SubtitleRecogMode.ImageBottom : SubtitleRecogMode.Speech;
            Langs recogLangFrom = LangFrom == "EN" ? Langs.ENG : Langs.CHN;
            using (MediaFile reader = new MediaFile(Reader.Filename))
            {
                // The timeline goes through recognition in full; no editable-time filter is
                // applied, unlike the all-in-one form.
                subtitles = WorkspaceHelper.AutoGenerateTimeline(reader, mode1, OnAutoTimelineProgress, StopCmd, AudioSetting);
                WorkspaceHelper.AutoRecogSubtitles(subtitles, Reader, mode2, recogLangFrom, OnAutoRecogProgress, StopCmd);
            }
            // Subtitles is rebuilt on each run. A null timeline gives an empty result rather than
            // an error.
            Subtitles = new List<SubtitleInfo>();
            if (subtitles != null)
            {
                foreach (SubtitleInfo sub in subtitles)
                {
                    if (Match(sub))
                    {
                        Subtitles.Add(sub);
                    }
                }
            }
        }
        /// <summary>
        /// Returns false when there is no filter list or the text is empty. Otherwise it lowercases
        /// the text and does an ordinal substring check, so a lower-case filter word matches any
        /// casing in the text; for example, "bad" matches "Bad words".
        /// </summary>
        private bool Match(SubtitleInfo sub)
        {
            if (FilterWords == null)
            {
                return false;
            }
            string text = sub.TextRaw;
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }
            text = text.ToLower();
            // The first hit returns true. An empty filter word matches any non-empty text, because
            // Contains("") is true.
            foreach(string filterWord in FilterWords)
            {
                if(text.Contains(filterWord))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion
        #region 执行进度计算
        private double _progressAutoTimeline = 0;
        private double _progressAutoRecog = 0;
        private double _progressAutoTranslate = 0;
        protected void OnAutoTimelineProgress(double val)
        {
            // Math.Max stops a stage's progress from moving backwards.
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
            // The weights 0.2 and 0.8 sum to 1. For example, timeline 1.0 and recognition 0.25
            // give 0.2 + 0.2 = 0.4.
            double val = _progressAutoTimeline * 0.2 + _progressAutoRecog * 0.8;
            OnProgress(val);
        }
        #endregion
    }
}
