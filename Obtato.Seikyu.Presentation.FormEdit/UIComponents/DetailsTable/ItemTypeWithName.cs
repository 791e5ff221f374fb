/*
 * Pairs an ItemType with the combo box label that the item type converters build for it.
 */
using Obtato.Common.Core;
using Obtato.Seikyu.Model;

namespace Obtato.Seikyu.Presentation.FormEdit.UIComponents.DetailsTable
{
    public class ItemTypeWithName
    {
        /// <summary>
        /// コンボボックスの表示名
        /// </summary>
        public string Display { get; set; }

        /// <summary>
        /// 取引の種類
        /// </summary>
        public ItemType ItemType { get; set; }
    }
}
