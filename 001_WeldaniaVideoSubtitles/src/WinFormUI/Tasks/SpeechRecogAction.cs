/*
 * Recognizes one subtitle segment's audio and stores the text on the subtitle, skipping subtitles
 * already recognized. AccountSession.SpeechRecogEngine picks the engine: "ZD" takes a pooled
 * ZiDongSession and puts it back, and any other value uses a new ZYSession. The optional filter
 * may rewrite the text before the subtitle is marked recognized. OnSubDetected then receives
 * start, end and the final text.
 */
namespace Weldania.Video.Subtitles.WinFormUI.Tasks
{
    using Weldania.Media.IO;
    using Weldania.Utils;
    using Weldania.Video.Subtitles;
    using Weldania.Video.Subtitles.SubRecog;

    public class SpeechRecogAction : TaskAction
    {
        public string Lang { get; set; }
        public SubtitleInfo Subtitle { get; set; }
        public byte[] Data { get; set; }

        public override void Run()
        {
            if (Subtitle.IsRecognized)
            {
                return;
            }

            string text = null;

            if (AccountSession.SpeechRecogEngine == "ZD")
            {
                ZiDongSession session = ZiDongSession.Get();
                text = session.Recog(Data, Lang);
                if (ResultFilter != null)
                {
                    text = ResultFilter(text, Subtitle);
                }

                Subtitle.IsRecognized = true;
                Subtitle.TextRaw = text;

                ZiDongSession.Put(session);
            }
            else
            {
                ZYSession session = new ZYSession();
                text = session.Recog(Data, Lang);
                if (ResultFilter != null)
                {
                    text = ResultFilter(text, Subtitle);
                }

                Subtitle.IsRecognized = true;
                Subtitle.TextRaw = text;
            }

            // The callback gets the filtered text, even when it is null or empty.
            if (OnSubDetected != null)
            {
                OnSubDetected(Subtitle.Start, Subtitle.End, text);
            }
        }
    }
}
