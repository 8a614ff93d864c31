/*
 * Recognizes a block of audio through a cloud speech REST endpoint with a bearer token and returns
 * the recognized display text. Each instance takes one of four configured subscription keys at
 * construction, so successive sessions cycle through the keys. Recog builds an Authentication
 * object through CheckToken and calls RecogA. It repeats RecogA while the service reports a
 * timeout status, for at most 31 retries or until Stop fires the callback that Recog installed.
 * Clear resets the failure count and closes the authentication object, so the next Recog starts
 * from scratch.
 */
using Weldania.Video.Subtitles.Serialize;
using Weldania.Video.Subtitles.WinFormUI;

using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Weldania.Video.Subtitles.SubRecog
{
    public class MicrosoftSpeechSession : ISubRecogTaskSession
    {
        public string GetEngineName()
        {
            return "MS";
        }
          
        /// <summary>
        /// Counts calls that found no valid token; token refresh stops once it exceeds 3, until
        /// Clear sets it back to 0.
        /// </summary>
        protected int FailCount = 0;

        /// <summary>
        /// The four keys are read from Setting once, when the type is first used.
        /// </summary>
        protected static string Key1 = Setting.MS_Id1;
        
        protected static string Key2 = Setting.MS_Id2;
        
        protected static string Key3 = Setting.MS_Id3;
         
        protected static string Key4 = Setting.MS_Id4;

        /// <summary>
        /// Counter shared by all instances; it is incremented atomically, so concurrent
        /// constructors get distinct numbers.
        /// </summary>
        protected static int num = 0;

        private string _key = null;
        private Authentication _au = null;
        
        public MicrosoftSpeechSession()
        {
           
            // The counter modulo 4 selects the key: the first instance gets 1 and Key1, the fourth
            // gets 0 and Key4, and the fifth wraps back to Key1.
            int iident = Interlocked.Increment(ref num);
            int renum = iident % 4;
            if(renum == 1)
            {
                _key = Key1;
            }
            if(renum == 2)
            {
                _key = Key2;
            }
            if (renum == 3)
            {
                _key = Key3;
            }
            if (renum == 0)
            {
                _key = Key4;
            }
            
        }

        /// <summary>
        /// A token counts as valid when an Authentication exists and it returns a non-empty token.
        /// </summary>
        protected bool IsTokenValid()
        {
            if (_au == null) return false;
            var token = this._au.GetAccessToken();
            if (string.IsNullOrEmpty(token))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Set by the four-argument Recog to a closure over its local isStoped flag; Stop invokes
        /// it to end the retry loop.
        /// </summary>
        private Action<int> _onStoped = null;
        public string Recog(byte[] data, string lang)
        {
            // Clears any callback left by an earlier call; the overload called next installs a new
            // one straight away.
            this._onStoped = null;
            return Recog(data, lang, "pcm", "16000");
        }

        public void Stop()
        {
            
            if (this._onStoped != null)
            {
                this._onStoped(1);
            }
        }

        public string Recog(byte[] data, string language = "zh", string format = "pcm", string rate = "16000")
        {
            bool isStoped = false;
            // Each call captures its own flag, so Stop affects only the most recently started
            // Recog.
            this._onStoped = (a) =>
            {
                isStoped = true;
            };
            // "CN" or "cn" become "zh-CN" and "EN" or "en" become "en-US"; other codes pass
            // through.
            if (language == "CN" || language == "cn") language = "zh-CN";
            else if (language == "EN" || language == "en") language = "en-US";
            if (!IsTokenValid())
            {
                if (FailCount <= 3)
                {
                    if (isStoped) return string.Empty;
                    // Always builds a fresh Authentication, closing any previous one.
                    CheckToken();
                }
            }
            if (!IsTokenValid())
            {
                FailCount++;
                return string.Empty;
            }
            // A null result from any error other than HTTP 429 skips the loop and makes the call
            // return null, not an empty string.
            MSResult rst = this.RecogA(data, language, format, rate);
            int i = 0;
            // RecogA also reports HTTP 429 as "timeout", so throttled requests are retried with a
            // 10 ms pause; the i > 30 check caps this at 31 retries.
            while (rst != null && (rst.RecognitionStatus == "timeout" || rst.RecognitionStatus == "InitialSilenceTimeout") && !isStoped)
            {
                if (i > 30)
                {
                    break;
                }
                rst = this.RecogA(data, language, format, rate);
                Thread.Sleep(10);
                i++;
            }
            return rst?.DisplayText;
        }

        /// <summary>
        /// Posts the audio with chunked transfer and the bearer token, and deserializes the JSON
        /// reply into MSResult. HTTP 429 becomes a synthetic result with status "timeout"; any
        /// other exception is logged and yields null.
        /// </summary>
        public MSResult RecogA(byte[] data, string language = "zh", string format = "pcm", string rate = "16000")
        {
            string richStrs;
            
            var url = "https://speech.platform.bing.com/speech/recognition/conversation/cognitiveservices/v1?language=" + language;
            var contentType = "audio/wav; codec=\"audio/pcm\"; samplerate=" + rate;
            HttpWebResponse hwr = null;
            try
            {
                // _au must already be set; Recog makes sure of this through IsTokenValid before
                // calling.
                var token = this._au.GetAccessToken();
                HttpWebRequest req = null;
                req = (HttpWebRequest)WebRequest.Create(url);
                req.SendChunked = true;
                req.Accept = @"application/json;text/xml";
                req.Method = "POST";
                req.ProtocolVersion = HttpVersion.Version11;
                req.ContentType = contentType;
                req.Headers["Authorization"] = "Bearer " + token;
                using (Stream requestStream = req.GetRequestStream())
                {
                    requestStream.Write(data, 0, data.Length);
                    requestStream.Flush();
                }
                using (WebResponse webResponse = req.GetResponse())
                {
                    using (StreamReader responseReader = new StreamReader(webResponse.GetResponseStream()))
                    {
                        richStrs = responseReader.ReadToEnd();
                        Debug.WriteLine(richStrs);
                    }
                    
                        MSResult rs = Newtonsoft.Json.JsonConvert.DeserializeObject<MSResult>(richStrs);
                        return rs;
                    
                }
            }
            catch (Exception ex)
            {
                if (ex is WebException)
                {
                    WebException wex = ex as WebException;
                    if (wex.Response != null)
                    {
                        
                        hwr = wex.Response as HttpWebResponse;
                        if (hwr != null && hwr.StatusCode == (HttpStatusCode)429)
                        {
                            MSResult rs = new MSResult();
                            rs.RecognitionStatus = "timeout";
                            return rs;
                        }
                    }
                }
                Log.Save(ex);
            }
            finally
            {
                // hwr is only set from a WebException's response, so only error responses are
                // closed here; the successful response is disposed by its using block.
                if (hwr != null)
                {
                    hwr.Close();
                }
            }
            return null;
        }

        /// <summary>
        /// Replaces any existing Authentication, closing the old one first.
        /// </summary>
        private void CheckToken()
        {
            if (this._au == null)
            {
                this._au = new Authentication(this._key);
            }
            else
            {
                this._au.Close();
                this._au = new Authentication(this._key);
            }
        }
               
        /// <summary>
        /// Lets the next Recog fetch a token again and start with a new Authentication.
        /// </summary>
        public void Clear()
        {
            this.FailCount = 0;
            if (this._au != null)
            {
                this._au.Close();
                this._au = null;
            }
        }
    }
}
