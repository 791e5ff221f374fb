using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Documents;
using Obtato.CommonApp.Print.Xps;

namespace Obtato.CommonApp.Print.OutputDevice
{
    /// <summary>
    /// 出力する文書。1 ジョブ分のページと、そのときの印刷位置の調整値を持つ。
    /// </summary>
    public class OutputDocument
    {
        internal OutputDocument(IEnumerable<PrintPage> pages, int firstPageNumber, double offsetLeftMm, double offsetTopMm)
        {
            Pages = pages.ToList();
            FirstPageNumber = firstPageNumber;
            OffsetLeftMm = offsetLeftMm;
            OffsetTopMm = offsetTopMm;
        }

        /// <summary>
        /// ページ
        /// </summary>
        internal IList<PrintPage> Pages { get; }

        /// <summary>
        /// 最初のページの、文書全体での番号 (1 から)
        /// </summary>
        internal int FirstPageNumber { get; }

        internal double OffsetLeftMm { get; }

        internal double OffsetTopMm { get; }

        /// <summary>
        /// Builds the fixed document of the pages whose number passes the filter (all pages when the filter is null).
        /// </summary>
        internal FixedDocument CreateFixedDocument(Func<int, bool> includePage)
        {
            var selected = Pages
                .Select((page, i) => new { page, number = FirstPageNumber + i })
                .Where(p => includePage == null || includePage(p.number))
                .Select(p => p.page);
            return FixedDocumentBuilder.Build(selected, OffsetLeftMm, OffsetTopMm);
        }
    }
}
