namespace Weldania.Extractor
{
    public static class StringExtractor
    {
        /// <summary>
        /// Takes the text between the first StringBefore and the next StringAfter; null when
        /// either is not found.
        /// </summary>
        public class SimpleStringExtractor
        {
            public string StringBefore { get; set; }
            public string StringAfter { get; set; }

            public string Extract(string text)
            {
                if (text == null) return null;
                int start = text.IndexOf(StringBefore);
                if (start < 0) return null;
                start += StringBefore.Length;
                int end = text.IndexOf(StringAfter, start);
                if (end < 0) return null;
                return text.Substring(start, end - start);
            }
        }
    }
}
