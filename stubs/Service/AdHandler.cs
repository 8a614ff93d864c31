// Stands in for the ad service at Setting.ADUrl (ad.php?file=<file hash>), a plain stand-in: every
// video gets the same ads, as ADQueryRPC reads them: Base64 protobuf VideoData whose subtitles hold in
// LangFrom the ';'-separated image URLs and in LangTo the click URLs, in step. The images and pages
// the ads name, and the default ads ADSidePage falls back to, are served here: generated PNGs and a
// small page.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using Weldania.Video.Subtitles.Serialize;

namespace StandInService
{
    public class AdHandler : Handler
    {
        const string Ads = "http://zmt.subtitles.example/ad/";

        public override IEnumerable<string> Urls
        {
            get { return new[] { "http://zmt.subtitles.example/ad.php", Ads, "http://ads.example/ad/" }; }
        }

        public override Reply Answer(Request req)
        {
            string path = req.Url.AbsolutePath;
            if (path.EndsWith(".html"))
                return new Reply { ContentType = "text/html; charset=utf-8", Body = Encoding.UTF8.GetBytes("<html><body><h1>" + Path.GetFileNameWithoutExtension(path) + "</h1><p>An ad of the stand-in service.</p></body></html>") };
            if (!path.EndsWith(".php")) return new Reply { ContentType = "image/png", Body = Image(Path.GetFileNameWithoutExtension(path)) };
            VideoData ads = new VideoData { LangFrom = "CN", LangTo = "EN", Subtitles = new List<SubtitleData>() };
            ads.Subtitles.Add(Ad(0, 30, Ads + "ad01.png;" + Ads + "ad02.png", Ads + "ad01.html;" + Ads + "ad02.html"));
            ads.Subtitles.Add(Ad(30, 60, Ads + "ad03.png", Ads + "ad03.html"));
            return Reply.Text(Convert.ToBase64String(ProtoBufHelper.Serialize(ads)));
        }

        static SubtitleData Ad(double start, double end, string images, string urls)
        {
            SubtitleData sub = new SubtitleData { Start = start, End = end };
            sub.Add(new SubtitleContentData { Key = "CN", Value = images });
            sub.Add(new SubtitleContentData { Key = "EN", Value = urls });
            return sub;
        }

        static byte[] Image(string name)
        {
            using (Bitmap bmp = new Bitmap(320, 240))
            using (Graphics g = Graphics.FromImage(bmp))
            using (Font font = new Font(FontFamily.GenericSansSerif, 28))
            using (MemoryStream ms = new MemoryStream())
            {
                g.Clear(Color.FromArgb(38, 63, 84));
                g.DrawString(name, font, Brushes.White, 20, 90);
                bmp.Save(ms, ImageFormat.Png);
                return ms.ToArray();
            }
        }
    }
}
