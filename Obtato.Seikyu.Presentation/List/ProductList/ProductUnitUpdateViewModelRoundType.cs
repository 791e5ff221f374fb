/*
 * Pairs a display label with a FractionHandling value, so a choice list can show the text and
 * round with the chosen mode.
 */
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Model.Helpers;

namespace Obtato.Seikyu.Presentation.List.ProductList
{
    /// <summary>
    /// 単価一括変更の端数処理の選択肢(表示名と端数処理)。
    /// </summary>
    public class ProductUnitUpdateViewModelRoundType
    {
        public string Text { get; private set; }
        public FractionHandling FractionHandling { get; private set; }

        public ProductUnitUpdateViewModelRoundType(string text, FractionHandling fractionHandling)
        {
            this.Text = text;
            this.FractionHandling = fractionHandling;
        }

        /// <summary>小数点以下 digits 桁に端数処理する。</summary>
        public decimal Round(decimal target, int digits)
        {
            // All rounding goes to FractionHandling.Round, so results depend only on this mode and
            // the digit count passed in.
            return this.FractionHandling.Round(target, digits);
        }
    }
}
