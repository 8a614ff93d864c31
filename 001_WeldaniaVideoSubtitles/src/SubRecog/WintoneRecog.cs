using System;
using System.Runtime.InteropServices;

namespace Weldania.Video.Subtitles.SubRecog
{
    /// <summary>
    /// The Wintone OCR library: Recog reads the text lines of an RGB24 picture given as row
    /// pointers and returns an XTextInfo block that Release frees.
    /// </summary>
    public static unsafe class WintoneRecog
    {
        [DllImport("WintoneRecog.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr Recog(byte** rows, uint width, uint height);

        [DllImport("WintoneRecog.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void Release(IntPtr info);
    }

    /// <summary>
    /// Result block of WintoneRecog.Recog: Count lines, each a UTF-16 string with its box.
    /// </summary>
    public unsafe struct XTextInfo
    {
        public int Count;
        public IntPtr* Texts;
        public XRect* Rects;

        public string[] GetResults()
        {
            var lines = new string[Count];
            for (int i = 0; i < Count; i++)
                lines[i] = Marshal.PtrToStringUni(Texts[i]);
            return lines;
        }
    }
}
