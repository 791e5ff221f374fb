/*
 * Runs the actual output of a print request. ExecPrint turns the chosen page range into a
 * predicate. It then either asks for a PDF file name and writes one PDF per job, or finds the
 * chosen print queue and sends each job to it with the copy count from the shared context. Both
 * paths go through ForEachJob, which skips jobs whose page numbers miss the range before building
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Printing;
using System.Windows.Xps;
using Obtato.CommonApp.Print.OutputDevice.Controls;
using Obtato.CommonApp.Print.OutputDevice.PDF;

namespace Obtato.CommonApp.Print.OutputDevice
{
    /// <summary>
    /// 印刷の実行
    /// </summary>
    public static class PrintingCore
    {
        /// <summary>
        /// プリンターコントロールで選ばれた出力先に、ジョブを順に出力する。jobs の各要素は呼ばれたときにそのジョブの文書を返す。
        /// 印刷範囲 (jobInfo.PrintRange) のページがないジョブは呼ばずに飛ばす。プリンターへは部数を指定してジョブごとに印刷し、
        /// PDF ファイルへはファイル名を尋ねてからジョブごとに 1 ファイルずつ書き出す。
        /// </summary>
        public static void ExecPrint(PrintPrinterControl printerControl, IEnumerable<Func<OutputDocument>> jobs, IPrintJobInfo jobInfo)
        {
            var context = printerControl.Context;
            var range = jobInfo.PrintRange == null ? new HashSet<int>() : new HashSet<int>(jobInfo.PrintRange);
            // An empty or missing range means every page is included.
            Func<int, bool> includePage = number => range.Count == 0 || range.Contains(number);

            // PDF output is chosen by comparing the device name with IWriterUtil.PdfWriterName;
            // any other name is looked up as a print queue.
            if (context.PrinterName == IWriterUtil.PdfWriterName)
            {
                var fileDialog = printerControl.FileDialog;
                if (fileDialog == null)
                    throw new InvalidOperationException("PDF 出力のファイルダイアログが設定されていません。");
                // A cancelled dialog ends the run without any output.
                if (!fileDialog.ShowDialog(".pdf", "PDF ファイル (*.pdf)|*.pdf", jobInfo))
                    return;
                var printCount = 0;
                ForEachJob(jobs, jobInfo, includePage, document =>
                {
                    printCount++;
                    // printCount is the 1-based number of the file being written, passed to the
                    // dialog so it can build each job's path.
                    var path = fileDialog.GetFilePath(printCount, jobInfo, document);
                    PDFWriter.Write(document.CreateFixedDocument(includePage).DocumentPaginator, path);
                });
                return;
            }

            var queue = IWriterUtil.FindPrintQueue(context.PrinterName);
            if (queue == null)
                throw new InvalidOperationException("プリンター「" + context.PrinterName + "」が見つかりません。");
            using (queue)
            {
                // The ticket is cloned, so setting CopyCount leaves the queue's own ticket
                // unchanged; the same ticket is reused for every job.
                var ticket = (queue.UserPrintTicket ?? queue.DefaultPrintTicket).Clone();
                ticket.CopyCount = context.Copies;
                ForEachJob(jobs, jobInfo, includePage, document =>
                {
                    // Each job gets the form name as its description before its writer is created.
                    queue.CurrentJobSettings.Description = printerControl.CurrentChohyo;
                    XpsDocumentWriter writer = PrintQueue.CreateXpsDocumentWriter(queue);
                    writer.Write(document.CreateFixedDocument(includePage).DocumentPaginator, ticket);
                });
            }
        }

        /// <summary>
        /// Each job is built right after it is taken from the sequence, and only when one of its pages is in range;
        /// the sequence may rebuild the preview for the job when it is called.
        /// </summary>
        private static void ForEachJob(IEnumerable<Func<OutputDocument>> jobs, IPrintJobInfo jobInfo, Func<int, bool> includePage, Action<OutputDocument> output)
        {
            var jobIndex = 0;
            foreach (var job in jobs)
            {
                // Job n covers pages from n*PageMaxCountInJob+1: with 20 pages per job, job index
                // 1 covers 21..40. This check uses that nominal span, and the built document's
                // actual page numbers then decide whether it is output.
                var firstPage = jobIndex * jobInfo.PageMaxCountInJob + 1;
                var pagesOfJob = Enumerable.Range(firstPage, Math.Max(1, jobInfo.PageMaxCountInJob));
                if (pagesOfJob.Any(includePage))
                {
                    var document = job();
                    if (document != null && document.Pages.Select((p, i) => document.FirstPageNumber + i).Any(includePage))
                        output(document);
                }
                jobIndex++;
            }
        }
    }
}
