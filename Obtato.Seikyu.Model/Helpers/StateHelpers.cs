using System;

namespace Obtato.Seikyu.Model.Helpers
{
    public static class PaidStateHelper
    {
        public static string ToDisplayString(this PaidState state)
        {
            switch (state)
            {
                case PaidState.Paid:
                    return "入金済";
                case PaidState.NotPaid:
                    return "未入金";
                case PaidState.Unset:
                    return "対象外";
                default:
                    throw new NotSupportedException(state.ToString());
            }
        }
    }

    public static class PrintStateHelper
    {
        public static string ToDisplayString(this PrintState state)
        {
            switch (state)
            {
                case PrintState.PRINTED:
                    return "印刷済";
                case PrintState.NONPRINT:
                    return "未印刷";
                default:
                    throw new NotSupportedException(state.ToString());
            }
        }
    }
}
