/*
 * Application-wide message filter that reports left-button down, left-button up and mouse-move
 * messages to callbacks, passing the cursor's screen position. The callbacks are static, so all
 * instances and callers share one slot per event, and setting one replaces the previous callback.
 * It acts only once an instance is registered with Application.AddMessageFilter.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Weldania.Video.Subtitles.WinFormUI
{
    public class GlobalMouseHandler : IMessageFilter
    {
        private static Action<Point> OnMouseUp;
        private static Action<Point> OnMouseDown;
        private static Action<Point> OnMouseMove;

        private const int WM_MOUSEMOVE = 0x0200;
        private const int WM_LBUTTONDOWN = 0x0201;
        private const int WM_LBUTTONUP = 0x0202;

        /// <summary>
        /// Raises the mouse-down callback by hand with the current cursor position, outside any
        /// real message.
        /// </summary>
        public static void FireOnMouseDown()
        {
            if (OnMouseDown != null)
            {
                Point pt = Cursor.Position;
                OnMouseDown(pt);
            }
        }
        public static void SetOnMouseUpCallback(Action<Point> onMouseUp)
        {
            OnMouseUp = onMouseUp;
        }
        public static void SetOnMouseDownCallback(Action<Point> onMouseDown)
        {
            OnMouseDown = onMouseDown;
        }
        public static void ClearMouseUpCallback()
        {
            OnMouseUp = null;
        }

        public static void SetOnMouseMoveCallback(Action<Point> onMouseMove)
        {
            OnMouseMove = onMouseMove;
        }
        public static void ClearMouseMoveCallback()
        {
            OnMouseMove = null;
        }
        
        /// <summary>
        /// Returns false so every message still reaches its control; Cursor.Position gives screen
        /// coordinates, not the client coordinates the message carries.
        /// </summary>
        public bool PreFilterMessage(ref Message m)
        {
            if (m.Msg == WM_LBUTTONUP)
            {
                if (null != OnMouseUp)
                {
                    Point pt = Cursor.Position;
                    OnMouseUp(pt);
                }
            }
            else if (m.Msg == WM_MOUSEMOVE)
            {
                if (null != OnMouseMove)
                {
                    Point pt = Cursor.Position;
                    OnMouseMove(pt);
                }
            }
            else if (m.Msg == WM_LBUTTONDOWN)
            {
                if (null != OnMouseDown)
                {
                    Point pt = Cursor.Position;
                    OnMouseDown(pt);
                }
            }
            return false;
        }
    }

}
