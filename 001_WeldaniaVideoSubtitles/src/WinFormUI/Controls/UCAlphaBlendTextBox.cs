/*
 * Keeps the wanted colour and alpha apart from the colour actually set on the base text box, and
 * works out the blend again whenever either of them or the parent changes. The prompt is put in
 * and taken out as the text itself, on leaving and entering.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Weldania.Video.Subtitles.WinFormUI.Controls
{
    /// <summary>
    /// Text box whose background is BackColor blended at BackAlpha over its parent's colour (0 shows
    /// only the parent's), and which shows Promp while it is empty and not focused.
    /// </summary>
    public class UCAlphaBlendTextBox : TextBox
    {
        int _backAlpha = 255;
        Color _backColor = SystemColors.Window;
        string _promp;

        public int BackAlpha
        {
            get { return _backAlpha; }
            set
            {
                _backAlpha = value;
                ApplyBackColor();
            }
        }

        /// <summary>
        /// The getter returns the blended colour, not the one last set.
        /// </summary>
        public override Color BackColor
        {
            get { return base.BackColor; }
            set
            {
                _backColor = value;
                ApplyBackColor();
            }
        }

        public string Promp
        {
            get { return _promp; }
            set
            {
                _promp = value;
                if (!Focused && Text.Trim().Length == 0) Text = value;
            }
        }

        void ApplyBackColor()
        {
            Color under = Parent != null ? Parent.BackColor : _backColor;
            int a = _backAlpha;
            // Per channel: (colour·a + under·(255−a))/255 with integer division; e.g. R 255 over a
            // parent R of 0 at a 128 gives 128.
            base.BackColor = Color.FromArgb((_backColor.R * a + under.R * (255 - a)) / 255,
                (_backColor.G * a + under.G * (255 - a)) / 255, (_backColor.B * a + under.B * (255 - a)) / 255);
        }

        protected override void OnParentChanged(System.EventArgs e)
        {
            base.OnParentChanged(e);
            // Blend again here, because the parent's colour is only known once the box is
            // attached; before that the colour is blended with itself.
            ApplyBackColor();
        }

        protected override void OnEnter(System.EventArgs e)
        {
            base.OnEnter(e);
            // The prompt is real Text, so a typed text equal to the prompt is also cleared on
            // entering.
            if (Text == _promp) Text = string.Empty;
        }

        protected override void OnLeave(System.EventArgs e)
        {
            base.OnLeave(e);
            if (Text.Trim().Length == 0) Text = _promp;
        }
    }
}
