/*
 * Connects the print setting controls to the preview. PrintTarget and InitControls push the target
 * and the stored settings into the controls. LinkControls subscribes to the context's
 * PreviewSettingChanged, so each change rebuilds the preview from the pages that
 * CreateSourcePrintPage supplies. UpdatePreview builds the output document and hands it to the
 * printer control for printing and to the preview for display. FormControl must be set before
 * LinkControls and UpdatePreview run, because both read its PrintContext without a null check.
 */
using System;
using System.Collections.Generic;
using Obtato.CommonApp.Print.OutputDevice.Controls;
using Obtato.CommonApp.Print.Window;

namespace Obtato.CommonApp.Print.OutputDevice
{
    /// <summary>
    /// 印刷設定のコントロールと印刷プレビューをつなぐ。
    /// </summary>
    public class PrintSettingHandler
    {
        private IPrintTarget _printTarget;

        public PrintFormControl FormControl { get; set; }

        public PrintPrinterControl PrinterControl { get; set; }

        public PrintPageControl PageControl { get; set; }

        public PrintCopyControl CopyControl { get; set; }

        public PrintOffsetControl MarginControl { get; set; }

        public PrintPreviewControl PreviewControl { get; set; }

        /// <summary>
        /// 印刷対象。設定すると帳票コントロールの表示も変わる。
        /// </summary>
        public IPrintTarget PrintTarget
        {
            get { return _printTarget; }
            set
            {
                _printTarget = value;
                if (FormControl != null)
                    FormControl.SetTarget(value);
            }
        }

        /// <summary>
        /// プレビューを作り直すときに、元になるページを求める。
        /// </summary>
        public event Func<IEnumerable<PrintPage>> CreateSourcePrintPage;

        /// <summary>
        /// 各コントロールの表示を設定の値に合わせる。
        /// </summary>
        public void InitControls()
        {
            if (FormControl != null)
                FormControl.SetTarget(_printTarget);
            PrinterControl?.Refresh();
            CopyControl?.Refresh();
            MarginControl?.Refresh();
        }

        /// <summary>
        /// 印刷されるページの見た目が変わる設定が変わったら、CreateSourcePrintPage のページでプレビューを作り直し、
        /// settingChanged を呼ぶ。
        /// </summary>
        public void LinkControls(Action settingChanged)
        {
            FormControl.PrintContext.PreviewSettingChanged += (sender, e) =>
            {
                // Copied to a local so the null check and the call use the same handlers; with no
                // subscriber, only settingChanged runs.
                var create = CreateSourcePrintPage;
                if (create != null)
                    UpdatePreview(create());
                settingChanged?.Invoke();
            };
        }

        /// <summary>
        /// ページから出力する文書を作り、プリンターコントロールに渡してプレビューに表示する。
        /// </summary>
        public void UpdatePreview(IEnumerable<PrintPage> pages)
        {
            var jobInfo = PageControl?.PrintPageControlJobInfo;
            // Pages are numbered across jobs: job index 2 with 50 pages per job starts at 101;
            // without page job info, numbering starts at 1.
            var firstPageNumber = jobInfo == null ? 1 : jobInfo.CurrentJobIndex * jobInfo.PageMaxCountInJob + 1;
            var context = FormControl.PrintContext;
            var document = new OutputDocument(pages, firstPageNumber, context.OffsetLeft, context.OffsetTop);
            if (PrinterControl != null)
                PrinterControl.CurrentDocument = document;
            PreviewControl?.ShowDocument(document, PrinterControl?.CurrentChohyo);
        }
    }
}
