/*
 * Sends HTTP requests and returns their bodies as text. GET and form POST both end in Request,
 * which clears the last error, sends through the shared cookie container and decodes the reply.
 * The reply's charset comes from its Content-Type; when none is named or the name is unknown, the
 * caller's encoding is used. Every failure goes through Fail, so a caller can check Exception
 * after each call or listen for the event.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

namespace Weldania.Extractor
{
    /// <summary>
    /// Plain HTTP GET and form POST sharing one cookie container. A call returns the response body;
    /// on failure it returns an empty string, keeps the error in Exception and raises ExceptionReceived with an
    /// exception naming the address, whose InnerException is the error.
    /// </summary>
    public class Crawler
    {
        public Crawler()
        {
            // Request reads this property on every call, so cookies set by one reply go out with
            // later requests; assigning a new container starts a fresh set.
            CookieManager = new CookieContainer();
        }

        public CookieContainer CookieManager { get; set; }

        /// <summary>
        /// The error of the last call, null when it succeeded.
        /// </summary>
        public Exception Exception { get; set; }

        public event Action<object, Exception> ExceptionReceived;

        public string Get(string url)
        {
            Uri uri;
            try
            {
                uri = new Uri(url);
            }
            catch (UriFormatException ex)
            {
                // A malformed address is reported like a network error, and no request is made.
                return Fail(url, ex);
            }
            return GetResponseString(uri);
        }

        public string GetResponseString(Uri uri)
        {
            // The null body keeps Request on GET; UTF-8 is used only when the reply names no
            // charset.
            return Request(uri, null, null, Encoding.UTF8);
        }

        public string GetPostResponseString(Uri uri, List<KeyValuePair<string, string>> data, Encoding encoding)
        {
            return GetPostResponseString(uri, data, null, encoding);
        }

        /// <summary>
        /// Posts the pairs as application/x-www-form-urlencoded, their text encoded with encoding;
        /// a reply without a charset is read with the same encoding.
        /// </summary>
        public string GetPostResponseString(Uri uri, List<KeyValuePair<string, string>> data, string referer, Encoding encoding)
        {
            StringBuilder sb = new StringBuilder();
            if (data != null)
            {
                foreach (KeyValuePair<string, string> kv in data)
                {
                    if (sb.Length > 0) sb.Append('&');
                    // Pairs keep their order, and a null value is sent as "key=". With a space in
                    // the value, "q" and "a b" become "q=a+b".
                    sb.Append(HttpUtility.UrlEncode(kv.Key, encoding)).Append('=').Append(HttpUtility.UrlEncode(kv.Value ?? string.Empty, encoding));
                }
            }
            // URL-encoded text is pure ASCII, so these bytes are exact. A null or empty list still
            // sends a POST, with Content-Length 0.
            return Request(uri, Encoding.ASCII.GetBytes(sb.ToString()), referer, encoding);
        }

        private string Request(Uri uri, byte[] body, string referer, Encoding encoding)
        {
            // This reset lets a success clear the previous call's error.
            Exception = null;
            try
            {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(uri);
                req.CookieContainer = CookieManager;
                if (referer != null) req.Referer = referer;
                if (body != null)
                {
                    req.Method = "POST";
                    req.ContentType = "application/x-www-form-urlencoded";
                    // The length has to be set before the request stream is opened.
                    req.ContentLength = body.Length;
                    using (Stream stream = req.GetRequestStream())
                    {
                        stream.Write(body, 0, body.Length);
                    }
                }
                using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
                using (StreamReader sr = new StreamReader(resp.GetResponseStream(), GetEncoding(resp.ContentType, encoding)))
                {
                    return sr.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                // GetResponse throws WebException on error statuses, so an error page's body is
                // not returned.
                return Fail(uri.ToString(), ex);
            }
        }

        private string Fail(string url, Exception ex)
        {
            Exception = ex;
            // Handlers get the wrapper with the address, while the property keeps the original
            // error.
            if (ExceptionReceived != null) ExceptionReceived(this, new Exception("请求失败: " + url, ex));
            return string.Empty;
        }

        private static Encoding GetEncoding(string contentType, Encoding fallback)
        {
            int i = contentType == null ? -1 : contentType.IndexOf("charset=", StringComparison.OrdinalIgnoreCase);
            if (i >= 0)
            {
                // For 'text/html; charset="utf-8"; x', skipping the 8 characters of "charset=",
                // cutting at ';' and trimming spaces and quotes leaves utf-8.
                string name = contentType.Substring(i + 8).Split(';')[0].Trim().Trim('"');
                try
                {
                    // An unknown charset name throws ArgumentException and falls through to the
                    // fallback.
                    return Encoding.GetEncoding(name);
                }
                catch (ArgumentException)
                {
                }
            }
            return fallback ?? Encoding.UTF8;
        }
    }
}
