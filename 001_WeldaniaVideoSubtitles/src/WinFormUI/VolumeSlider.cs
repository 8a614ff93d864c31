/*
 * Draws a vertical volume bar and turns left-button releases into a volume from 0 to 100. The
 * volume is stored in Value and reported through OnVolumeChange. Value starts at 70 and repaints
 * only when it changes while the control is visible.
 */
using System;
using System.Linq;

using System.Drawing;
using Weldania.Controls;
using System.Drawing.Imaging;

namespace Weldania.Video.Subtitles.WinFormUI {
    public class VolumeSlider : DisplayObject {
        public int Value {
            get { return _value; }
            set {
                if (_value == value) return;
                _value = value;
                if (Visible) {
                    Invalidate(true);
                }
            }
        }

        public VolumeSlider() {
            Width = 12;
            Height = 60;
        }

        public Action<int> OnVolumeChange { get; set; }

        protected override void OnMouseUp(MouseEventArgs e) {
            base.OnMouseUp(e);
            if (e.Button == MouseButtons.Left) {

                // The top maps to 100 and the bottom to 0. With Height 60, a release at Y 15 gives
                // 100 - 25 = 75, and points above or below the control clamp to 100 or 0.
                int v = (int)(100 - 100 * e.Y / Height);
                v = Math.Max(0, Math.Min(100, v));

                Value = v;

                if (OnVolumeChange != null) OnVolumeChange(v);
            }
        }

        int _value = 70;

        public override void Draw(System.Drawing.Graphics g) {

            using (SolidBrush volumeBGBrush = new SolidBrush(Color.FromArgb(240, 240, 240))) {
                using (SolidBrush volumeBrush = new SolidBrush(Color.FromArgb(34, 219, 142))) {
                    // The fill grows up from the bottom in proportion to the value: 70 of Height
                    // 60 fills 42 pixels.
                    int height = (int)Math.Round(_value * Height / 100);
                    int width = 6;
                    int x = 3;


                    g.FillRectangle(volumeBGBrush, x, 0, width, (int)Height);
                    g.FillRectangle(volumeBrush, x, (int)Height - height, width, height);
                }
            }
        }
    }
}
