/*
 * Returns the fixed Japanese label for each of the three PaidState values. Other values throw
 * NotSupportedException, with the value's name as the message.
 */
using System;
namespace Obtato.Seikyu.Converter.Seikyu18.Model.Helpers
{
	public static class PaidStateHelper
	{
		public static string ToDisplayString(this PaidState state)
		{
			switch (state)
			{
			case PaidState.Paid:
				return "入金済";
			case PaidState.UnPaid:
				return "未入金";
			case PaidState.NotIntended:
				return "対象外";
			default:
				throw new NotSupportedException(state.ToString());
			}
		}
	}
}
