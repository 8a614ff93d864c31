using System;

namespace Weldania.Video.Subtitles.Ass
{
    /// <summary>
    /// Base of the ASS analyzers: splits a script section into lines and its "Key: a,b,c" rows
    /// into fields.
    /// </summary>
    public class AssAnalyzer
    {
        /// <summary>
        /// One entry per non-empty line, with "\r\n" and "\n" both ending a line.
        /// </summary>
        protected string[] DialogueSplitter(string str)
        {
            if (string.IsNullOrEmpty(str))
                return new string[0];
            return str.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// The part after the first colon, cut into at most count fields, so the last field (the
        /// dialogue text) keeps its commas.
        /// </summary>
        internal static string[] SplitFields(string line, int count)
        {
            return line.Substring(line.IndexOf(':') + 1).Split(new[] { ',' }, count);
        }

        /// <summary>
        /// The value in the column the Format line names, trimmed; "" when the row is shorter.
        /// </summary>
        internal static string Field(string[] format, string[] values, string name)
        {
            int i = Array.FindIndex(format, f => f.Trim().Equals(name, StringComparison.OrdinalIgnoreCase));
            return i >= 0 && i < values.Length ? values[i].Trim() : string.Empty;
        }
    }
}
