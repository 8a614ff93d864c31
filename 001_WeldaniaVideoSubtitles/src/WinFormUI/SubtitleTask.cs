/*
 * Holds one subtitle line with its times, image and texts, and fills those texts in. Recog reads
 * text from Image through WintoneRecog and cleans each line with a shared ErrorCorrection.
 * Translate sends Text to ZiDongSession or to a web translation endpoint, as TranslateService
 * chooses. GetTextWithTime and GetTranslateTextWithTime format time-stamped lines. Callers set the
 * fields first and then call Recog or Translate, which set IsRecoged and IsTranslated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Weldania.Image;
using Weldania.Video.Subtitles.Parsers;
using Weldania.Utils;
using Weldania.Video.Subtitles.SubRecog;
using Newtonsoft.Json;
using System.Security.Cryptography;
using System.Net;

namespace Weldania.Video.Subtitles.WinFormUI
{
    public class SubtitleTask
    {
        public double Start;
        public double End;
        public ImageRgb24 Image;
        public string Text;
        public string TranslateText;
        public bool IsTranslated;
        public bool IsRecoged;
        public bool IsEnglish;
        public String TranslateService;

       public ZiDongSession ZiDong { get; set; }
        static ErrorCorrection _ec;
        /// <summary>
        /// Created on first use and then shared by every task.
        /// </summary>
        static ErrorCorrection EC
        {
            get
            {
                if (_ec == null)
                    _ec = new ErrorCorrection();
                return _ec;
            }
        }
        /// <summary>
        /// Joins the recognized lines, each passed through EC.Replace, with no separator. Text
        /// becomes an empty string when nothing was read.
        /// </summary>
        public void Recog(bool isWhiteHD)
        {
            var r = Recog(this.Image, isWhiteHD);
            var sb = new StringBuilder();
            if (r != null)
            {
                for (int i = 0; i < r.Length; i++)
                {
                    sb.Append(EC.Replace(r[i]));
                }
            }
            Text = sb.ToString();
            IsRecoged = true;
        }
        public string GetTextWithTime()
        {
            return GetWithTime(Text);
        }
        public string GetTranslateTextWithTime()
        {
            return GetWithTime(TranslateText);
        }
        /// <summary>
        /// Start 3725.5 and End 3727.25 give "[01:02:05:500-01:02:07:250]    text" plus CRLF; a
        /// null value prints as empty text.
        /// </summary>
        string GetWithTime(string val)
        {
            return string.Format("[{0}-{1}]    {2}\r\n", FormatTime(Start), FormatTime(End), val == null ? string.Empty : val);
        }
        string FormatTime(double time)
        {
            int h = (int)(time / 3600);
            time -= h * 3600;
            int m = (int)(time / 60);
            time -= m * 60;
            int s = (int)(time);
            time -= s;

            int ms = (int)(time * 1000);

            return string.Format("{0}:{1}:{2}:{3}", FormatTimeSeg(h, 2), FormatTimeSeg(m, 2), FormatTimeSeg(s, 2), FormatTimeSeg(ms, 3));

        }
        /// <summary>
        /// Left-pads with zeros to count digits; longer values are kept whole, so 100 hours stays
        /// "100".
        /// </summary>
        string FormatTimeSeg(int val, int count)
        {
            string txt = val.ToString();
            while (txt.Length < count)
                txt = "0" + txt;

            return txt;
        }
        /// <summary>
        /// Builds one row pointer per image line, pins that array and passes it to the recognizer
        /// as byte**. The result is read inside the fixed block and released afterwards, and only
        /// when it is non-null. The method returns null when the recognizer returns nothing.
        /// </summary>
        unsafe string[] Recog(ImageRgb24 img)
        {
            string[] res = null;

            var lines = new IntPtr[img.Height];
            for (int i = 0; i < img.Height; i++)
            {
                lines[i] = new IntPtr(img.Start + i * img.Width);
            }
            XTextInfo* pInfo = null;

            fixed (IntPtr* pImg = lines)
            {
                byte** pData = (byte**)pImg;
                pInfo = (XTextInfo*)WintoneRecog.Recog(pData, (uint)img.Width, (uint)img.Height);
                if (pInfo != null)
                {
                    res = pInfo->GetResults();
                }
            }
            if (pInfo != null)
                WintoneRecog.Release((IntPtr)pInfo);

            return res;
        }

        /// <summary>
        /// For white subtitles it works on a clone and blackens each pixel whose R + 2G + B is
        /// under 880 (out of 1020): (220,220,220) sums to 880 and stays, (200,200,200) sums to 800
        /// and turns black. If that pass finds no lines, the unaltered image is read instead. The
        /// clone is disposed by the using block.
        /// </summary>
        string[] Recog(ImageRgb24 img, bool isWhiteHD)
        {
            if (img == null)
                return null;

            string[] lines = null;

            if (isWhiteHD)
            {

                using (var clone = img.Clone())
                {
                    for (int i = 0; i < clone.Length; i++)
                    {
                        var c = clone[i];
                        int value = c.Red + (c.Green << 1) + c.Blue;
                        if (value < 880)
                            clone[i] = Rgb24.BLACK;
                    }
                    lines = this.Recog(clone);
                }
            }


            if (lines == null || lines.Length == 0)
            {
                lines = this.Recog(img);
            }

            return lines;
        }


        /// <summary>
        /// With null Text it only sets IsTranslated. The service is chosen by TranslateService:
        /// "ZIDONG" or else the web endpoint. IsTranslated ends true even when no translation was
        /// obtained.
        /// </summary>
        public void Translate()
        {
            if (Text != null)
            {
                if (Setting.IsLocalVersion)
                {
                    var t = Text;

                    if (!string.IsNullOrEmpty(t))
                    {
                        var parts = t.Split(new char[] { ' ' });
                        List<string> list = new List<string>();
                        var valid = 0;
                        var invalid = 0;

                        if (valid > invalid * 0.8)
                        {
                            var sb = new StringBuilder();
                            for (int i = 0; i < list.Count; i++)
                            {
                                if (i > 0)
                                    sb.Append(' ');
                                sb.Append(list[i]);
                            }

                            this.TranslateText = sb.ToString();
                            IsTranslated = true;
                            return;
                        }
                    }

                }
                if (TranslateService == "ZIDONG")
                {
                    TranslateByZiDong();
                }
                else
                {
                    TranslateByICiba();
                }

            }
            IsTranslated = true;
        }
        /// <summary>
        /// Does nothing without a session; IsEnglish picks the STC_LANG_ENCH direction, and
        /// otherwise STC_LANG_CHEN is used.
        /// </summary>
        void TranslateByZiDong()
        {
            if (ZiDong == null)
                return;
            TranslateText = ZiDong.Translate(Text, IsEnglish ? ZiDongSession.STC_LANG_ENCH : ZiDongSession.STC_LANG_CHEN);
        }
        /// <summary>
        /// The first GET's response is unused; it runs on the same crawler and cookie container
        /// before the POST. The result is the text between the escaped translate_result div
        /// markers, and TranslateText stays unchanged if none is found.
        /// </summary>
        void TranslateByICiba()
        {
            var crawler = new Weldania.Extractor.Crawler();
            crawler.CookieManager = new CookieContainer(); 
            var url0 = new Uri("http://fy.iciba.com/");
            var url = new Uri("http://fy.iciba.com/api.php");
            var html = crawler.GetResponseString(url0);

            var posts = new List<KeyValuePair<string, string>>();
            posts.Add(new KeyValuePair<string, string>("q", Text));
            posts.Add(new KeyValuePair<string, string>("type", "auto"));
      var    html1 = crawler.GetPostResponseString(url, posts,System.Text.Encoding.UTF8);

            var extractor = new Weldania.Extractor.StringExtractor.SimpleStringExtractor();
            extractor.StringBefore = "\"<div class=\\\"translate_result\\\">";
            extractor.StringAfter = "<\\/div>";
            var res = extractor.Extract(html1);

            if (!string.IsNullOrEmpty(res))
            {
                TranslateText = res;
            }
        }

        /// <summary>
        /// Returns the target of the highest-ranked candidate, or null for empty input, an empty
        /// reply, no candidates or any exception.
        /// </summary>
        string TranslateGlossary(string term)
        {
            if (string.IsNullOrEmpty(term))
                return null;
            try
            {
                string reqUrl = "http://glossary.example:8088/tm/services/lasWS/content/?id=97&text=" + term;
                var crawler = new Weldania.Extractor.Crawler();
                var uri = new Uri(reqUrl);

                var html = crawler.GetResponseString(uri);
                if (!string.IsNullOrEmpty(html))
                {
                    var res = JsonConvert.DeserializeObject<GlossaryTranslateResult>(html);
                    if (res.data != null)
                    {
                        if (res.data.Count > 1)
                            res.data.Sort();
                        if (res.data.Count > 0)
                        {
                            return res.data[0].target;
                        }
                    }
                }
            }
            catch
            {
            }
            return null;
        }

        class GlossaryTranslateResult
        {
            public string code { get; set; }
            public string message { get; set; }
            public List<GlossaryCandidate> data { get; set; }
            /// <summary>
            /// data starts as an empty list rather than null.
            /// </summary>
            public GlossaryTranslateResult()
            {
                this.data = new List<GlossaryCandidate>();
            }
        }

        class GlossaryCandidate : IComparable<GlossaryCandidate>
        {
            public double quality { get; set; }
            public double rank { get; set; }
            public string source { get; set; }
            public string target { get; set; }

            #region IComparable<GlossaryCandidate> 成员

            /// <summary>
            /// Reversed comparison, so Sort orders candidates by descending rank: ranks 0.3 and 0.9
            /// put 0.9 first. quality plays no part.
            /// </summary>
            public int CompareTo(GlossaryCandidate other)
            {
                return other.rank.CompareTo(this.rank);
            }

            #endregion
        }
    }
}
