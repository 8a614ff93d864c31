/*
 * Sends one block of audio to a remote speech recognition service over HTTP and returns the first
 * recognized sentence, or an empty string on any failure. An access token is fetched lazily:
 * CheckToken calls GetToken, which retries GetTokenCore up to three times. The token is kept in
 * the Token field and reused by later Recog calls on the same instance. When no token can be had,
 * FailCount grows on each call, and once it passes 3 no more token requests are made. A
 * recognition request that throws clears Token so the next call asks for a new one.
 */
using Weldania.Video.Subtitles.WinFormUI;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Net;
using System.Text;
namespace Weldania.Video.Subtitles.SubRecog
{
    /// <summary>
    /// 百度服务
    /// </summary>
    public class BaiduSession : ISubRecogTaskSession
    {
        /// <summary>
        /// Short tag identifying this engine among the session implementations.
        /// </summary>
        public string GetEngineName()
        {
            return "BD";
        }

        /// <summary>
        /// ID is sent as the client identifier in the recognition URL; Key and SecretKey are used
        /// only when requesting a token.
        /// </summary>
        protected string ID = "YOUR_APP_ID";
        protected string Key = "YOUR_API_KEY";
        protected string SecretKey = "YOUR_SECRET_KEY";
        /// <summary>
        /// Counts calls that returned early for lack of a token; token requests stop once it
        /// exceeds 3, and nothing in this class resets it.
        /// </summary>
        protected int FailCount = 0;
        /// <summary>
        /// Null until CheckToken succeeds, and set back to null when a recognition request throws.
        /// </summary>
        protected string Token = null;

        protected bool IsTokenValid()
        {
            return !string.IsNullOrEmpty(this.Token);
        }

        /// <summary>
        /// Interface entry point; fixes the format to "pcm" and the rate to "16000".
        /// </summary>
        public string Recog(byte[] data, string lang)
        {
            return Recog(data, lang, "pcm", "16000");
        }

        public string Recog(byte[] data , string language = "zh", string format = "pcm", string rate = "16000")
        {
            // "CN" or "cn" become "zh" and "EN" becomes "en"; any other value passes through
            // unchanged.
            if (language == "CN" || language == "cn") language = "zh";
            else if (language == "EN") language = "en";
            if (!IsTokenValid())
            {
                // With FailCount from 0 to 3 a token is fetched; from 4 onward the call falls
                // through to the empty result below. GetToken can sleep for up to 30 seconds
                // across its attempts.
                if (FailCount <= 3)
                {
                    CheckToken();
                }
            }
            if (!IsTokenValid())
            {
                // Still no token, so the failure is counted; repeated failures eventually stop
                // further token attempts.
                FailCount++;
                return string.Empty;
            }
            try
            {
              
                string lastResult = null;
                // The token and client ID travel in the query string; the body carries only the
                // raw audio.
                string url = "http://vop.baidu.com/server_api?lan=" + language + "&cuid=" + ID + "&token=" + Token;
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                // Declares the audio encoding and sample rate, e.g. "pcm" and "16000" give "audio
                // /pcm;rate=16000".
                request.ContentType = "audio /"+format+";rate=" + rate;
                request.ContentLength = data.Length;
                request.Method = "post";
                request.Accept = "*/*";
                request.KeepAlive = true;
                request.Timeout = 30 * 1000;
                // 写入录音数据帧
                using (Stream requestStream = request.GetRequestStream())
                {
                    requestStream.Write(data, 0, data.Length);
                }

                // 获取应答结果
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    string json_result = reader.ReadToEnd();
                    JObject json = JObject.Parse(json_result);

                    JToken err = json["result"];
                    // Only the first element of the reply's "result" field is returned; a missing
                    // or empty field yields an empty string.
                    if (err != null && err.First != null)
                    {
                         lastResult = err.First.ToString();
                        return lastResult;
                    }

                    return string.Empty;
                }
            }
            catch 
            {
                // Drop the token so the next call fetches a fresh one.
                this.Token = null;
            }
            // Reached only after an exception, which also dropped the token.
            return string.Empty;
        }

        /// <summary>
        /// Double-checked lock: the outer test skips locking when a token exists, and the inner
        /// test stops a second thread from requesting another token once the first has stored one.
        /// </summary>
        private void CheckToken()
        {
            if (string.IsNullOrEmpty(this.Token))
            {
                lock (this)
                {
                    if (string.IsNullOrEmpty(this.Token))
                        this.Token = GetToken(this.Key, this.SecretKey);
                }
            }
        }

        /// <summary>
        /// Calls GetTokenCore up to three times and sleeps 10 seconds after each failed attempt,
        /// including the last, then returns null if all three failed.
        /// </summary>
        static string GetToken(string para_API_key, string para_API_secret_key)
        {
            string result = null;
            for (int i = 0; i < 3; i++)
            {
                result = GetTokenCore(para_API_key, para_API_secret_key);
                if (result != null)
                {
                    break;
                }
                System.Threading.Thread.Sleep(10000);
            }
            return result;
        }

        /// <summary>
        /// Posts the key pair to the token endpoint with the client-credentials grant and returns
        /// the "access_token" field of the JSON reply. Only a WebException is turned into null.
        /// </summary>
        static string GetTokenCore(string key, string secretKey)
        {
            
            string url = "https://openapi.baidu.com/oauth/2.0/token?grant_type=client_credentials&client_id=" + key + "&client_secret=" + secretKey;
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.ContentType = "multipart/form-data";
                request.Accept = "*/*";
                request.UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.1; SV1; .NET CLR 2.0.50727)";
                request.Timeout = 30 * 1000;
                request.Method = "post";
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    string json_result = reader.ReadToEnd();
                    JObject json = JObject.Parse(json_result);
                    return json["access_token"].ToString();
                }
            }
            catch (WebException)
            {
            }

            return null;
        }
        
        /// <summary>
        /// Nothing is released here; the token and fail count stay as they are.
        /// </summary>
        public void Clear()
        {
            
        }

        /// <summary>
        /// Requests in this class are synchronous, and Stop has no effect on them.
        /// </summary>
        public void Stop()
        {
            
        }
    }
}
