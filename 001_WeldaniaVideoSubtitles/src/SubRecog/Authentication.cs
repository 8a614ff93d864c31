using System;
using System.IO;
using System.Net;
using Weldania.Video.Subtitles.WinFormUI;

namespace Weldania.Video.Subtitles.SubRecog
{
    /// <summary>
    /// Access token of the Microsoft speech service for one subscription key. The token is
    /// fetched at creation and again when it is older than 9 minutes (it lives 10).
    /// </summary>
    public class Authentication
    {
        private const string IssueTokenUrl = "https://api.cognitive.microsoft.com/sts/v1.0/issueToken";
        private readonly string _key;
        private string _token;
        private DateTime _fetchedAt;

        public Authentication(string key)
        {
            _key = key;
            Fetch();
        }

        /// <summary>
        /// The current token, or null when the service refused or could not be reached.
        /// </summary>
        public string GetAccessToken()
        {
            if (_token != null && DateTime.Now - _fetchedAt > TimeSpan.FromMinutes(9))
                Fetch();
            return _token;
        }

        public void Close()
        {
            _token = null;
        }

        private void Fetch()
        {
            try
            {
                var req = (HttpWebRequest)WebRequest.Create(IssueTokenUrl);
                req.Method = "POST";
                req.ContentLength = 0;
                req.Headers["Ocp-Apim-Subscription-Key"] = _key;
                using (var response = req.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    _token = reader.ReadToEnd();
                    _fetchedAt = DateTime.Now;
                }
            }
            catch (WebException ex)
            {
                Log.Save(ex);
                _token = null;
            }
        }
    }
}
