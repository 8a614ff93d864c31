/*
 * Builds a list that fills the page above a bottom strip holding the message box and a send
 * button. Enter and the button both go through Send, which trims the message, forwards it and then
 * records it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Weldania.Video.Subtitles.WinFormUI.Controls
{
    /// <summary>
    /// The barrages page of the side box: a comment typed here is handed to OnSend (Enter or the
    /// send button) and listed above the box.
    /// </summary>
    public class UCBarrages : UserControl
    {
        public Action<string> OnSend { get; set; }

        readonly ListBox _lbSent = new ListBox { Dock = DockStyle.Fill, BorderStyle = BorderStyle.None, IntegralHeight = false };
        readonly TextBox _tbMsg = new TextBox { Dock = DockStyle.Fill, MaxLength = 100 };

        public UCBarrages()
        {
            BackColor = Color.White;
            var btnSend = new Button { Text = "发送", Dock = DockStyle.Right, Width = 60 };
            var bottom = new Panel { Dock = DockStyle.Bottom, Height = 30 };
            bottom.Controls.Add(_tbMsg);
            bottom.Controls.Add(btnSend);
            Controls.Add(_lbSent);
            Controls.Add(bottom);
            btnSend.Click += (s, e) => Send();
            _tbMsg.KeyPress += (s, e) =>
            {
                if (e.KeyChar == '\r')
                {
                    // Handled stops the Enter character from reaching the single-line box.
                    e.Handled = true;
                    Send();
                }
            };
        }

        void Send()
        {
            string msg = _tbMsg.Text.Trim();
            // Blank text, or no handler set, sends nothing and leaves the box as it is.
            if (msg.Length == 0 || OnSend == null) return;
            OnSend(msg);
            // Listed and cleared only after OnSend returns; if it throws, the text stays in the
            // box.
            _lbSent.Items.Add(msg);
            _tbMsg.Clear();
        }
    }
}
