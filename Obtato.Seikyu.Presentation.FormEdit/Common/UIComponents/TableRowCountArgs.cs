/*
 * Holds how many item rows fit on the first page and on each following page, plus a delegate for
 * the footer row count. It converts a data row count to a page count and a page count back to a
 * row capacity. The footer delegate is called on every read of FormItemFooterRowCount, so it
 * reflects state at the time of the call.
 */
using System;
using System.Windows.Controls;

namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    /// <summary>
    /// <see cref="TableViewModel"/>が使用する行数カウント引数クラスです。
    /// </summary>
    public class TableRowCountArgs
    {
        /// <summary>
        /// <see cref="TableRowCountArgs"/>クラスの新しいインスタンスを作成します。
        /// </summary>
        /// <param name="firstRowCount">先頭ページ行数</param>
        /// <param name="restRowCount">継続ページ行数</param>
        /// <param name="CountFooterRow">フッター行カウントデリゲート</param>
        public TableRowCountArgs(int firstRowCount, int restRowCount, Func<int> CountFooterRow)
        {
            FirstFormItemRowCount = firstRowCount;
            RestFormItemRowCount = restRowCount;
            // A null delegate keeps the default that returns 0, so FormItemFooterRowCount can
            // always be called.
            if (CountFooterRow != null)
            {
                _countFooterRow = CountFooterRow;
            }
        }

        /// <summary>
        /// Defines the _countFooterRow
        /// </summary>
        private Func<int> _countFooterRow = () => { return 0; };

        /// <summary>
        /// Gets the FirstFormItemRowCount
        /// </summary>
        public int FirstFormItemRowCount { get; private set; }
        /// <summary>
        /// Gets the RestFormItemRowCount
        /// </summary>
        public int RestFormItemRowCount { get; private set; }
        /// <summary>
        /// Gets the FormItemFooterRowCount
        /// </summary>
        public int FormItemFooterRowCount { get { return _countFooterRow(); } }
        /// <summary>
        /// 全ページに対する使用行数を取得します。
        /// </summary>
        /// <param name="dataRowCount">データ行総数</param>
        /// <returns>全ページに対する使用行数</returns>
        public int GetUsePageCount(int dataRowCount)
        {
            // With no row capacity on either page the result is fixed at one page, and the
            // divisions below are never reached.
            if (FirstFormItemRowCount == 0 && RestFormItemRowCount == 0)
            {
                return 1;
            }
            else if (RestFormItemRowCount == 0)
            {
                // Every page holds the first-page count. For example, 25 data rows, 2 footer rows
                // and 10 rows per page give ceil(27 / 10) = 3. The decimal cast keeps the fraction
                // so Ceiling can round up.
                return (int)Math.Ceiling((decimal)(dataRowCount + FormItemFooterRowCount) / FirstFormItemRowCount);
            }
            else
            {
                // For example, first 10, rest 20, 25 data rows and 2 footer rows give ceil(17 /
                // 20) = 1, so 2 pages. A negative quotient, such as 0 rows with first 30 and rest
                // 5 (-6), is clamped to 0, which leaves one page.
                var restPageCount = (int)Math.Ceiling((decimal)(dataRowCount + FormItemFooterRowCount - FirstFormItemRowCount) / RestFormItemRowCount);
                return 1 + (restPageCount < 0 ? 0 : restPageCount);
            }
        }

        /// <summary>
        /// 指定されたページ数に対する使用行数を取得します。
        /// </summary>
        /// <param name="pageCount">ページ数</param>
        /// <returns>指定されたページ数に対する使用行数</returns>
        public int GetUseRowCount(int pageCount)
        {
            // This inverts the page count above. For example, first 10, rest 20 and 3 pages give
            // 10 + 2 * 20 = 50 rows.
            if (RestFormItemRowCount == 0)
            {
                return pageCount * FirstFormItemRowCount;
            }
            else
            {
                return FirstFormItemRowCount + (pageCount - 1) * RestFormItemRowCount;
            }
        }
    }
}
