/*
 * Maps each CalendarUnit value to the Japanese unit word shown after a relative count, as an
 * extension method called as unit.ToDisplayString().
 */
using System;

namespace Obtato.Seikyu.Model.Helpers
{
    /// <summary>
    /// 相対指定の単位の表示文字列
    /// </summary>
    public static class CalendarUnitHelper
    {
        public static string ToDisplayString(this CalendarUnit unit)
        {
            switch (unit)
            {
                case CalendarUnit.D:
                    return "日";
                case CalendarUnit.M:
                    return "か月";
                case CalendarUnit.Y:
                    return "年";
                default:
                    // Any value outside the three cases, such as an undefined integer cast to the
                    // enum, throws rather than yielding an empty label.
                    throw new NotSupportedException(unit.ToString());
            }
        }
    }
}
