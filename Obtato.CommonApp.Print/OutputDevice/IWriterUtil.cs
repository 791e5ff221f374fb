using System.Collections.Generic;
using System.Linq;
using System.Printing;

namespace Obtato.CommonApp.Print.OutputDevice
{
    /// <summary>
    /// 出力先 (ライター) の一覧。PDF ファイルへの出力と、この PC から使えるプリンターの印刷キュー。
    /// </summary>
    public static class IWriterUtil
    {
        /// <summary>
        /// PDF ファイルへの出力の名前
        /// </summary>
        internal const string PdfWriterName = "PDF ファイル";

        /// <summary>
        /// すべての出力先の名前。先頭が PDF ファイル、続いてプリンター (印刷キューの名前)。
        /// </summary>
        public static IEnumerable<string> GetAllWriters()
        {
            var writers = new List<string> { PdfWriterName };
            try
            {
                using (var server = new LocalPrintServer())
                using (var queues = server.GetPrintQueues(new[] { EnumeratedPrintQueueTypes.Local, EnumeratedPrintQueueTypes.Connections }))
                {
                    writers.AddRange(queues.Select(q => q.FullName));
                }
            }
            catch (PrintSystemException)
            {
                // No print spooler: only the PDF writer is available.
            }
            return writers;
        }

        /// <summary>
        /// Name of the system's default printer, or null when there is none.
        /// </summary>
        internal static string GetDefaultPrinterName()
        {
            try
            {
                using (var queue = LocalPrintServer.GetDefaultPrintQueue())
                    return queue.FullName;
            }
            catch (PrintSystemException)
            {
                return null;
            }
        }

        /// <summary>
        /// The print queue of the given name, or null when there is none.
        /// </summary>
        internal static PrintQueue FindPrintQueue(string name)
        {
            if (string.IsNullOrEmpty(name) || name == PdfWriterName)
                return null;
            try
            {
                return new LocalPrintServer().GetPrintQueues(new[] { EnumeratedPrintQueueTypes.Local, EnumeratedPrintQueueTypes.Connections })
                    .FirstOrDefault(q => q.FullName == name);
            }
            catch (PrintSystemException)
            {
                return null;
            }
        }
    }
}
