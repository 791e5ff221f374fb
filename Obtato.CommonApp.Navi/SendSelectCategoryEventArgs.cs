/*
 * Carries the number of the chosen category as a read-only value, set once in the constructor, for
 * handlers of a category-selection event.
 */
using System;

namespace Obtato.CommonApp.Navi.Controls
{
    /// <summary>
    /// カテゴリーが選ばれたことを知らせるイベントの引数
    /// </summary>
    public class SendSelectCategoryEventArgs : EventArgs
    {
        public SendSelectCategoryEventArgs(int categoryNo)
        {
            this.categoryNo = categoryNo;
        }

        /// <summary>
        /// 選ばれたカテゴリーの番号 (ナビゲーション項目の並び順、0 から)
        /// </summary>
        public int categoryNo { get; }
    }
}
