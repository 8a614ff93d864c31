using System;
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

        /// <summary>
        /// The task tab's work: the team task list, as the user menu's tasks item shows it.
        /// </summary>
        public Action OnShowTasks { get; set; }

        /// <summary>
        /// The message tab lists the messages again; the add button starts a new task in the team
        /// workspace, as the task list's create does.
        /// </summary>
        protected override ListHeader CreateHeader()
        {
            return new InfoCenterListHeader
            {
                OnSwitchToMsgList = btn => UpdateDisplay(),
                OnSwitchToTaskList = btn => OnShowTasks?.Invoke(),
                OnAddTaskClick = btn =>
                {
                    using (var frm = new FrmTeamWorkspace { OnNewTeamWork = v => TeamSession.Instance.Save(v) }) frm.ShowDialog();
                }
            };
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
