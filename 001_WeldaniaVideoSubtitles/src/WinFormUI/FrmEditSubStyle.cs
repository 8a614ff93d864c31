/*
 * Edits a subtitle style: setting SubStyle copies its values into the controls, and every later
 * change to a control writes all the controls into a separate preview style that the preview box
 * repaints. SubStyle must be set before previews run, because UpdatePreview does nothing while no
 * style is held. On OK, Accept writes the fields into a clone first and checks its margins when
 * CheckMargin is set. Only after that check does it write them into the held style, so a rejected
 * margin leaves SubStyle as it was.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Weldania.Video.Subtitles.Serialize;
using Weldania.Video.Subtitles.WinFormUI.Controls;
using Weldania.Video.Subtitles.WinFormUI.Language;

namespace Weldania.Video.Subtitles.WinFormUI
{
    /// <summary>
    /// Edits font, colours, outline, alignment and margins of SubStyle with a live preview. The
    /// values reach SubStyle only on OK; with CheckMargin the margins must also fit the current
    /// video.
    /// </summary>
    public class FrmEditSubStyle : BaseFieldPopupForm
    {
        SubtitleStyle _style;
        /// <summary>
        /// The preview gets its own style so that edits show before OK without touching _style.
        /// </summary>
        SubtitleStyle _preview = new SubtitleStyle();
        ComboBox _font = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        /// <summary>
        /// These ranges bound what the setter can show; the SubStyle setter clamps values into
        /// them, since a NumericUpDown throws on a value outside Minimum and Maximum.
        /// </summary>
        NumericUpDown _size = new NumericUpDown { Minimum = 6, Maximum = 200 };
        NumericUpDown _border = new NumericUpDown { Minimum = 0, Maximum = 20 };
        NumericUpDown _marginLR = new NumericUpDown { Minimum = 0, Maximum = 2000 };
        NumericUpDown _marginTB = new NumericUpDown { Minimum = 0, Maximum = 2000 };
        Button _fontColor = new Button { FlatStyle = FlatStyle.Flat, Height = 24 };
        Button _borderColor = new Button { FlatStyle = FlatStyle.Flat, Height = 24 };
        UCTextAlignSelector _align = new UCTextAlignSelector();
        UCSubStylePreview _box = new UCSubStylePreview { Height = 80, BackColor = Color.FromArgb(24, 24, 24), GridLineColor = Color.FromArgb(50, 50, 50) };

        public bool CheckMargin { get; set; }

        public FrmEditSubStyle()
        {
            Text = SR.NEditStyleSR;
            ClientSize = new Size(440, ClientSize.Height);
            // The font list starts as the names of the installed font families.
            _font.Items.AddRange(FontFamily.Families.Select(f => (object)f.Name).ToArray());
            AddField(SR.FontSR, _font);
            AddField(SR.FontSizeSR, _size, 80);
            AddField(SR.FontSR + "颜色", _fontColor, 80);
            AddField(SR.StrokeSR + SR.WidthSR, _border, 80);
            AddField(SR.StrokeSR + "颜色", _borderColor, 80);
            AddField(SR.AlignmentSR, _align, 110);
            AddField(SR.MarginSR + SR.LeftAndRightSR, _marginLR, 80);
            AddField(SR.MarginSR + SR.TopAndBottomSR, _marginTB, 80);
            AddField(null, _box, 400);
            _fontColor.Click += (s, e) => PickColor(_fontColor);
            _borderColor.Click += (s, e) => PickColor(_borderColor);
            _font.SelectedIndexChanged += (s, e) => UpdatePreview();
            foreach (var n in new[] { _size, _border, _marginLR, _marginTB }) n.ValueChanged += (s, e) => UpdatePreview();
            _align.OnChange = a => UpdatePreview();
        }

        public SubtitleStyle SubStyle
        {
            get { return _style; }
            set
            {
                _style = value;
                // A DropDownList can only select an item in its list, so a style's font that isn't
                // installed is added first.
                if (!_font.Items.Contains(value.FontName)) _font.Items.Add(value.FontName);
                _font.SelectedItem = value.FontName;
                // Clamped into the control's range: a size of 300 shows as 200, a size of 3 as 6.
                _size.Value = Math.Max(_size.Minimum, Math.Min(_size.Maximum, value.FontSize));
                _fontColor.BackColor = Color.FromArgb(value.FontColor);
                _border.Value = Math.Max(_border.Minimum, Math.Min(_border.Maximum, value.BorderThickness));
                _borderColor.BackColor = Color.FromArgb(value.BorderColor);
                _align.Align = value.FontAlign;
                _align.UpdateState();
                // Only the left and bottom margins are read, and Apply writes each to both sides
                // of its axis, so left 10 with right 30 becomes 10 on both sides after OK.
                _marginLR.Value = Math.Min(_marginLR.Maximum, Math.Max(0, value.MarginLeft));
                _marginTB.Value = Math.Min(_marginTB.Maximum, Math.Max(0, value.MarginBottom));
                UpdatePreview();
            }
        }

        void PickColor(Button button)
        {
            using (var dlg = new ColorDialog { Color = button.BackColor })
            {
                if (dlg.ShowDialog(this) == DialogResult.OK) button.BackColor = dlg.Color;
            }
            UpdatePreview();
        }

        /// <summary>
        /// Writes the fields into a style; the margins apply to both sides of their axis.
        /// </summary>
        void Apply(SubtitleStyle style)
        {
            if (_font.SelectedItem != null) style.FontName = (string)_font.SelectedItem;
            style.FontSize = (int)_size.Value;
            style.FontColor = _fontColor.BackColor.ToArgb();
            style.BorderThickness = (int)_border.Value;
            style.BorderColor = _borderColor.BackColor.ToArgb();
            style.FontAlign = _align.Align;
            style.MarginLeft = style.MarginRight = (int)_marginLR.Value;
            style.MarginTop = style.MarginBottom = (int)_marginTB.Value;
        }

        void UpdatePreview()
        {
            // Change events can fire before SubStyle is set, when there is nothing to preview yet.
            if (_style == null) return;
            Apply(_preview);
            _box.SubStyle = _preview;
            _box.Invalidate();
        }

        protected override bool Accept()
        {
            // Checking a clone means a failed margin check returns false with _style unchanged.
            var style = _style.Clone();
            Apply(style);
            if (CheckMargin && !style.CheckMarginForCurrentVideo()) return false;
            Apply(_style);
            return true;
        }
    }
}
