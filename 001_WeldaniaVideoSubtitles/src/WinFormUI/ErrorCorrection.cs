/*
 * Rewrites text by applying a fixed set of regular-expression replacements in turn, each pattern
 * running on the output of the previous one.
 */
namespace Weldania.Video.Subtitles.WinFormUI
{
    using System;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;

    public class ErrorCorrection
    {
        private Dictionary<string, string> _dic;


        public ErrorCorrection()
        {
            _dic = new Dictionary<string, string>();
            _dic.Add(",[\\w|\\.|\\#|\\^|\\']{1,3}情", "心情");
        }

        public string Replace(string txt)
        {
            // Null or empty input comes back unchanged and no pattern runs.
            if (string.IsNullOrEmpty(txt)) return txt;
            foreach (var item in _dic)
            {
                Regex reg = new Regex(item.Key);
                txt = reg.Replace(txt, item.Value);
            }
            return txt;
        }
    }
}
