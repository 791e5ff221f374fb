/*
 * Gives Printed and UnPrinted their Japanese labels; any other value throws NotSupportedException
 * carrying the value's name.
 */
using System;

namespace Obtato.Seikyu.Converter.Seikyu20.Model.Helpers
{
    public static class PrintStateHelper
    {
        public static string ToDisplayString(this PrintState state)
        {
            switch (state)
            {
                case PrintState.Printed:
                    return "印刷済";
                case PrintState.UnPrinted:
                    return "未印刷";
                default:
                    throw new NotSupportedException(state.ToString());
            }
        }
    }
}
