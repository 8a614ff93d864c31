using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Weldania.Video.Subtitles.Serialize;

namespace Weldania.Video.Subtitles.WinFormUI
{
    /// <summary>
    /// The account's style library, caches and messages, beside the video project kept in
    /// Session.cs. Files live under data/ in the working directory like the projects.
    /// </summary>
    public partial class AccountSession
    {
        /// <summary>
        /// Newest first, at most Setting.MessageCapacity of them.
        /// </summary>
        public readonly List<MessageInfo> Messages = new List<MessageInfo>();
        public Action<MessageInfo> OnMessageAdded;

        public void Add(MessageInfo info)
        {
            lock (Messages)
            {
                Messages.Insert(0, info);
                if (Messages.Count > Setting.MessageCapacity) Messages.RemoveAt(Messages.Count - 1);
            }
            if (OnMessageAdded != null) OnMessageAdded(info);
        }

        string StylesPath
        {
            get { return Path.Combine("data" + Path.DirectorySeparatorChar + AccountId, "styles.dat"); }
        }

        /// <summary>
        /// The account's style library; an empty one while none was saved.
        /// </summary>
        public SubStyleSet LoadStyles()
        {
            lock (SyncFile)
            {
                if (File.Exists(StylesPath))
                    return ProtoBufHelper.DeSerialize<SubStyleSet>(File.ReadAllBytes(StylesPath));
            }
            return new SubStyleSet();
        }

        public void Save(SubStyleSet styles)
        {
            byte[] data = ProtoBufHelper.Serialize<SubStyleSet>(styles);
            lock (SyncFile)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(StylesPath));
                File.WriteAllBytes(StylesPath, data);
            }
        }

        /// <summary>
        /// Where the waveform overview of the file with this hash is cached; the folder is made
        /// when missing.
        /// </summary>
        public static string GetSpectrumFilePath(string fileHash)
        {
            string dir = Path.Combine("data", "spectrum");
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, fileHash + ".spec");
        }

        /// <summary>
        /// Video links kept on this computer for the file with this hash, from
        /// data/assets/&lt;hash&gt;.json; an empty list when there is none.
        /// </summary>
        public static AssetSet LoadAssets(string fileHash)
        {
            string path = Path.Combine(Path.Combine("data", "assets"), fileHash + ".json");
            AssetSet set = null;
            if (File.Exists(path))
                set = JsonConvert.DeserializeObject<AssetSet>(File.ReadAllText(path));
            if (set == null) set = new AssetSet();
            if (set.Assets == null) set.Assets = new List<Asset>();
            return set;
        }

        public class AssetSet
        {
            public List<Asset> Assets { get; set; }
        }

        /// <summary>
        /// A link shown from Start to End at XPos, YPos; Type is info, map, link, wiki or buy.
        /// </summary>
        public class Asset
        {
            public double Start { get; set; }
            public double End { get; set; }
            public double XPos { get; set; }
            public double YPos { get; set; }
            public string Type { get; set; }
            public string Url { get; set; }
            public string Text { get; set; }
        }

        /// <summary>
        /// Keeps the project in step with the editor's set: each subtitle added, removed or
        /// changed there goes through OnSubtitleAdded/Removed/Changed into Video and is saved.
        /// </summary>
        void Attach(SubtitleSet set)
        {
            set.OnSubtitleAdded -= OnSubtitleAdded;
            set.OnSubtitleAdded += OnSubtitleAdded;
            set.OnSubtitleRemoved -= OnSubtitleRemoved;
            set.OnSubtitleRemoved += OnSubtitleRemoved;
            set.OnSubtitleChanged -= OnSubtitleChanged;
            set.OnSubtitleChanged += OnSubtitleChanged;
        }
    }
}
