// Stands in for the usage log at Setting.LogUrl (GET ?app&sid&uid&time&act&key&version&versionNum):
// each call is appended to usage-log.txt in the state folder.
using System;
using System.Collections.Generic;

namespace StandInService
{
    public class LogHandler : Handler
    {
        public override IEnumerable<string> Urls
        {
            get { return new[] { "http://stat.subtitles.example/log.ashx" }; }
        }

        public override Reply Answer(Request req)
        {
            Store.Append("usage-log.txt", DateTime.UtcNow.ToString("u") + "\t" + req.Query["uid"] + "\t" + req.Query["act"] + "\t" + req.Url.Query);
            return Reply.Text("ok");
        }
    }
}
