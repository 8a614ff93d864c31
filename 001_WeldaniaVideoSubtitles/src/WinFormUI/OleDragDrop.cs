/*
 * Runs a control's drag-and-drop between two notifications on one lazily created shared instance:
 * EnableDragDrop fires just before the drag and DisableDragDrop after it, each with a null
 * argument.
 */
using System;
using System.Windows.Forms;
using Weldania.Video.Subtitles.WinFormUI.Properties;

namespace Weldania.Video.Subtitles.WinFormUI
{
    public class OleDragDrop
    {
        #region 全局变量

        private static OleDragDrop _instance = null;

        #endregion

        #region (class) OleDragDrop 成员

        #region (事件)

        public event Action<object> EnableDragDrop;
        public event Action<object> DisableDragDrop;
        #endregion
        #region (属性)
        
        /// <summary>
        /// Creates the instance on first read, then keeps returning it; the protected constructor
        /// blocks outside construction except by subclasses.
        /// </summary>
        public static OleDragDrop Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new OleDragDrop();
                }
                return _instance;
            }
        }

        #endregion
        #region (构造函数)

        protected OleDragDrop()
        {

        }

        #endregion

        #region (方法)

        public DragDropEffects DoDragDrop(Control control, object data, DragDropEffects allowedEffects)
        {
            // A null control yields None and raises neither event.
            if (control == null) return DragDropEffects.None;

            if (EnableDragDrop != null)
            {
                EnableDragDrop(null);
            }

            // This call blocks until the drop or cancel, so the disable event follows the finished
            // drag.
            DragDropEffects r = control.DoDragDrop(data, allowedEffects);

            if (DisableDragDrop != null)
            {
                DisableDragDrop(null);
            }

            return r;
        }

        #endregion

        #endregion

    }
}
