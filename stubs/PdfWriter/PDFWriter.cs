// Stand-in for the PDF writer (a licensed PDF rendering engine) that the maker's print library uses and that
// PreviewService initialises with a serial number. It is not served; this keeps its entry points only.
// Rendering pages to PDF is not available: Write throws NotSupportedException.
using System;
using System.Windows.Documents;

namespace Obtato.CommonApp.Print.OutputDevice.PDF
{
    /// <summary>
    /// PDF 出力エンジン
    /// </summary>
    public static class PDFWriter
    {
        private static string _serial;

        /// <summary>
        /// エンジンをシリアル番号で初期化する。Write より前に呼ぶ。
        /// </summary>
        public static void PDFWriterInitialize(string serial)
        {
            _serial = serial;
        }

        /// <summary>
        /// ページを PDF ファイルに書き出す。この代用品では使えない。
        /// </summary>
        public static void Write(DocumentPaginator paginator, string filePath)
        {
            if (_serial == null)
                throw new InvalidOperationException("PDFWriter is not initialised.");
            throw new NotSupportedException("PDF 出力エンジンがないため、PDF ファイルに出力できません。");
        }
    }
}
