/*
 * Pairs a language title with its key; Title2 wraps the title in full-width parentheses.
 */
namespace Weldania.Video.Subtitles.WinFormUI
{
    public class LangItem
    {
        public string Title { get; set; }

        public string Key { get; set; }

        public string Title2
        {
            get
            {
                return "（" + Title + "）";
            }
        }
    }
}
