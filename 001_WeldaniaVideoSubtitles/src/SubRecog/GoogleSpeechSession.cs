/*
 * Speech-to-text through the Google Speech API, with all instances sharing one OAuth access token
 * kept in static fields. Recog first calls GetTokenCore, which trades the stored refresh token for
 * an access token under a lock, and then builds a LINEAR16 request and posts it through RecogA.
 * RecogA joins the returned transcripts into DisplayText. When the service answers 401, RecogA
 * marks the token expired, and Recog refreshes it and retries once. Failed refreshes use up a
 * shared retry budget that only Clear restores.
 */
using Weldania.Video.Subtitles.Serialize;
using Weldania.Video.Subtitles.WinFormUI;
using System;
using System.IO;
using System.Text;

namespace Weldania.Video.Subtitles.SubRecog
{
    /// <summary>
    /// 谷歌语音
    /// </summary>
    public class GoogleSpeechSession : ISubRecogTaskSession
    {
        /// <summary>
        /// Returns "GO", the same code SpeechRecogTaskSessionFactory matches to create this
        /// session.
        /// </summary>
        public string GetEngineName()
        {
            return "GO";
        }
        /// <summary>
        /// The credentials go into static fields, so every instance and the static token refresh
        /// use the values read by the most recently constructed session.
        /// </summary>
        public GoogleSpeechSession()
        {
            _clientId = Setting.GoogleClient_id;
            _clientSecret = Setting.GoogleClient_secret;
            _refreshKey = Setting.GoogleRefresh_token;
        }
        /// <summary>
        /// The four-argument Recog installs this callback and Stop invokes it; the two-argument
        /// Recog sets it back to null before each call.
        /// </summary>
        private Action<int> _onStoped = null;
        /// <summary>
        /// Format string for the Authorization header, where {0} takes the access token.
        /// </summary>
        protected static string Token = "Bearer {0}";
        private static string _clientId = "";
        private static string _clientSecret = "";
        private static string _refreshKey = "";
        /// <summary>
        /// Access token shared by all instances; RecogA empties it when the service answers 401.
        /// </summary>
        private static string _token = "";

        /// <summary>
        /// Token refresh attempts left. At zero, GetTokenCore returns at once until Clear sets the
        /// count back to 5.
        /// </summary>
        private static int _retryCount = 5;
        /// <summary>
        /// Starts true so the first Recog fetches a token. A successful refresh sets it false, and
        /// a 401 sets it true again.
        /// </summary>
        private static bool _tokenExpired = true;
        private static object _lockObj = new object();
        /// <summary>
        /// The outer test skips the lock while the token is valid. The inner test stops a thread
        /// that waited on the lock from refreshing again after another thread has already
        /// succeeded.
        /// </summary>
        private static void GetTokenCore()
        {
            if (_retryCount <= 0) return;

            if (_tokenExpired)
            {
                lock (_lockObj)
                {
                    if (_tokenExpired)
                    {
                        System.Net.HttpWebResponse httpWebResponse = null;
                        try
                        {
                            System.Net.HttpWebRequest httpWebRequest = null;
                            httpWebRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create("https://www.googleapis.com/oauth2/v4/token");

                            httpWebRequest.Method = "POST";
                            httpWebRequest.ContentType = "application/x-www-form-urlencoded";

                            var json = string.Format("client_id={0}&client_secret={1}&refresh_token={2}&grant_type=refresh_token", _clientId, _clientSecret, _refreshKey);

                            byte[] data = System.Text.Encoding.UTF8.GetBytes(json);
                            using (System.IO.Stream stream = httpWebRequest.GetRequestStream())
                            {
                                stream.Write(data, 0, data.Length);
                                stream.Flush();
                            }

                            using (var response = httpWebRequest.GetResponse())
                            {
                                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                                {
                                    var text = reader.ReadToEnd();
                                    Newtonsoft.Json.Linq.JObject jo = (Newtonsoft.Json.JsonConvert.DeserializeObject(text) as Newtonsoft.Json.Linq.JObject) ;
                                    // If access_token is absent, the indexer yields null and
                                    // ToString throws, so control goes to the catch and the token
                                    // stays expired.
                                    _token = jo["access_token"].ToString();
                                    _retryCount = 5;
                                    _tokenExpired = false;
                                }
                            }
                        }
                        catch (Exception er)
                        {
                            if (er is System.Net.WebException)
                            {
                                var webException = er as System.Net.WebException;
                                // The error response is kept only so the finally block can close
                                // it; the error is logged and _tokenExpired stays true.
                                if (webException.Response != null)
                                {
                                    httpWebResponse = webException.Response as System.Net.HttpWebResponse;
                                }
                            }
                            Log.Save(er);
                        }
                        finally
                        {
                            if (httpWebResponse != null)
                            {
                                httpWebResponse.Close();
                            }
                            // This runs after every attempt, including a successful one, which has
                            // just reset the count to 5 and so ends at 4. Three failed refreshes
                            // starting from 5 leave 2.
                            _retryCount--;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Returns an empty string when no token could be obtained. Otherwise it passes the fixed
        /// values "pcm" and "16000" to the overload.
        /// </summary>
        public string Recog(byte[] data, string lang)
        {
            _onStoped = null;
            GetTokenCore();
            if (_tokenExpired) return "";


            return Recog(data, lang, "pcm", "16000");
        }

        public void Stop()
        {
            if (_onStoped != null)
            {
                _onStoped(1);
            }
        }

        /// <summary>
        /// Example: "cn" or "CN" becomes "cmn-Hans-CN" and "en" or "EN" becomes "en-US"; any other
        /// code, such as the default "zh", is sent unchanged. The request always declares LINEAR16
        /// at 16000 Hz.
        /// </summary>
        public string Recog(byte[] data, string language = "zh", string format = "pcm", string rate = "16000")
        {
            bool isStoped = false;
            // Stop sets this local flag through the callback.
            _onStoped = (a) =>
            {
                isStoped = true;
            };

            if (language == "CN" || language == "cn") language = "cmn-Hans-CN";
            else if (language == "EN" || language == "en") language = "en-US";

            var audio = new AudioConfig();
            audio.config = new RecognitionConfig();
            audio.config.encoding = "LINEAR16";
            audio.config.sampleRateHertz = 16000;
            audio.config.languageCode = language;
            audio.audio = new RecognitionAudio();
            audio.audio.content = data;

            GoogleResult c = null;
            c = RecogA(audio);
            // RecogA sets _tokenExpired only on a 401, so this path refreshes the token and
            // retries exactly once. If the retry also fails, c is null.
            if (_tokenExpired)
            {
                GetTokenCore();
                c = RecogA(audio);
            }
           // Null when the request failed; otherwise the joined transcripts.
           return c?.DisplayText;
        }

        protected static string Url = "https://speech.googleapis.com/v1/speech:recognize";
        /// <summary>
        /// Posts the audio config as JSON with the bearer token and merges the transcripts into
        /// DisplayText. It returns null when there is no token or no audio, and on any exception.
        /// </summary>
        public GoogleResult RecogA(AudioConfig audio)
        {
            if (string.IsNullOrEmpty(_token)) return null;
            if (audio == null) return null;

            string text;
            string url = Url;
            string post = "application/json";
            System.Net.HttpWebResponse httpWebResponse = null;
            try
            {
                System.Net.HttpWebRequest httpWebRequest = null;
                httpWebRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);
                httpWebRequest.Accept = "application/json;text/xml";
                httpWebRequest.Method = "POST";
                httpWebRequest.ProtocolVersion = System.Net.HttpVersion.Version11;
                httpWebRequest.ContentType = post;
                httpWebRequest.Headers[System.Net.HttpRequestHeader.Authorization] = string.Format(Token, _token);
                // Json.NET writes the byte[] content as a base64 string inside the JSON body.
                byte[] data = System.Text.Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(audio));
                using (System.IO.Stream stream = httpWebRequest.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                    stream.Flush();
                }

                using (var response = httpWebRequest.GetResponse())
                {
                    using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                    {
                        text = reader.ReadToEnd();
                        System.Diagnostics.Debug.WriteLine(text);
                    }
                    var sr = new StringBuilder();
                    var googleResult = Newtonsoft.Json.JsonConvert.DeserializeObject<GoogleResult>(text);
                    // Each alternative of each result is appended with a trailing space, so
                    // results "hello" and "world" give "hello world ". With no results,
                    // DisplayText is left unset.
                    if (googleResult != null && googleResult.results != null)
                    {
                        foreach (var result in googleResult.results)
                        {
                            if (result.alternatives != null)
                            {
                                foreach (var alternative in result.alternatives)
                                {
                                    sr.Append(alternative.transcript).Append(" ");
                                }
                            }
                        }
                        googleResult.DisplayText = sr.ToString();
                    }

                    return googleResult;
                }
            }
            catch (Exception er)
            {
                if (er is System.Net.WebException)
                {
                    var webException = er as System.Net.WebException;
                    // For an HTTP error, the body is read and printed. A 401 also clears the token
                    // and marks it expired so that the retry in Recog fetches a new one.
                    if (webException.Response != null)
                    {
                        httpWebResponse = webException.Response as System.Net.HttpWebResponse;
                        using (StreamReader reader = new StreamReader(httpWebResponse.GetResponseStream()))
                        {
                            text = reader.ReadToEnd();
                            Console.WriteLine(text);
                            System.Diagnostics.Debug.WriteLine(text);
                        }
                        if (httpWebResponse.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                        {
                            _tokenExpired = true;
                            _token = "";
                        }
                    }
                }
                Log.Save(er);
            }
            finally
            {
                // Closes the error response captured in the catch; the using block disposes the
                // success response.
                if (httpWebResponse != null)
                {
                    httpWebResponse.Close();
                }
            }

            return null;
        }

        /// <summary>
        /// Resets the token refresh budget to 5; TaskSessionCache.Clear calls this on each pooled
        /// session.
        /// </summary>
        public void Clear()
        {
            _retryCount = 5;
        }
    }
}
