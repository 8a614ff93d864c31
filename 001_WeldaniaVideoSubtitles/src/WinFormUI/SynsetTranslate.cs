/*
 * Builds a tab-separated list pairing words with their translations and prints it to the console.
 * Run reads synset.txt from a fixed path and keeps the text after each line's first space. It
 * loads a translation table from a second fixed file and looks up each kept text by exact match,
 * using UNKNOWN when there is none. Output lines are "translation<TAB>word" in the source file's
 * order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using Weldania.Extractor;

namespace Weldania.Video.Subtitles.WinFormUI
{
    /// <summary>
    /// 翻译同义词
    /// </summary>
    public class SynsetTranslate
    {
        public string Path = @"W:\素材\synset.txt";

        public void Run()
        {
            List<string> eWord = new List<string>();
            List<string> cWord = new List<string>();

            string[] lines = File.ReadAllLines(this.Path);
            foreach (var line in lines)
            {
                // Lines with no space, or with a space at position 0, are skipped.
                int index = line.IndexOf(' ');
                if (index > 0)
                {
                    string word = line.Substring(index + 1);
                    cWord.Add(word);
                }
            }

            foreach (var item in cWord)
            {
                string prefix = item;
                int dot = prefix.IndexOf(',');
                if (dot > 0)
                {
                    prefix = prefix.Substring(0, dot);
                }
                eWord.Add(prefix);
            }

            TranslateResult tr = new TranslateResult();
            tr.Load(@"W:\素材\synset_translate.txt");

            List<string> newlines = new List<string>();
            foreach (var word in cWord)
            {
                // Lookup trims the word and compares it exactly, so case and inner spacing must
                // match the table.
                string txt = tr.GetTranslate(word.Trim());
                if (txt == string.Empty)
                    txt = "UNKNOWN";
                newlines.Add(txt);
            }

            StringBuilder sb1 = new StringBuilder();
            for (int i = 0; i < newlines.Count; i++)
            {
                sb1.AppendLine(newlines[i] + "\t" + cWord[i]);
            }

            string text = sb1.ToString();

            Console.WriteLine(text);
        }

        /// <summary>
        /// Holds two parallel lists, Raws and Translates, kept aligned by index. Load appends, so
        /// loading twice adds the entries again, and for duplicate words the first loaded entry
        /// wins.
        /// </summary>
        public class TranslateResult
        {
            public void Load(string path)
            {
                string[] lines = File.ReadAllLines(path);
                foreach (var line in lines)
                {
                    int index = line.IndexOf(' ');
                    if (index > 0)
                    {
                        // Table lines are read as "translation word": the text before the first
                        // space is the translation and the rest is the source word.
                        string word = line.Substring(index + 1);
                        string trans = line.Substring(0, index);
                        Raws.Add(word.Trim());
                        Translates.Add(trans.Trim());
                    }
                }
            }

            public string GetTranslate(string txt)
            {
                for (int i = 0; i < Raws.Count; i++)
                {
                    if (Raws[i] == txt)
                    {
                        return Translates[i];
                    }
                }
                return string.Empty;
            }

            public List<string> Raws = new List<string>();
            public List<string> Translates = new List<string>();
        }
    }
}
