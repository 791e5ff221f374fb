/*
 * Adds a Round extension on decimal that passes the value to the Round defined for the chosen
 * FractionHandling.
 */
namespace Obtato.Seikyu.Converter.Seikyu20.Model.Helpers
{
    public static class DecimalHelper
    {
        /// <summary>
        /// 端数処理を指定して整数に丸めます (NumberHelper.Round と同じ)。
        /// </summary>
        public static decimal Round(this decimal dec, FractionHandling fraction)
        {
            return fraction.Round(dec);
        }
    }
}
