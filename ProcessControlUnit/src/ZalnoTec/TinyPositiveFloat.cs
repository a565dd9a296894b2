using System;
using System.Linq;
using System.Text;

namespace ZalnoTec
{
    /// <summary>
    /// This object represent a special kind of floating point format. With the exception of zero, only values greater than zero can be represented.
    /// The value is stored in 16 bit format, of which 13 bits are used for decimal digits, 3 for exponent.
    /// </summary>
    public class TinyPositiveFloat
    {
        #region CONSTANTS
        /// <summary>
        /// Bit layout: the top 3 bits hold the exponent and the low 13 bits hold the fraction.
        /// Exponent 4 means a scale of 1, so each step changes the value by a factor of two.
        /// </summary>
        private const int TINYFLOAT_DECIMAL_DIGITS = 13;
        private const int TINYFLOAT_EXPONENT_DIGITS = 3;
        private const int TINYFLOAT_EXPONENT_MAX = 7;
        private const int TINYFLOAT_EXPONENT_ZERO = 4;
        #endregion

        #region PUBLIC VARIABLES
        /// <summary>
        /// Internal storage of this object.
        /// </summary>
        public UInt16 value;
        #endregion

        #region PUBLIC FUNCTIONS
        /// <summary>
        /// Convert the TinyPositiveFloat object to double.
        /// </summary>
        /// <param name="tinyPositiveFloat">The TinyPositiveFloat object to convert</param>
        /// <returns>The corresponding double value</returns>
        public static explicit operator double(TinyPositiveFloat tinyPositiveFloat)
        {
            // The value is converted through float, so a double result carries only float
            // precision.
            return (float)tinyPositiveFloat;
        }

        /// <summary>
        /// Gets the difference between 1 and the next representable value.
        /// </summary>
        /// <returns>The epsilon</returns>
        public static double Epsilon()
        {
            // 0x8000 has exponent 4 and fraction 0, which is 1.0. The next code, 0x8001, is 1 +
            // 1/8192, so the epsilon is 1/8192.
            return (double)new TinyPositiveFloat(0x8001) - (double)new TinyPositiveFloat(0x8000);
        }

        /// <summary>
        /// Gets the maximum value
        /// </summary>
        /// <returns>The maximum value</returns>
        public static double Maximum()
        {
            return (double)new TinyPositiveFloat(0xFFFF);
        }

        /// <summary>
        /// Gets the minimum value
        /// </summary>
        /// <returns>The minimum value</returns>
        public static double Minimum()
        {
            return (double)new TinyPositiveFloat(1);
        }

        /// <summary>
        /// Convert the TinyPositiveFloat object to float.
        /// </summary>
        /// <param name="tinyPositiveFloat">The TinyPositiveFloat object to convert</param>
        /// <returns>The corresponding float value</returns>
        public static explicit operator float(TinyPositiveFloat tinyPositiveFloat)
        {
            // Decimal digits storage
            UInt32 decimal_digits = (uint)tinyPositiveFloat.value & 0x1FFF;

            // Binary exponent storage
            UInt32 exponent = (uint)tinyPositiveFloat.value >> TINYFLOAT_DECIMAL_DIGITS;

            // Exponent 0 is denormal: the value is the fraction divided by 65536. For example,
            // 0x0001 gives 1/65536.
            if (exponent == 0)
            {
                // Simple case of very small number or zero (denormalized)
                return (float)decimal_digits / 65536.0f;
            }
            else
            {
                // Converts the exponent to IEEE single precision, where the bias is 127 and this
                // format's bias is 4. The 13 fraction bits are moved to the top of the 23-bit
                // float mantissa.
                exponent += 127 - TINYFLOAT_EXPONENT_ZERO;

                // Float storage
                UInt32 f = (exponent << 23) | (decimal_digits << 10);

                return BitConverter.ToSingle(BitConverter.GetBytes(f), 0);
            }
        }
        #endregion

        #region CONSTRUCTORS
        /// <summary>
        /// Constructor from double
        /// </summary>
        /// <param name="d">Value of reference</param>
        public TinyPositiveFloat(double d)
        {
            int exponent;

            // Zero, negative numbers and NaN all encode to 0.
            if (d > 0)
            {
                exponent = TINYFLOAT_EXPONENT_ZERO;

                // Values of 16 or more saturate to 0xFFFF instead of wrapping around.
                while (d >= 2.0) { d /= 2.0; if (++exponent > TINYFLOAT_EXPONENT_MAX) { this.value = 0xFFFF; return; } }

                // When the exponent reaches 0 the value is stored as denormal. For example, 0.0625
                // halves to exponent 0 with d = 0.5, giving 4096.
                while (d < 1.0) { if ((--exponent) == 0) { this.value = (UInt16)(d * 8192); return; } d *= 2.0; }

                // The fraction is truncated, not rounded. For example, 1.5 gives 4096 | (4 << 13)
                // = 0x9000.
                d = (d - 1.0) * 8192.0;

                this.value = (UInt16)((UInt16)d | (UInt16)(exponent << TINYFLOAT_DECIMAL_DIGITS));
            }
            else
                this.value = 0;
        }

        /// <summary>
        /// Constructor from fraction
        /// </summary>
        /// <param name="num">Numerator</param>
        /// <param name="den">Denominator</param>
        public TinyPositiveFloat(uint num, uint den)
        {
            // A zero denominator saturates to 0xFFFF, the largest code.
            if (den == 0)
            {
                this.value = 0xFFFF;
            }
            else
            {
                if (num == 0)
                {
                    this.value = 0x0000;
                }
                else
                {
                    int exponent;

                    // The numerator is shifted until bit 31 is set, to keep as much precision as
                    // possible through the integer division.
                    for (exponent = 0; (num & 0x80000000) == 0; num <<= 1) exponent--;

                    // Trailing zero bits of the denominator become part of the exponent, which
                    // makes the divisor smaller.
                    for (; (den & 1) == 0; den >>= 1) exponent--;

                    if ((num /= den) == 0)
                    {
                        this.value = 0x0000;
                    }
                    else
                    {
                        // The quotient is normalized so its leading 1 lands on bit 13, which is
                        // the implied 1 of the format.
                        for (; (num & 0xFFFFC000) != 0; num >>= 1) exponent++;
                        for (; (num & 0x00002000) == 0; num <<= 1) exponent--;

                        if ((exponent += TINYFLOAT_EXPONENT_ZERO + TINYFLOAT_DECIMAL_DIGITS) > TINYFLOAT_EXPONENT_MAX)
                        {
                            this.value = 0xFFFF;
                        }
                        else
                        {
                            // A non-positive exponent produces a denormal by shifting right. The
                            // shifts truncate, so very small results can become 0.
                            if (exponent <= 0) { for (; exponent <= 0; num >>= 1) exponent++; this.value = (UInt16)num; }
                            else this.value = (UInt16)((exponent << TINYFLOAT_DECIMAL_DIGITS) | (num & 0x1FFF));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Constructor from value
        /// </summary>
        /// <param name="value">Value</param>
        public TinyPositiveFloat(ushort value)
        {
            this.value = value;
        }
        #endregion
    }
}
