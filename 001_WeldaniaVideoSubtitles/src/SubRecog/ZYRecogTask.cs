/*
 * Sends a block of audio data to a speech recognition URL taken from the settings and stores the
 * text reply. Start runs Run on a background thread. Run compresses Data to MP3, Base64-encodes it
 * and posts it with Lang as form fields. Data and Lang must be set before Start, and Result stays
 * null until Run finishes.
 */
using Weldania.Extractor;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Text;
using System.Threading;

namespace Weldania.Video.Subtitles.SubRecog
{
    public class ZYRecogTask
    {
        /// <summary>
        /// Static, so one lock is shared by every task and only one MP3 compression runs at a time
        /// across all instances.
        /// </summary>
        private static object SyncRoot = new object();
        private Thread _thread;
        public byte[] Data;
        public string Lang;
        public string Result;

        public void Start()
        {
            _thread = new Thread(Run);
            // A background thread does not keep the process alive if the app exits while a request
            // is pending.
            _thread.IsBackground = true;
            _thread.Start();
        }

        internal void Run()
        {
            string url = WinFormUI.Setting.ZYSpeechRecogUrl;
            byte[] mp3Data = null;
            lock (SyncRoot)
            {
                mp3Data = PCMHelper.CompressToMp3(Data, null);
            }
            Crawler crawler = new Crawler();
            var pars = new List<KeyValuePair<string, string>>();
            pars.Add(new KeyValuePair<string, string>("lang", Lang));
            pars.Add(new KeyValuePair<string, string>("data", ReplaceString(Convert.ToBase64String(mp3Data))));
            // A null response is stored as an empty string, so a finished task never leaves Result
            // null.
            Result = crawler.GetPostResponseString(new Uri(url), pars, Encoding.UTF8) ?? string.Empty;
        }

        private string ReplaceString(string dataStr)
        {
            // Swaps two Base64 characters, so "ab/+" is sent as "ab$#".
            dataStr = dataStr.Replace('/', '$');
            dataStr = dataStr.Replace('+', '#');
            return dataStr;
        }
    }
}
