/*
 * Rounds decimals using a FractionHandling mode, compares decimals including their stored scale,
 * and counts the digits after a decimal point in text.
 */
using System;
using System.Globalization;
namespace Obtato.Seikyu.Converter.Seikyu18.Model.Helpers
{
	public static class NumberHelper
	{
		public static decimal Round(this FractionHandling fraction, decimal dec)
		{
			// Rounding the magnitude and then restoring the sign makes every mode symmetric about
			// zero. RoundDown turns -2.7 into -2, and RoundUp turns -2.1 into -3.
			bool minus = dec < 0m;
			decimal value = minus ? Math.Abs(dec) : dec;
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
			return roundDec * -1m;
		}

		public static decimal Round(this FractionHandling fraction, decimal dec, int digits)
		{
			// Shifts by 10^digits, rounds, then shifts back. With digits 2 and RoundUp, 1.234
			// becomes 123.4, then 124, then 1.24.
			decimal multiplier = (decimal)Math.Pow(10.0, (double)digits);
			dec *= multiplier;
			decimal roundDec = fraction.Round(dec);
			return roundDec / multiplier;
		}

		public static bool EqualExactly(this decimal d1, decimal d2)
		{
			if (d1 != d2)
			{
				return false;
			}
			// Numerically equal decimals can keep different scales, so 1.0 and 1.00 pass the !=
			// check but fail this string comparison.
			return d1.ToString(CultureInfo.InvariantCulture) == d2.ToString(CultureInfo.InvariantCulture);
		}

		public static bool EqualExactly(this decimal? d1, decimal? d2)
		{
			if (d1 != d2)
			{
				return false;
			}
			if (!d1.HasValue && !d2.HasValue)
			{
				return true;
			}
			if (!d2.HasValue)
			{
				return false;
			}
			return d1.GetValueOrDefault().ToString(CultureInfo.InvariantCulture) == d2.Value.ToString(CultureInfo.InvariantCulture);
		}

		public static int NumberDecimalPlaces(string str)
		{
			// Only '.' counts as the separator. "12.345" gives 3, and text with no dot or with
			// several dots gives 0.
			string[] tokens = str.Split(new char[]
			{
				'.'
			});
			if (tokens.Length == 2)
			{
				return tokens[1].Length;
			}
			return 0;
		}
	}
}
