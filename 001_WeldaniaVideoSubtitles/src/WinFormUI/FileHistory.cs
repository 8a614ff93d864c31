/*
 * Remembers which local file path belongs to a video in a text file of key:value lines. Each path
 * is keyed by video id and, optionally, also by HASH_ plus a file hash. The private constructor
 * loads the file once when the static Instance is created, and every store call rewrites the whole
 * file through Save. A lookup by id wins over a lookup by hash.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Weldania.Video.Subtitles.Serialize;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.IO;
using Weldania.Extractor;

namespace Weldania.Video.Subtitles.WinFormUI
{
    public class FileHistory
    {
        /// <summary>
        /// A relative name, so the file is read and written in the process's current directory.
        /// </summary>
        String _fileName = "history.dat";
        Dictionary<String, String> _dic = new Dictionary<String, String>();
        private FileHistory(){
            if (!File.Exists(_fileName)) return;
            var lines=File.ReadAllLines(_fileName);
            if (lines != null) {
                foreach (string line in lines) {
                    // Only the first colon splits the line, so a value keeps its own colons:
                    // abc:C:\v.mp4 gives key abc and value C:\v.mp4.
                    var i= line.IndexOf(':');
                    // The colon must sit at index 2 or later and not last, so keys shorter than
                    // two characters and empty values are skipped.
                    if (i > 1 && i<line.Length-1) {
                        var key = line.Substring(0, i);
                        var value = line.Substring(i + 1);
                        key = key.Trim();
                        value = value.Trim();
                        // For duplicate keys the first line in the file wins.
                        if (!_dic.ContainsKey(key)) _dic.Add(key, value);
                    }
                }
            }
        }

        public void Save()
        {
            lock (this)
            {
                StringBuilder sb = new StringBuilder();
                foreach (var keyValue in _dic)
                {
                    sb.Append(keyValue.Key).Append(":").AppendLine(keyValue.Value);
                }
                File.WriteAllText(_fileName, sb.ToString());
            }
        }


        public String GetHistoryPath(String videoId) {
            if (_dic.ContainsKey(videoId)) return _dic[videoId];
            return null;
        }

        public String GetHistoryPath(String videoId, String fileHash) {
            if (_dic.ContainsKey(videoId)) return _dic[videoId];
            if (!String.IsNullOrEmpty(fileHash)) {
                var key = "HASH_" + fileHash;
                if (_dic.ContainsKey(key)) return _dic[key];
            }
            return null;
        }

        public void StoreHistoryPath(String videoId,String value) {
            if (_dic.ContainsKey(videoId)) _dic[videoId] = value;
            else _dic.Add(videoId, value);
            Save();
        }

        public void StoreHistoryPath(String videoId, String fileHash,string value)
        {
            if (_dic.ContainsKey(videoId)) _dic[videoId] = value;
            else _dic.Add(videoId, value);
            if (!String.IsNullOrEmpty(fileHash)) {
                var key = "HASH_" + fileHash;
                if (_dic.ContainsKey(key)) _dic[key] = value;
                else _dic.Add(key, value);
            }
            Save();
        }


        public static FileHistory Instance = new FileHistory();

    }
}
