/*
 * Extension methods that round decimals by a FractionHandling mode and count the decimal places
 * written in a numeric string. The digits overload scales the value, rounds it with the
 * whole-number overload, then scales it back.
 */
using System;

namespace Obtato.Seikyu.Model.Helpers
{
    public static class NumberHelper
    {
        /// <summary>
        /// 絶対値を端数処理してから符号を戻す。-2.4 は切り上げで -3、切り捨てで -2。
        /// 未指定(None)は NotSupportedException。
        /// </summary>
        public static decimal Round(this FractionHandling fraction, decimal dec)
        {
            bool minus = dec < 0;
            // Working on the absolute value makes each mode symmetric about zero: -2.5 under Round
            // becomes 2.5, rounds away from zero to 3, and returns -3.
            var value = minus ? Math.Abs(dec) : dec;
            decimal roundDec;
            switch (fraction)
            {
                case FractionHandling.Truncate:
                    roundDec = Math.Floor(value);
                    break;
                case FractionHandling.Ceiling:
                    roundDec = Math.Ceiling(value);
                    break;
                case FractionHandling.Round:
                    roundDec = Math.Round(value, MidpointRounding.AwayFromZero);
                    break;
                default:
                    throw new NotSupportedException(fraction.ToString());
            }
            return minus ? -roundDec : roundDec;
        }

        /// <summary>
        /// 小数点以下 digits 桁に端数処理する。1.234 を 2 桁で切り上げると 1.24。
        /// </summary>
        public static decimal Round(this FractionHandling fraction, decimal dec, int digits)
        {
            // For digits 2 the multiplier is 100: 1.235 becomes 123.5, rounds to 124 under Round,
            // and divides back to 1.24.
            decimal multiplier = (decimal)Math.Pow(10, digits);
            return fraction.Round(dec * multiplier) / multiplier;
        }

        /// <summary>
        /// 小数部の桁数。"12.50" は 2、"12" と "1.2.3" は 0。
        /// </summary>
        public static int NumberDecimalPlaces(this string str)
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
