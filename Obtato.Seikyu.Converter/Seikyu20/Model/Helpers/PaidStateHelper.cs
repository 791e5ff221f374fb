/*
 * Gives each of the three PaidState values a fixed Japanese label for display. A value with no
 * case, such as a new member, throws NotSupportedException whose message is the value's name.
 */
using System;

namespace Obtato.Seikyu.Converter.Seikyu20.Model.Helpers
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
