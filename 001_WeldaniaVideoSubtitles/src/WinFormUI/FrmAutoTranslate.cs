/*
 * Dialog step that translates an existing subtitle list from LangFrom to LangTo in a single stage.
 * Progress goes straight to the base OnProgress, and stopping goes through StopCmd.
 */
using Weldania.Utils;
using Weldania.Video.Subtitles.WinFormUI.Language;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Weldania.Video.Subtitles.WinFormUI
{
    public class FrmAutoTranslate : FrmAutoAction
    {
        /// <summary>
        /// Both codes go to translation as raw strings; no mapping to Langs is done here.
        /// </summary>
        public string LangFrom;
        public string LangTo;
        public List<SubtitleInfo> Subtitles
        {
            get;
            set;
        }
        public FrmAutoTranslate() 
 	    {
        }
        #region FrmAutoAction
        protected override string GetTitle()
        {
            return SR.AutomaticTranslationSR;
        }
        protected override string GetWeblogTag()
        {
            return "AutoTranslate";
        }
        protected override string GetConfirmMessage()
        {
            return SR.AllInOneOverrideSR + "?";
        }
        protected override string GetStartText()
        {
            return SR.BeginTransSR;
        }
        protected override string GetBusyMessage()
        {
            return SR.BeingTransSR;
        }
        protected override bool IsSettingVisible()
        {
            return false;
        }
        protected override void RunWork()
        {
            // Subtitles, LangFrom and LangTo must be set before the run, and no media file is
            // opened.
            WorkspaceHelper.AutoTranslate(Subtitles, LangFrom, LangTo, OnProgress, StopCmd);
        }
        #endregion
    }
}
