/*
 * Returns the Japanese label for each of the three TaxCounting modes. Any other value throws
 * NotSupportedException, with the value's name as the message.
 */
using System;
namespace Obtato.Seikyu.Converter.Seikyu18.Model.Helpers
{
	public static class TaxCountingHelper
	{
		public static string ToDisplayString(this TaxCounting tax)
		{
			switch (tax)
			{
			case TaxCounting.Included:
				return "内税";
			case TaxCounting.Excluded:
				return "外税";
			case TaxCounting.ExcludedDetailed:
				return "外税(請求明細書作成時に計算)";
			default:
				throw new NotSupportedException(tax.ToString());
			}
		}
	}
}
