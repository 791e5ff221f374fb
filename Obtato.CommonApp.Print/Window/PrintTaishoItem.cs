/*
 * Holds a named print target item and its pages. The constructor copies the given sequence into a
 * list, so Pages can be enumerated repeatedly and later changes to the source sequence do not
 * affect it.
 */
using System.Collections.Generic;
using System.Linq;
using Obtato.CommonApp.Print.OutputDevice;

namespace Obtato.CommonApp.Print.Window
{
    /// <summary>
    /// 印刷対象の項目。名前と、印刷するページを持つ。
    /// </summary>
    public class PrintTaishoItem
    {
        public PrintTaishoItem(string name, IEnumerable<PrintPage> pages)
        {
            Name = name;
            Pages = pages.ToList();
        }

        /// <summary>
        /// 項目の名前
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// 印刷するページ
        /// </summary>
        public IEnumerable<PrintPage> Pages { get; }
    }
}
