/*
 * Loads a word list from swords.txt once, when the class is first used. Lines are trimmed and
 * blank ones are dropped. A missing file leaves an empty list, so Words is not null after loading.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Weldania.Video.Subtitles.WinFormUI
{
    public class Swords
    {
        public static List<string> Words;

        static Swords()
        {
            Words = null;
            // The relative path is resolved against the process's current working directory.
            string path = "swords.txt";
            if (!File.Exists(path))
            {
                Words = new List<string>();
            }
            else
            {
                List<string> list = new List<string>();
                var lines = File.ReadAllLines(path);
                foreach (var line in lines)
                {
                    string word = line.Trim();
                    if (!string.IsNullOrEmpty(word))
                    {
                        list.Add(word);
                    }
                }
                Words = list;
            }
        }
    }
}
