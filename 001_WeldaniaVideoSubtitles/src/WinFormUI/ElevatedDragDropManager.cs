using System;
using System.Windows.Forms;

namespace Weldania.Video.Subtitles.WinFormUI
{
    /// <summary>
    /// Hands the files dropped on a window to ElevatedDragDrop. On Windows an elevated program gets
    /// such drops only as WM_DROPFILES; under Mono no WM_DROPFILES arrives, so the window's
    /// ordinary DragDrop raises the event, and as a message filter it lets every message pass.
    /// </summary>
    public class ElevatedDragDropManager : IMessageFilter
    {
        public static readonly ElevatedDragDropManager Instance = new ElevatedDragDropManager();

        public event EventHandler<ElevatedDragDropArgs> ElevatedDragDrop;

        private ElevatedDragDropManager()
        {
        }

        /// <summary>
        /// Files dropped on the control, or on any child that takes no drops itself, raise
        /// ElevatedDragDrop with the control's handle and the drop point in screen coordinates.
        /// </summary>
        public void EnableDragDrop(Control control)
        {
            control.AllowDrop = true;
            control.DragEnter += (s, e) =>
            {
                if (e.Data.GetDataPresent(DataFormats.FileDrop)) e.Effect = DragDropEffects.Copy;
            };
            control.DragDrop += (s, e) =>
            {
                var files = e.Data.GetData(DataFormats.FileDrop) as string[];
                if (files == null || ElevatedDragDrop == null) return;
                var args = new ElevatedDragDropArgs { HWnd = control.Handle, X = e.X, Y = e.Y };
                args.Files.AddRange(files);
                ElevatedDragDrop(this, args);
            };
        }

        public bool PreFilterMessage(ref Message m)
        {
            return false;
        }
    }
}
