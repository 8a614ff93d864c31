/*
 * Starts subtitle export. It needs an opened video, turns a two-character mode into flags for raw
 * and translated output, and uploads the current video. It then shows a modal export dialog that
 * is given the subtitles, a default file name, the duration and the frame size.
 */
namespace Weldania.Video.Subtitles.WinFormUI
{
    public class ExportHelper
    {
        public static void Export(SubtitleSet subtitles, string mode, double totalTime, int frameWidth, int frameHeight)
        {
            if (AccountSession.Instance.Video == null)
            {
                FrmMessageBox.Show(Weldania.Video.Subtitles.WinFormUI.Language.SR.FirstOpenVideoSR, false);
                return;
            }

            bool exportRaw = false;
            bool exportTranslation = false;

            // Mode "10" exports only the raw text and "01" only the translation; "11" and any
            // other value, null included, export both.
            switch (mode)
            {
                case "10":
                    exportRaw = true;
                    break;
                case "01":
                    exportTranslation = true;
                    break;
                case "11":
                default:
                    exportRaw = true;
                    exportTranslation = true;
                    break;
            }

            AccountSession.Instance.Upload(AccountSession.Instance.Video);
            string defaultFileName = AccountSession.Instance.Video.Title;
            // The video id is the fallback name when the title is null or empty.
            if (string.IsNullOrEmpty(defaultFileName)) defaultFileName = AccountSession.Instance.Video.VideoId;
            Forms.FrmExportSubs frm = new Forms.FrmExportSubs();
            frm.ExportRaw = exportRaw;
            frm.ExportTranslated = exportTranslation;
            frm.Subtitles = subtitles;
            frm.DefaultName = defaultFileName;
            frm.VideoDuration = totalTime;
            frm.FrameWidth = frameWidth;
            frm.FrameHeight = frameHeight;
            frm.ShowDialog();
        }
    }
}
