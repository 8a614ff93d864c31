/*
 * Small coordinate structs: PointS holds integer pixel positions for indexing UnmanagedImage,
 * PointD holds doubles that convert to a GDI+ point, and PointF holds floats.
 */
namespace Weldania.Image
{
    /// <summary>
    /// Pixel position in an image.
    /// </summary>
    public struct PointS
    {
        public int X;
        public int Y;

        public PointS(int x, int y)
        {
            X = x;
            Y = y;
        }
    }

    public struct PointD
    {
        public double X;
        public double Y;

        public PointD(double x, double y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Truncates both coordinates.
        /// </summary>
        public System.Drawing.Point ToPoint()
        {
            // Casting truncates toward zero, so (2.9, -1.7) becomes (2, -1).
            return new System.Drawing.Point((int)X, (int)Y);
        }
    }

    public struct PointF
    {
        public float X;
        public float Y;

        public PointF(double x, double y)
        {
            // Narrows each double to float.
            X = (float)x;
            Y = (float)y;
        }
    }
}
