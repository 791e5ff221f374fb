/*
 * Shows the output document as a print preview. It keeps Zoom within MinZoomSize..MaxZoomSize and
 * reports each zoom change with a flag telling whether a fit command caused it. These zoom rules
 * come from overriding the Zoom property metadata for this class: coercion clamps every value set,
 * and the change callback raises ZoomSizeChangedHandler. ShowDocument replaces the shown document
 * and delays the page-count event until the dispatcher is idle. The print command presets the
 * system print dialog with the shared context's printer and copy count.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using Obtato.CommonApp.Print.OutputDevice;
using Obtato.CommonApp.Print.OutputDevice.Controls;

namespace Obtato.CommonApp.Print.Window
{
    /// <summary>
    /// 拡大率が変わったときに呼ばれる。byFitCommand はページ幅・高さに合わせる操作で変わったときに true。
    /// </summary>
    public delegate void ZoomSizeChangedEventHandler(double zoom, bool byFitCommand);

    /// <summary>
    /// 印刷プレビュー。出力する文書のページを表示する。拡大率 (Zoom、%) は MinZoomSize～MaxZoomSize に収める。
    /// 印刷コマンド (Ctrl+P) では印刷ダイアログを出し、選ばれたプリンターに表示中の文書を印刷する。
    /// </summary>
    public class PrintPreviewControl : DocumentViewer
    {
        private readonly IPrintControlContext _context;
        /// <summary>
        /// True only while a fit command runs, so OnZoomChanged can tell zoom set by fitting from
        /// zoom set otherwise.
        /// </summary>
        private bool _isFitting;
        /// <summary>
        /// Used as the print job description in OnPrintCommand.
        /// </summary>
        private string _description;

        static PrintPreviewControl()
        {
            // The default zoom is 100 percent; CoerceZoom runs on every assignment before
            // OnZoomChanged.
            ZoomProperty.OverrideMetadata(typeof(PrintPreviewControl),
                new FrameworkPropertyMetadata(100.0, OnZoomChanged, CoerceZoom));
        }

        public PrintPreviewControl(IPrintControlContext context)
        {
            _context = context;
        }

        /// <summary>
        /// 拡大率の上限 (%)
        /// </summary>
        public double MaxZoomSize { get; set; } = 5000.0;

        /// <summary>
        /// 拡大率の下限 (%)
        /// </summary>
        public double MinZoomSize { get; set; } = 5.0;

        /// <summary>
        /// 印刷ダイアログを開く前に呼ばれる。
        /// </summary>
        public Action OnOpenDialog { get; set; }

        /// <summary>
        /// 印刷ダイアログを閉じた後に呼ばれる。
        /// </summary>
        public Action OnCloseDialog { get; set; }

        /// <summary>
        /// 表示する文書が変わり、ページの表示が済んだときに発生する。引数はページ数。
        /// </summary>
        public event Action<int> PageDataChanged;

        /// <summary>
        /// 拡大率が変わったときに発生する。
        /// </summary>
        public event ZoomSizeChangedEventHandler ZoomSizeChangedHandler;

        /// <summary>
        /// 表示中の文書を消す。
        /// </summary>
        public void ClearDocument()
        {
            Document = null;
        }

        /// <summary>
        /// Shows the document, then reports its page count once the pages have been laid out and drawn.
        /// </summary>
        internal void ShowDocument(OutputDocument document, string description)
        {
            var fixedDocument = document.CreateFixedDocument(null);
            _description = description;
            Document = fixedDocument;
            // The count is taken from the same built document that is shown.
            var count = fixedDocument.Pages.Count;
            // ContextIdle runs after layout and rendering work, so listeners receive the count
            // once the pages are on screen.
            Dispatcher.BeginInvoke(new Action(() => PageDataChanged?.Invoke(count)), DispatcherPriority.ContextIdle);
        }

        protected override void OnFitToWidthCommand()
        {
            // Running the base command through Fit marks the zoom change it causes as coming from
            // fitting.
            Fit(base.OnFitToWidthCommand);
        }

        protected override void OnFitToHeightCommand()
        {
            Fit(base.OnFitToHeightCommand);
        }

        protected override void OnFitToMaxPagesAcrossCommand(int pagesAcross)
        {
            Fit(() => base.OnFitToMaxPagesAcrossCommand(pagesAcross));
        }

        /// <summary>
        /// Prints the shown document through the system print dialog, which starts on the chosen printer and copy count.
        /// </summary>
        protected override void OnPrintCommand()
        {
            var paginatorSource = Document;
            if (paginatorSource == null)
                return;
            var dialog = new PrintDialog();
            // When no queue is found for the name, the dialog keeps its own default printer.
            var queue = IWriterUtil.FindPrintQueue(_context?.PrinterName);
            if (queue != null)
                dialog.PrintQueue = queue;
            if (_context != null && dialog.PrintTicket != null)
                dialog.PrintTicket.CopyCount = _context.Copies;

            bool? result;
            // OnCloseDialog is called in finally, so it runs even when showing the dialog throws.
            OnOpenDialog?.Invoke();
            try
            {
                result = dialog.ShowDialog();
            }
            finally
            {
                OnCloseDialog?.Invoke();
            }
            if (result == true)
                dialog.PrintDocument(paginatorSource.DocumentPaginator, _description ?? PrintControlBase.DialogTitle ?? string.Empty);
        }

        private void Fit(Action fit)
        {
            _isFitting = true;
            try
            {
                fit();
            }
            finally
            {
                _isFitting = false;
            }
        }

        private static object CoerceZoom(DependencyObject d, object value)
        {
            var control = (PrintPreviewControl)d;
            var zoom = (double)value;
            // A NaN or infinite zoom keeps the current value; with the default limits, 2 becomes 5
            // and 8000 becomes 5000.
            if (double.IsNaN(zoom) || double.IsInfinity(zoom))
                return control.Zoom;
            return Math.Min(Math.Max(zoom, control.MinZoomSize), control.MaxZoomSize);
        }

        private static void OnZoomChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (PrintPreviewControl)d;
            // byFitCommand is true only when this change came from a fit command.
            control.ZoomSizeChangedHandler?.Invoke((double)e.NewValue, control._isFitting);
        }
    }
}
