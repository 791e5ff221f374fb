/*
 * Pairs a TaxCounting value with the combo box label that TaxCountingConverter builds for it.
 */
using Obtato.Common.Core;
using Obtato.Seikyu.Model;

namespace Obtato.Seikyu.Presentation.FormEdit.UIComponents.DetailsTable
{
    public class TaxCountingWithName
    {
        /// <summary>
        /// コンボボックスの表示名
        /// </summary>
        public string Display { get; set; }

        /// <summary>
        /// 取引の種類
        /// </summary>
        public TaxCounting TaxCounting { get; set; }
    }
}
