/*
 * Sends the subtitle's Data and language code to WorkspaceHelper.Recog and applies CommonHelper's
 * Chinese or English filter for the CN or EN codes. It then applies the optional result filter and
 * reports the text with the subtitle's start and end.
 */
using System;
using System.Threading;
using Weldania.Media.IO;

namespace Weldania.Video.Subtitles.WinFormUI.Tasks
{
    public class SubImageRecogAction : TaskAction
    {
        public string Lang { get; set; }
        public SubtitleInfo Subtitle { get; set; }
        public byte[] Data { get; set; }

        public override void Run()
        {
            try
            {
                string text = WorkspaceHelper.Recog(this.Data, this.Lang);
                
                if (this.Lang == "CN")
                {
                    text = CommonHelper.FilterChinese(text);
                } 
                else if (this.Lang == "EN")
                {
                    text = CommonHelper.FilterEnglish(text);
                }
                
                if(ResultFilter != null)
                    text = ResultFilter(text, Subtitle);
                if(OnSubDetected != null)
                    OnSubDetected(Subtitle.Start, Subtitle.End, text);
            }
            catch (Exception)
            {
                // An exception retries by calling Run again after 2 s, for at most three attempts.
                // At ErrorCount 3 the action gives up silently without calling OnSubDetected.
                this.ErrorCount ++;
                if (this.ErrorCount < 3)
                {
                    Thread.Sleep(2000);
                    this.Run();
                }
            }
        }
    }
}
