using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Weldania.Video.Subtitles.WinFormUI
{
    /// <summary>
    /// Keeps a Chinese input method in half-width mode in the text boxes of a form or control:
    /// each control switches a full-width IME back when it gets the focus. Windows only; elsewhere
    /// there is no IMM and nothing is done.
    /// </summary>
    public static class ImeHelper
    {
        const int IME_CMODE_FULLSHAPE = 0x8;
        const int IME_CHOTKEY_SHAPE_TOGGLE = 0x11;

        [DllImport("imm32.dll")]
        static extern IntPtr ImmGetContext(IntPtr hwnd);
        [DllImport("imm32.dll")]
        static extern bool ImmGetOpenStatus(IntPtr himc);
        [DllImport("imm32.dll")]
        static extern bool ImmGetConversionStatus(IntPtr himc, ref int lpdw, ref int lpdw2);
        [DllImport("imm32.dll")]
        static extern bool ImmSimulateHotKey(IntPtr hwnd, int lngHotkey);
        [DllImport("imm32.dll")]
        static extern bool ImmReleaseContext(IntPtr hwnd, IntPtr himc);

        public static void SetIme(Control c)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT) return;
            c.Enter += OnEnter;
            foreach (Control child in c.Controls)
                SetIme(child);
        }

        static void OnEnter(object sender, EventArgs e)
        {
            var c = (Control)sender;
            IntPtr himc = ImmGetContext(c.Handle);
            int mode = 0, sentence = 0;
            if (ImmGetOpenStatus(himc) && ImmGetConversionStatus(himc, ref mode, ref sentence)
                && (mode & IME_CMODE_FULLSHAPE) > 0)
                ImmSimulateHotKey(c.Handle, IME_CHOTKEY_SHAPE_TOGGLE);
            ImmReleaseContext(c.Handle, himc);
        }
    }
}
