/*
 * Rounds by a FractionHandling mode, compares decimals with their scale taken into account, and
 * counts the digits after a decimal point in a string.
 */
using System;
using System.Globalization;

namespace Obtato.Seikyu.Converter.Seikyu20.Model.Helpers
{
    public static class NumberHelper
    {
        /// <summary>
        /// Rounds the magnitude and then restores the sign, so each mode is symmetric about zero:
        /// RoundDown on -2.7 gives -2, and RoundUp on -2.1 gives -3.
        /// </summary>
        public static decimal Round(this FractionHandling fraction, decimal dec)
        {
            bool minus = dec < 0;
            var value = minus ? Math.Abs(dec) : dec;
            decimal roundDec;
            switch (fraction)
            {
                case FractionHandling.RoundDown:
                    roundDec = Math.Floor(value);
                    break;
                case FractionHandling.RoundUp:
                    roundDec = Math.Ceiling(value);
                    break;
                case FractionHandling.RoundOff:
                    roundDec = Math.Round(value, MidpointRounding.AwayFromZero);
                    break;
                default:
                    throw new NotSupportedException();
            }
            if (!minus)
            {
                return roundDec;
            }
            return roundDec * (-1);
        }

        /// <summary>
        /// Shifts by 10^digits, rounds, and shifts back: RoundOff of 1.235 at 2 digits goes 123.5,
        /// then 124, then 1.24. Large values can overflow decimal and throw OverflowException.
        /// </summary>
        public static decimal Round(this FractionHandling fraction, decimal dec, int digits)
        {
            decimal multiplier = (decimal)Math.Pow(10, digits);
            dec *= multiplier;
            var roundDec = fraction.Round(dec);
            return roundDec / multiplier;
        }

        /// <summary>
        /// 完全に等しいかどうか判定する
        /// 
        /// 小数部の桁と値が両方等しいかどうか
        /// </summary>
        public static bool EqualExactly(this decimal d1, decimal d2)
        {
            if (d1 != d2)
            {
                return false;
            }

            // Decimal equality ignores scale, so 1.0 and 1.00 pass the first test, but their
            // strings "1.0" and "1.00" differ.
            return d1.ToString(CultureInfo.InvariantCulture) == d2.ToString(CultureInfo.InvariantCulture);
        }
        public static bool EqualExactly(this decimal? d1, decimal? d2)
        {
            if (d1 != d2)
            {
                return false;
            }

            // Two nulls are equal; a null against a value has already failed the first test.
            if (d1 == null && d2 == null)
            {
                return true;
            }
            if (d2 == null)
            {
                return false;
            }

            return d1.Value.ToString(CultureInfo.InvariantCulture) == d2.Value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Counts the characters after a single '.', trailing zeros included: "12.340" gives 3,
        /// while "12" and "1.2.3" give 0.
        /// </summary>
        public static int NumberDecimalPlaces(string str)
        {
            string[] tokens = str.Split('.');
            if (tokens.Length == 2)
            {
                return tokens[1].Length;
            }

            return 0;
        }
    }
}
