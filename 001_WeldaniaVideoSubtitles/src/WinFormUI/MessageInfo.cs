/*
 * Holds a message text with an optional link; both default to null and stay settable after
 * construction.
 */
using Weldania.Controls;
using Weldania.Video.Subtitles.Serialize;
using Weldania.Video.Subtitles.WinFormUI.Language;

namespace Weldania.Video.Subtitles.WinFormUI
{
    public class MessageInfo
    {
        public string Message { get; set; }
        public string Url { get; set; }
        
        public MessageInfo(string message = null, string url = null)
        {
            this.Message = message;
            this.Url = url;
        }
    }
}
