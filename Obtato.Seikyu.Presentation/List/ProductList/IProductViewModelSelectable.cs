/*
 * Exposes the product rows that a list currently has selected, for code that acts on them.
 */
using System.Collections.Generic;

namespace Obtato.Seikyu.Presentation.List.ProductList
{
    /// <summary>
    /// 選択中の商品を渡す画面(単価一括変更の対象を選ぶ商品一覧)。
    /// </summary>
    public interface IProductViewModelSelectable
    {
        IEnumerable<ProductViewModel> SelectedViewModels { get; }
    }
}
