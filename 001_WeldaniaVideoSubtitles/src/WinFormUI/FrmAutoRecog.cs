/*
 * Dialog step that runs recognition on an existing list of cues, using the Mode and LangFrom the
 * caller sets before the run. The title depends on Mode, and the weblog tag depends on the form's
 * Text. There is only one stage, so the base OnProgress is passed straight through as the progress
 * callback.
 */
using Weldania.Media.IO;
using Weldania.Utils;
using Weldania.Video.Subtitles.WinFormUI.Language;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Weldania.Video.Subtitles.WinFormUI
{
    public class FrmAutoRecog : FrmAutoAction
    {
        public SubtitleRecogMode Mode 
        { 
            get; 
            set; 
        }
        public Langs LangFrom 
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
            set;
        }
        public FrmAutoRecog()
        {
        }
        #region FrmAutoAction
        protected override string GetTitle()
        {
            string str = null;
            // Default shares the Speech branch, so any Mode value not listed gets the
            // speech-recognition title.
            switch(Mode)
            {
                default:
                case SubtitleRecogMode.Speech:
                    str = SR.SpeecRecoSR;
                    break;
                case SubtitleRecogMode.Image:
                    str = SR.RecoHeadEndSR;
                    break;
                case SubtitleRecogMode.ImageBottom:
                    str = SR.SubRecoSR;
                    break;
            }
            return str;
        }
        protected override string GetWeblogTag()
        {
            // The tag is built from the form's current Text, so it follows whatever caption the
            // form shows.
            return "AutoRecogSubtitlesBy" + this.Text;
        }
        protected override string GetStartText()
        {
            return SR.BeginRecognizeSR;
        }
        protected override string GetConfirmMessage()
        {
            return SR.AllInOneOverrideSR + "?";
        }
        protected override string GetBusyMessage()
        {
            return SR.BeingRecognizeSR;
        }
        protected override bool IsSettingVisible()
        {
            return false;
        }
        protected override void RunWork()
        {
            using (MediaFile reader = new MediaFile(Reader.Filename))
            {
                // The caller must set Subtitles and Reader before the run. The list is passed as
                // it is, and the property is not reassigned here.
                WorkspaceHelper.AutoRecogSubtitles(Subtitles, Reader, Mode, LangFrom, OnProgress, StopCmd);
            }
        }
        #endregion
    }
}
