using System.Runtime.InteropServices;

namespace Weldania.Image
{
    /// <summary>
    /// One 24-bit pixel, stored blue, green, red as in a 24bppRgb GDI+ bitmap row.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Rgb24
    {
        public static readonly Rgb24 BLACK = new Rgb24(0, 0, 0);

        public byte Blue;
        public byte Green;
        public byte Red;

        public Rgb24(byte red, byte green, byte blue)
        {
            Red = red;
            Green = green;
            Blue = blue;
        }
    }

    /// <summary>
    /// One 32-bit pixel, stored blue, green, red, alpha as in a 32bppArgb GDI+ bitmap row.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Argb32
    {
        public byte Blue;
        public byte Green;
        public byte Red;
        public byte Alpha;
    }
}
