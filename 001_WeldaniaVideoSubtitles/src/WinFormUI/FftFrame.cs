/*
 * Fixed-size inline buffer of 400 doubles that holds one frame's processed features, with Reset
 * setting every slot to 0.
 */
using System.Runtime.CompilerServices;

namespace Weldania.Video.Subtitles.WinFormUI
{
    /// <summary>
    /// FFT处理后的数据
    /// </summary>
    public unsafe struct FftFrame
    {
        public fixed double Features[400];

        /// <summary>
        /// 将所有数据置为0
        /// </summary>
        public unsafe void Reset()
        {
            fixed (double* p = Features)
            {
                for (int i = 0; i < 400; i++)
                    p[i] = 0;
            }
        }
    }
}
