using System;
using System.Drawing;
using System.Windows.Forms;
using Weldania.Utils;

namespace Weldania.Video.Subtitles.WinFormUI
{
    /// <summary>
    /// The player's side box beside the main window: the pages of SidePageController under the
    /// title bar. Barrages typed here go to the player; its ad lists fill the ad page. Closing only
    /// hides it, so Toggle can bring it back.
    /// </summary>
    public class FrmSideBox : BaseSizeablePopupForm
    {
        readonly SidePageController _controller;

        public FrmSideBox(Form owner, UCComboPlayer player)
        {
            Owner = owner;
            Text = "弹幕";
            HideCmdButtons();
            StartPosition = FormStartPosition.Manual;
            ClientSize = new Size(380, 660);
            _controller = new SidePageController(this, player.Surface);
            _controller.OnSendBarrage = player.AddBarrage;
            // The ad query answers on its own thread: the handle lets it be invoked onto this one.
            CreateHandle();
            player.OnADListLoaded = list => this.InvokeAction(() => _controller.LoadAD(list));
            _controller.LoadAD(player.ADList);
            FormClosing += (s, e) =>
            {
                if (e.CloseReason != CloseReason.UserClosing) return;
                e.Cancel = true;
                Hide();
            };
        }

        /// <summary>
        /// Shows the box beside the owner (over its right edge when the screen ends there), or
        /// hides it when shown.
        /// </summary>
        public void Toggle()
        {
            if (Visible)
            {
                Hide();
                return;
            }
            Location = new Point(Math.Min(Owner.Right, Screen.FromControl(Owner).WorkingArea.Right - Width), Owner.Top + 40);
            Show();
        }
    }
}
