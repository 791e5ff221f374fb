/*
 * Names output files for print-to-file jobs. The name chosen in the dialog loses its extension,
 * and when the pages span more than one job each file gets a three-digit sequence suffix.
 * GetAlreadyExistsFileNames applies the same naming to every job number to list the files already
 * on disk.
 */
using Obtato.CommonApp.Print.OutputDevice;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Obtato.Seikyu.Presentation.FormEdit.PrintViewer
{
    /// <summary>
    /// 請求書用の印刷ファイルダイアログ
    /// </summary>
    public class SeikyuPrintFileDialog : PrintFileDialogBase
    {
        /// <summary>
        /// ジョブ終了後に実際に使用したファイル名を取得する。
        /// 出力処理がPDFで、かつプリンタが出力する枚数が2枚以上である場合はファイル名に通し番号が付加されて保存されるが、
        /// このメソッドで実際に使用されたファイル名を取得する事が可能。
        /// </summary>
        protected override string GenerateFilePath(string dialogSpecifiedName, string extension, int printCount, IPrintJobInfo jobInfo, OutputDocument document)
        {
            var filename = RemoveExtensionIfAny(dialogSpecifiedName, extension);
            // Example: 'bill.pdf' with '.pdf', two jobs and printCount 2 give 'bill_002.pdf'; with
            // one job the result is 'bill.pdf'. The document argument is not used.
            var jobCount = GetJobCount(jobInfo.PrintRange, jobInfo.PageMaxCountInJob);

            if (jobCount > 1)
            {
                return string.Format("{0}_{1:000}{2}", filename, printCount, extension);
            }
            else
            {
                return string.Format("{0}{1}", filename, extension);
            }
        }

        /// <summary>
        /// 今回のジョブ(=ダイアログ表示後、オーケーを押してから最後の印刷ページが終わるまで)で
        /// 実際に使用した印刷ロジックとダイアログの表示内容から、実際に使用したファイル名で、かつもう既に存在するファイル名を取得する。
        /// ※1度も印刷が実行されなかった場合、使用されるファイル名はダイアログの表示内容で確定しているので、
        ///   それを取得する事は可能なため、印刷枚数0枚でもこのクラスのメソッドは取得可能となっている。
        /// </summary>
        protected override IEnumerable<string> GetAlreadyExistsFileNames(string dialogSpecifiedName, string extension, IPrintJobInfo jobInfo)
        {
            var filename = RemoveExtensionIfAny(dialogSpecifiedName, extension);
            var jobCount = GetJobCount(jobInfo.PrintRange, jobInfo.PageMaxCountInJob);
            var baseFilenames = Enumerable.Range(1, jobCount)
                .Select(i => GenerateFilePath(filename, extension, i, jobInfo, null));
            // ToList runs File.Exists once for each name, at call time.
            return baseFilenames
                .Where(name => File.Exists(name))
                .ToList();
        }

        /// <summary>
        /// 今回のジョブで出力されるファイル数を取得する。
        /// </summary>
        private static int GetJobCount(IEnumerable<int> printRange, int pageMaxCountInJob)
        {
            // A null range is counted as 10 jobs.
            if (printRange == null) return 10;//やや小さめにしておく
            // Each page maps to job ceil(page / pageMaxCountInJob), and the distinct jobs are
            // counted. For example, pages 1–5 with 2 pages per job map to 1, 1, 2, 2, 3, giving 3.
            var pageCountInJobs = printRange.Select(r => (int)Math.Ceiling(r / (double)pageMaxCountInJob)).Distinct();
            return pageCountInJobs.Count();
        }

        /// <summary>
        /// 与えられた拡張子が末尾に含まれていたら取り除く。
        /// </summary>
        private string RemoveExtensionIfAny(string filename, string extension)
        {
            // The match is case-sensitive, so 'bill.PDF' is left whole for '.pdf' and the
            // extension is appended again.
            if (filename.EndsWith(extension))
            {
                return filename.Remove(filename.Length - extension.Length);
            }
            return filename;
        }
    }
}
