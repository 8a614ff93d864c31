using System;
using System.Runtime.CompilerServices;

namespace Weldania.Video.Subtitles.WinFormUI
{
    /// <summary>
    /// Fast Fourier Transform algorithm implementation.
    /// </summary>
    /// 
    public static class FftAlgorithm
    {
        /// <summary>
        /// Perform the Fast Fourier Transform.
        /// If the length of the input is not a power of 2, 
        /// the calculation is done on the next power of 2, padded with zeros.
        /// </summary>
        /// <param name="x">Input signal amplitude data.</param>
        /// <returns>Squared magnitudes of the spectrum.</returns>
        /// 
        public static double[] Calculate(double[] x)
        {
            // For a power-of-two length, pow2 is the exponent: length 8 has 4 bits, minus 1 gives
            // 3. Otherwise the size is padded: length 600 has 10 bits, so n = 1024.
            int n, pow2;
            if (IsPowerOfTwo(x.Length))
            {
                n = x.Length;
                pow2 = Log2(n) - 1;
            }
            else
            {
                pow2 = Log2(x.Length);
                n = 1 << pow2;
            }

            ComplexNumber[] fft = new ComplexNumber[n];

            // Bit-reversal permutation
            for (int i = 0; i < x.Length; i++)
            {
                // Reverses the low pow2 bits; with pow2 = 3, index 1 (001) goes to 4 (100).
                int rev = ReverseBits(i, pow2);
                fft[rev] = new ComplexNumber(x[i]);
            }

            // butterfly stages
            for (int level = 0; level < pow2; level++)
            {
                // At each level, butterfly pairs sit currentLevelsten apart, and the twiddle for
                // offset j is e^(-2πij/nextLevelsten).
                int currentLevelsten = (1 << level); // 1, 2, 4, 8...
                int nextLevelsten = currentLevelsten * 2; // 2, 4, 8...
                double angle = -(2 * Math.PI / nextLevelsten);

                // go through the FFT array
                for (int j = 0; j < currentLevelsten; j++)
                {
                    var outvalue = new ComplexNumber(0, angle * j).PoweredE();

                    for (int i = j; i < n; i += nextLevelsten)                    
                    {
                        var upper = fft[i];
                        var lower = outvalue * fft[i + currentLevelsten];

                        fft[i] = upper + lower;
                        fft[i + currentLevelsten] = upper - lower;
                    }
                }
            }

            // collect the results
            double[] outp = new double[n];
            for (int i = 0; i < outp.Length; i++)
            {
                // Keeps all n bins, including the mirrored upper half that real input produces.
                outp[i] = fft[i]. AbsPower2();
            }

            return outp;
        }

        // number of significant bits of n
        private static int Log2(int n)
        {
            // 1 gives 1, 8 gives 4, 600 gives 10, and 0 gives 0.
            int i = 0;
            while (n > 0)
            {
                ++i;
                n >>= 1;
            }
            return i;
        }

        private static int ReverseBits(int n, int bitsCount)
        {
            int res = 0;

            for (int i = 0; i < bitsCount; i++)
            {
                int lastOne = n & 1;

                n = n >> 1;
                res = res << 1;
                res = res | lastOne;
            }

            return res;
        }

        private static bool IsPowerOfTwo(int n)
        {
            // 1 counts as not a power of two, so a single-sample input is padded to n = 2.
            return n > 1 && (n & (n - 1)) == 0;
        }

    }
}
