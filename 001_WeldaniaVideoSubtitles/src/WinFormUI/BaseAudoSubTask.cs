/*
 * Holds the state an audio-driven subtitle task needs: sample and loudness lists, detection
 * tuning, languages, the recognizer and the translate queue. The constructor sets this state up.
 * Start, Stop and RunTranslate have empty bodies here, so by itself the class plays nothing.
 * MustRecognizedLessThan and OnUpdate are its working members.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Weldania.Media.IO;
using Weldania.Video.Subtitles.Serialize;
using Weldania.Video.Subtitles.WinFormUI.Tasks;
using Weldania.Utils;
using Weldania.Image;
using Weldania.Video.Subtitles.Parsers;
using Weldania.Video.Subtitles.SubRecog;

namespace Weldania.Video.Subtitles.WinFormUI
{
    /// <summary>
    /// 基类 用于处理  语音 -字幕  文本
    /// </summary>
    public class BaseAudoSubTask : IAutoSubTask
    {
        protected string _url;
        protected double _time0;

        protected Object SyncRoot = new Object();
        protected Object AudioDataSyncRoot = new Object();

        protected List<Thread> _translateThreads;

        protected List<short> _pcmData;
        protected List<double> _audioData;
        protected VideoData _videoData;

        internal double Threshold = 0.0025;
        internal double SplitTimeSpanMS = 500;
        internal double HeadExtendMS = 200;
        internal double TailExtendMS = 500;

        internal string LangFrom = "CN";
        internal string LangTo = "EN";

        protected int _lastDetectIdx;
        protected bool _stopped;

        protected SubtitleData CurrentSub;

        protected PCMAudioRecogTask _recogTask;
        protected List<SubtitleInfo> _translateList;

        public Action OnUpdate { get; set; }

        /// <summary>
        /// Stores the URL and languages and selects CN recognition for "CN", otherwise EN.
        /// ResultFilter is set before Init. The threads are created but not started.
        /// </summary>
        public BaseAudoSubTask(string url, string langFrom, string langTo)
        {
            _url = url;
            LangFrom = langFrom;
            LangTo = langTo;
            _translateThreads = new List<Thread>();
            _translateThreads.Add(new Thread(RunTranslate));
            _translateThreads.Add(new Thread(RunTranslate));

            _audioData = new List<double>();
            _pcmData = new List<short>();
            _recogTask = new PCMAudioRecogTask();
            if (langFrom == "CN")
                _recogTask.Lang = Langs.CN;
            else
                _recogTask.Lang = Langs.EN;

            _recogTask.ResultFilter = WinFormUI.CommonHelper.FilterText;
            _recogTask.Init();
            _translateList = new List<SubtitleInfo>();
        }

        protected void FireUpdateEvent()
        {
            if (OnUpdate != null)
                OnUpdate();
        }

        #region IAutoSubTask 成员


        /// <summary>
        /// Empty here; as virtual members, Stop and Start do nothing unless a derived class
        /// overrides them.
        /// </summary>
        public virtual void Stop()
        {

        }

        public virtual void Start(VideoData videoData, double time)
        {

        }

        /// <summary>
        /// Passes the time limit straight to the recognizer's MastRecognizedLessThan.
        /// </summary>
        public virtual void MustRecognizedLessThan(double time)
        {
            _recogTask.MastRecognizedLessThan(time);
        }
        #endregion

        /// <summary>
        /// The body is empty, so the two threads built in the constructor would finish as soon as
        /// they started.
        /// </summary>
        private void RunTranslate()
        {

        }


        /// <summary>
        /// Cuts at the first ';', or else at the first full-width '；': "a；b" becomes "a". Null or
        /// empty text is returned unchanged.
        /// </summary>
        private string FilterTextTranslated(string txt)
        {

            if (string.IsNullOrEmpty(txt))
                return txt;

            var pos = txt.IndexOf(';');
            if (pos < 0)
                pos = txt.IndexOf('；');

            if (pos >= 0)
                txt = txt.Substring(0, pos);

            return txt;
        }
    }
}
