using System.Collections.Generic;

namespace Obtato.CommonApp.Print.Window
{
    /// <summary>
    /// 印刷対象。書式 (shoshiki) ごとに印刷する項目を持つ。
    /// </summary>
    public interface IPrintTarget
    {
        /// <summary>
        /// 印刷対象の説明 (帳票の名前)
        /// </summary>
        string Description { get; }

        /// <summary>
        /// 書式の名前ごとの、印刷する項目
        /// </summary>
        Dictionary<string, IEnumerable<PrintTaishoItem>> ShoshikiList { get; }

        /// <summary>
        /// 書式の項目の選択を伝える。selectedList は項目ごとの印刷する/しないで、ShoshikiList の項目の順。
        /// </summary>
        void UpdateSelection(string shoshiki, IEnumerable<bool> selectedList);

        /// <summary>
        /// 控えも印刷するかどうかが変わったとき、書式の項目の新しい選択を返す。
        /// </summary>
        List<bool> SetHikaeInsatsu(string shoshiki, bool hikae, List<bool> oldSelections);
    }
}
