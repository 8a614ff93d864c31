using System.Windows.Forms;

namespace Weldania.Utils
{
    public static class FormClassHelper
    {
        /// <summary>
        /// Runs action on the control's UI thread and waits for it; on that thread it runs at once.
        /// </summary>
        public static void InvokeAction(this Control ctrl, WinForm.Action action)
        {
            if (ctrl.InvokeRequired)
                ctrl.Invoke(action);
            else
                action();
        }

        /// <summary>
        /// Enables or disables every direct child control.
        /// </summary>
        public static void EnableControls(Control ctrl, bool enabled)
        {
            foreach (Control c in ctrl.Controls)
            {
                c.Enabled = enabled;
            }
        }
    }
}
