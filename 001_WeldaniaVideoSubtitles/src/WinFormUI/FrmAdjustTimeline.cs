using System.Windows.Forms;
using Weldania.Video.Subtitles.WinFormUI.Language;

namespace Weldania.Video.Subtitles.WinFormUI
{
    /// <summary>
    /// Asks by how many seconds the whole timeline moves; a negative Delta moves it earlier.
    /// </summary>
    public class FrmAdjustTimeline : BaseFieldPopupForm
    {
        NumericUpDown _nud;

        public FrmAdjustTimeline()
        {
            Text = SR.AdjustTimelineSR;
            _nud = AddField(SR.AdjustTimelineSR + "（" + SR.SecondSR + "）", new NumericUpDown { Minimum = -36000, Maximum = 36000, DecimalPlaces = 2, Increment = 0.1M });
        }

        public double Delta
        {
            get { return (double)_nud.Value; }
            set { _nud.Value = (decimal)value; }
        }
    }
}
