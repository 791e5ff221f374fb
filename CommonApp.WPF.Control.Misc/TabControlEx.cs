/*
 * Gives the selected tab's TabItem whether the items are TabItem objects or data items wrapped in
 * generated containers.
 */
using System.Windows.Controls;

namespace Obtato.Common.Utility
{
    /// <summary>
    /// 選択中のタブ項目を取り出せるタブコントロール。
    /// </summary>
    public class TabControlEx : TabControl
    {
        /// <summary>
        /// 選択中のタブの TabItem を返す。項目がデータのときはそのコンテナーを返し、選択がないときは null。
        /// </summary>
        public TabItem GetSelectedTabItem()
        {
            var selected = SelectedItem;
            if (selected == null)
                return null;
            // For data items, SelectedItem is the data itself, so its generated container is
            // looked up instead.
            return selected as TabItem ?? ItemContainerGenerator.ContainerFromItem(selected) as TabItem;
        }
    }
}
