/*
 * Precomputes 26 triangular filters over FFT bin frequencies. Filter i peaks at MelFilters[i] Hz
 * and falls to zero at its neighbours. The first and last filters get an outer edge that mirrors
 * their spacing. Bin j stands for j * SampleRate / FrameSize Hz. C0 and Cn are fixed at sqrt(1/26)
 * and sqrt(2/26).
 */
using System;

namespace Weldania.Video.Subtitles.WinFormUI
{
    /// <summary>
    /// Fft处理
    /// </summary>
    public class MfccFrameBuilder
    {
        /// <summary>
        /// 使用的滤波器数量
        /// </summary>
        public const int N_FILTER = 26;

        public int FrameSize = 512;
        /// <summary>
        /// 过滤频谱
        /// </summary>
        double[,] filterSpectrum;

        /// <summary>
        /// Must hold exactly N_FILTER entries in ascending order, since the constructor indexes 0
        /// to 25 and its neighbours.
        /// </summary>
        protected int[] MelFilters = new int[] { 150, 200, 250, 300, 350, 400,
            450, 490, 560, 640, 730, 840, 960,1100,1210,1340,1480,1640,1810,2000,2250,2520,2840,
            3190,3580,4020
        };

        private int SampleRate;

        double C0 = Math.Sqrt(1.0 / 26);
        double Cn = Math.Sqrt(2.0 / 26);

        public MfccFrameBuilder(int sampleRate,int frameSize)
        {
            SampleRate = sampleRate;
            FrameSize = frameSize;
            this.filterSpectrum = new double[N_FILTER, this.FrameSize];
            for (int i = 0; i < N_FILTER; i++)
            {
                double before = 0;
                double end = 0;
                double m = 0;

                // Filter 0's lower edge mirrors the first gap: 150 - (200 - 150) = 100 Hz. Filter
                // 25's upper edge is 4020 + 440 = 4460 Hz.
                if (i == 0)
                    end = MelFilters[0] - (MelFilters[1] - MelFilters[0]);
                else
                    end = MelFilters[i - 1];

                m = MelFilters[i];

                if (i == 25)
                    before = (MelFilters[25] + (MelFilters[25] - MelFilters[24]));
                else
                    before = MelFilters[i + 1];

                for (int j = 0; j < this.FrameSize; j++)
                {
                    // At 16000 Hz with 512 bins, the bins are 31.25 Hz apart. For filter 0, bin 4
                    // (125 Hz) gets (125 - 100) / 50 = 0.5 and bin 5 (156.25 Hz) gets 1 - 6.25 /
                    // 50 = 0.875.
                    double n = (j * 1.0 * this.SampleRate) / FrameSize;
                    if (n > end && n < before)
                    {
                        if (n < m )
                            filterSpectrum[i, j] = (n - end) * 1.0 / (m - end);
                        else
                            filterSpectrum[i, j] = 1 - (n - m) * 1.0 / (before - m);
                    }
                    else
                        filterSpectrum[i, j] = 0;
                }
            }
        }
    }
}
