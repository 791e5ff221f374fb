/*
 * Print-target source for the common print window. AddItem files one item under the key FORM, and
 * the two selection methods leave state unchanged.
 */
using Obtato.CommonApp.Print.Window;
using System.Collections.Generic;

namespace Obtato.Seikyu.Presentation.FormEdit.PrintViewer
{
    public class PrintTarget : IPrintTarget
    {
        /// <summary>
        /// 印刷対象の項目を追加する。
        /// </summary>
        public void AddItem(PrintTaishoItem item)
        {
            // Dictionary.Add throws ArgumentException when FORM already exists, so each instance
            // accepts a single AddItem call.
            ShoshikiList.Add("FORM", new[] { item });
        }


        public string Description => "ミドリの請求書#";
        public Dictionary<string, IEnumerable<PrintTaishoItem>> ShoshikiList => _shoshikiList;
        private readonly Dictionary<string, IEnumerable<PrintTaishoItem>> _shoshikiList = new Dictionary<string, IEnumerable<PrintTaishoItem>>();

        /// <summary>
        /// selectedList は印刷対象の項目の是非を true/false で表したもの。printTaishoList の順に true/false で並べられている。
        /// </summary>
        public void UpdateSelection(string shoshiki, IEnumerable<bool> selectedList)
        {
        }

        public List<bool> SetHikaeInsatsu(string shoshiki, bool hikae, List<bool> oldSelections)
        {
            // Returns the caller's own list, whatever shoshiki and hikae are.
            return oldSelections;
        }
    }
}
