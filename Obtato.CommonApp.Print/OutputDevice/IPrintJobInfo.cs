using System.Collections.Generic;

namespace Obtato.CommonApp.Print.OutputDevice
{
    /// <summary>
    /// 印刷ジョブの情報。ページが多い文書は PageMaxCountInJob ページずつのジョブに分けて印刷する。
    /// </summary>
    public interface IPrintJobInfo
    {
        /// <summary>
        /// 印刷するページの番号 (文書全体での 1 からの番号)。null または空のときは全ページ。
        /// </summary>
        IEnumerable<int> PrintRange { get; }

        /// <summary>
        /// 1 ジョブのページ数
        /// </summary>
        int PageMaxCountInJob { get; }
    }

    /// <summary>
    /// 印刷範囲を選ぶコントロール (PrintPageControl) が使うジョブの情報
    /// </summary>
    public interface IPrintPageControlJobInfo
    {
        /// <summary>
        /// 印刷するページの番号 (文書全体での 1 からの番号)。コントロールが選ばれた範囲を書き込む。
        /// </summary>
        IEnumerable<int> PrintRange { get; set; }

        /// <summary>
        /// 文書全体のページ数
        /// </summary>
        int PageCount { get; }

        /// <summary>
        /// 1 ジョブのページ数
        /// </summary>
        int PageMaxCountInJob { get; }

        /// <summary>
        /// プレビュー中のジョブの番号 (0 から)
        /// </summary>
        int CurrentJobIndex { get; }
    }
}
