using System.Drawing;

namespace Weldania.Video.Subtitles.WinFormUI
{
    /// <summary>
    /// Message centre: the session's messages, newest first, one row each; a message with a link
    /// opens it when clicked.
    /// </summary>
    public class UCInfoCenter : UCBaseList
    {
        public UCWorkspace Workspace { get; set; }

        protected override ListHeader CreateHeader()
        {
            return new InfoCenterListHeader();
        }

        public void UpdateDisplay()
        {
            _list.Clear();
            var session = AccountSession.Instance;
            if (session != null)
            {
                lock (session.Messages)
                {
                    foreach (var msg in session.Messages)
                        Add(new MessageRow { Message = msg.Message, Url = msg.Url, FontColor = Color.Black, DeepLineColor = Color.FromArgb(0xcf, 0xcf, 0xcf), LightLineColor = Color.White }, false);
                }
            }
            UpdateDisplayList(ScrollMode.ToHead);
        }
    }
}
