using System.Collections.Generic;

namespace Obtato.Seikyu.Presentation.FormEdit.UIComponents
{
    /// <summary>
    /// 中に置いた LayoutItem を削除できる入れ物 (表など)。LayoutItem.Delete から呼ばれる。
    /// </summary>
    public interface IChildRemoveableContainer
    {
        /// <summary>
        /// 要素を削除する
        /// </summary>
        void Remove(LayoutItem item);

        /// <summary>
        /// 複数の要素をまとめて削除する
        /// </summary>
        void Remove(IEnumerable<LayoutItem> items);
    }
}
