/*
 * Value type for complex arithmetic: two public doubles with addition, subtraction,
 * multiplication, the exponential and the squared magnitude, each returning a new value so the
 * operands stay unchanged.
 */
using System;

namespace Weldania.Video.Subtitles.WinFormUI
{
    /// <summary>
    /// A complex number for FftAlgorithm.
    /// </summary>
    public struct ComplexNumber
    {
        public double Re;
        public double Im;

        /// <summary>
        /// A real number: the imaginary part is zero.
        /// </summary>
        public ComplexNumber(double re) : this(re, 0) { }

        public ComplexNumber(double re, double im)
        {
            Re = re;
            Im = im;
        }

        /// <summary>
        /// e raised to this number: e^Re (cos Im + i sin Im).
        /// </summary>
        public ComplexNumber PoweredE()
        {
            // Example: for 0 + πi, e is 1 and the result is about -1 + 0i.
            double e = Math.Exp(Re);
            return new ComplexNumber(e * Math.Cos(Im), e * Math.Sin(Im));
        }

        /// <summary>
        /// The squared magnitude.
        /// </summary>
        public double AbsPower2()
        {
            // No square root is taken; e.g. 3 + 4i gives 25, not 5.
            return Re * Re + Im * Im;
        }

        public static ComplexNumber operator +(ComplexNumber a, ComplexNumber b)
        {
            return new ComplexNumber(a.Re + b.Re, a.Im + b.Im);
        }

        public static ComplexNumber operator -(ComplexNumber a, ComplexNumber b)
        {
            return new ComplexNumber(a.Re - b.Re, a.Im - b.Im);
        }

        public static ComplexNumber operator *(ComplexNumber a, ComplexNumber b)
        {
            // (a+bi)(c+di) = (ac−bd) + (ad+bc)i; e.g. i times i gives -1 + 0i.
            return new ComplexNumber(a.Re * b.Re - a.Im * b.Im, a.Re * b.Im + a.Im * b.Re);
        }
    }
}
