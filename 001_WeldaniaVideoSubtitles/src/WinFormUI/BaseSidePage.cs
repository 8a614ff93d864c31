/*
 * Defines side pages that pair a content control with a tab-like button, and derives three fixed
 * pages from it. The base constructor builds both parts, ApplyLayout sizes the control inside a
 * parent, and Visible switches the control and the button's Active state together.
 */
using Weldania.Video.Subtitles.WinFormUI.Controls;
using Weldania.Video.Subtitles.WinFormUI.Controls.Widgets;
using Weldania.Video.Subtitles.WinFormUI.Forms;
using Weldania.Video.Subtitles.WinFormUI.Language;
using System.Drawing;
using System.Windows.Forms;

namespace Weldania.Video.Subtitles.WinFormUI
{
    public abstract class BaseSidePage
    {
        protected abstract UserControl CreateControl();
        public string Title { get; set; }
        public UserControl Control { get; set; }
        public UCSidePageButton Button { get; set; }
        /// <summary>
        /// CreateControl runs from this constructor before any subclass constructor body, so an
        /// override cannot rely on subclass state.
        /// </summary>
        public BaseSidePage(string title)
        {
            Title = title;
            Control = CreateControl();
            Button = CreateButton(title);
        }
        protected UCSidePageButton CreateButton(string title)
        {
            UCSidePageButton result = new UCSidePageButton();
            result.Width = 50;
            result.Height = 24;
            result.Text = title; 
            result.Cursor = Cursors.Hand;
            return result;
        }
        /// <summary>
        /// Fills the parent minus the margins and anchors all four sides, so the control keeps
        /// those margins when the parent resizes.
        /// </summary>
        internal void ApplyLayout(Control parent, int marginLeft, int marginTop, int marginRight, int marginBottom)
        {
            var ctrl = this.Control;
            ctrl.Anchor = AnchorStyles.Right | AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Bottom;
            ctrl.Width = parent.Width - marginLeft - marginRight;
            ctrl.Height = parent.Height - marginTop - marginBottom;
            ctrl.Location = new Point(marginLeft, marginTop);
        }
        /// <summary>
        /// The getter reads only the control, so it can disagree with Button.Active if either is
        /// changed directly.
        /// </summary>
        internal bool Visible
        {
            set
            {
                Control.Visible = value;
                Button.Active = value;
            }
            get
            {
                return Control.Visible;
            }
        }
    }
    
    public class EmotionsSidePage : BaseSidePage
    {
        public EmotionsSidePage()
            : base("表情")
        {
        }
        protected override UserControl CreateControl()
        {
            return new UCEmotions();
        }
    }
    public class NotesSidePage : BaseSidePage
    {
        internal UCComboSurface OwnerSurface { get; set; }
        public NotesSidePage(UCComboSurface surface) : base("标注")
        {
            OwnerSurface = surface;
            // Binding happens here because OwnerSurface was still null while the base constructor
            // created the control.
            if (Control != null && Control is UCNotes)
            {
                var ctrl = (UCNotes)Control;
                ctrl.BindSurface(OwnerSurface);
            }
        }
        protected override UserControl CreateControl()
        {
            var ctrl = new UCNotes();
            return ctrl;
        }
    }
    public class ShareSidePage : BaseSidePage
    {
        public ShareSidePage()
            : base("分享")
        {
        }
        protected override UserControl CreateControl()
        {
            return new UCShare();
        }
    }
  
}
