// Stands in for the remote settings ("update check") at Setting.CheckUpdateUrl and CheckUpdateUrl2
// (GET ?app=&version=): "[KEY]:value[END]" records as CheckUpdate parses them. The program copies
// every URL key it reads, so all are sent, with the addresses the program already has. update.txt
// in the state folder, when present, is sent instead.
using System.Collections.Generic;
using System.IO;

namespace StandInService
{
    public class UpdateHandler : Handler
    {
        const string Settings =
            "[SPEECHRECOG]:ZYZD[END][SPEECHRECOG_PLAYER]:ZYZD[END][OCR]:ZYWT[END][TRANSLATE]:ZYZD[END]" +
            "[MSG]:This is the stand-in service on this computer (stubs/Service): remote settings, account, video list and usage log are kept in its state folder.[END]" +
            "[SUBAPI]:http://video.service.example:83/api-sub.ashx[END]" +
            "[GETPWD]:http://www.account.example/service.html?SERVERID=810043&language=zh[END]" +
            "[SIGNUP]:https://cat.account.example/ucenter/regist?locale=zh[END]" +
            "[LOG]:http://stat.subtitles.example/log.ashx[END]" +
            "[ZYSPEECH]:http://video.service.example:83/SpeakRecog.ashx[END]" +
            "[ZYOCR]:http://video.service.example:83/recog.ashx[END]" +
            "[VIDEOLINK]:http://videolinks.subtitles.example:5000/api/[END]";

        public override IEnumerable<string> Urls
        {
            get { return new[] { "http://online.meeting.example/caption/update.php", "http://zmt.subtitles.example/update.php" }; }
        }

        public override Reply Answer(Request req)
        {
            string path = Path.Combine(Store.Dir, "update.txt");
            return Reply.Text(File.Exists(path) ? File.ReadAllText(path) : Settings);
        }
    }
}
