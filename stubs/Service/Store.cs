// The stand-in service's state folder: the accounts, each account's videos and the usage log,
// kept as files so they survive a restart.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace StandInService
{
    public class Store
    {
        public readonly string Dir;
        public readonly object Sync = new object();

        public Store(string dir)
        {
            Dir = Path.GetFullPath(dir);
            Directory.CreateDirectory(Dir);
        }

        /// <summary>
        /// A file name for a client's id: nothing in it can leave its folder.
        /// </summary>
        public static string SafeName(string id)
        {
            return Uri.EscapeDataString(id ?? string.Empty).Replace(".", "%2E");
        }

        /// <summary>
        /// The path of a file under the state folder; its folder is made when missing.
        /// </summary>
        public string PathOf(params string[] parts)
        {
            string path = Path.Combine(Dir, Path.Combine(parts));
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            return path;
        }

        string AccountsPath
        {
            get { return PathOf("accounts.txt"); }
        }

        /// <summary>
        /// The password hash kept for the account, or null for an unknown account.
        /// </summary>
        public string GetAccount(string id)
        {
            lock (Sync)
            {
                string hash;
                return ReadAccounts().TryGetValue(id ?? string.Empty, out hash) ? hash : null;
            }
        }

        public void SetAccount(string id, string hash)
        {
            lock (Sync)
            {
                Dictionary<string, string> accounts = ReadAccounts();
                accounts[id] = hash;
                StringBuilder sb = new StringBuilder();
                foreach (KeyValuePair<string, string> kv in accounts) sb.Append(Uri.EscapeDataString(kv.Key)).Append('\t').Append(kv.Value).Append('\n');
                File.WriteAllText(AccountsPath, sb.ToString());
            }
        }

        Dictionary<string, string> ReadAccounts()
        {
            Dictionary<string, string> accounts = new Dictionary<string, string>();
            if (File.Exists(AccountsPath))
            {
                foreach (string line in File.ReadAllLines(AccountsPath))
                {
                    string[] sp = line.Split('\t');
                    if (sp.Length == 2) accounts[Uri.UnescapeDataString(sp[0])] = sp[1];
                }
            }
            return accounts;
        }

        public void Append(string file, string line)
        {
            lock (Sync)
            {
                File.AppendAllText(PathOf(file), line + "\n");
            }
        }
    }
}
