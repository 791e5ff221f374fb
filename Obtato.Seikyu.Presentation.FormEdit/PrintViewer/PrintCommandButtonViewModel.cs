/*
 * Drives the print preview's button bar: the close, previous-job and next-job commands, plus
 * labels and visibility flags for the previous and next buttons. The labels and flags are computed
 * on every read from Service's job indexes, page count and page data state, and from Founder's
 * screen and page-count settings. They raise no notification when those values or IsPrinting
 * change, so Refresh must be called afterwards for bindings to re-read them. Service and Founder
 * must be set before any label or flag is read.
 */
using Obtato.Seikyu.Model.Helpers;
using Obtato.Seikyu.Presentation.FormEdit.Arguments;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.Properties;
using Obtato.Seikyu.PresentationCore.Commands;
using System.ComponentModel;

namespace Obtato.Seikyu.Presentation.FormEdit.PrintViewer
{
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// プリントプレビューのボタンのビューモデル。
    /// </summary>
    public class PrintCommandButtonViewModel : FormEditChildViewModel
    {
        static PropertyChangedEventArgs _previewButtonLabelChangeArgs = ObservableHelper.CreateArgs<PrintCommandButtonViewModel>(x => x.PreviewButtonLabel);
        static PropertyChangedEventArgs _nextButtonLabelChangeArgs = ObservableHelper.CreateArgs<PrintCommandButtonViewModel>(x => x.NextButtonLabel);
        static PropertyChangedEventArgs _isVisiblePreviewChangeArgs = ObservableHelper.CreateArgs<PrintCommandButtonViewModel>(x => x.IsVisiblePreview);
        static PropertyChangedEventArgs _isVisibleNextChangeArgs = ObservableHelper.CreateArgs<PrintCommandButtonViewModel>(x => x.IsVisibleNext);

        /// <summary>
        /// プリントサービス
        /// </summary>
        public PreviewService Service { get; set; }
        /// <summary>
        /// プリントプレビューを閉じるコマンド。
        /// </summary>
        public ICommand CloseButtonCommand { get; private set; }

        /// <summary>
        /// 次へのコマンド。
        /// </summary>
        public ICommand NextJobCommand { get; private set; }

        /// <summary>
        /// 前へのコマンド。
        /// </summary>
        public ICommand PreviewJobCommand { get; private set; }

        /// <summary>
        /// 印刷中かどうか
        /// </summary>
        public bool IsPrinting { get; set; }

        /// <summary>
        /// 戻るボタンかどうか
        /// </summary>
        private bool IsBackButton
            => Founder.ViewScreen != ViewScreen.PrintViewer;

        /// <summary>
        /// 閉じるボタンのラベル
        /// </summary>
        public string CloseButtonLabel
            => IsBackButton ? "戻る(_C)" : "閉じる(_C)";

        /// <summary>
        /// 前へボタンのラベル
        /// </summary>
        public string PreviewButtonLabel
            => string.Format(Resources.Message004_M049, Service.CurrentJobIndex * PrintPreviewPageCountHelper.ToPageCount(Service.Founder.PrintPreviewPageCount));

        /// <summary>
        /// 次へボタンのラベル。
        /// ビジネスロジックレイヤでは0～だが、UIでは1～なので、
        /// ビューモデル層で＋1して調整する。
        /// </summary>
        public string NextButtonLabel
            => string.Format(Resources.Message004_M050, (Service.CurrentJobIndex + 1) * PrintPreviewPageCountHelper.ToPageCount(Service.Founder.PrintPreviewPageCount) + 1);

        /// <summary>
        /// 前へボタンの表示状態
        /// </summary>
        public bool IsVisiblePreview
            => (Service.IsPageDataOK
                && (!IsPrinting)
                && (Service.CurrentJobIndex != 0)
                && (PrintPreviewPageCountHelper.ToPageCount(Service.Founder.PrintPreviewPageCount) < Service.PageCount));

        /// <summary>
        /// 次へボタンの表示状態。
        /// </summary>
        public bool IsVisibleNext
            => (Service.IsPageDataOK
                && (!IsPrinting)
                && (Service.CurrentJobIndex != Service.LastJobIndex)
                && (PrintPreviewPageCountHelper.ToPageCount(Service.Founder.PrintPreviewPageCount) < Service.PageCount));

        /// <summary>
        /// ビューモデルの初期化
        /// </summary>
        public PrintCommandButtonViewModel()
        {
            // The commands are built before Service and Founder are set. Their lambdas read those
            // properties only when they run, so assigning them later is enough.
            InitializeCommandFunction();
        }

        public void Refresh()
        {
            // Example: if ToPageCount gives 4 and CurrentJobIndex is 2, PreviewButtonLabel formats
            // 2×4 = 8 and NextButtonLabel formats (2+1)×4+1 = 13. These are the last page before
            // the current job and the first page after it, counted from 1. Both flags also need
            // ToPageCount below PageCount, so with a PageCount of 4 neither button shows.
            NotifyPropertyChanged(_previewButtonLabelChangeArgs);
            NotifyPropertyChanged(_nextButtonLabelChangeArgs);
            NotifyPropertyChanged(_isVisiblePreviewChangeArgs);
            NotifyPropertyChanged(_isVisibleNextChangeArgs);
        }

        /// <summary>
        /// コマンドの処理を初期化する。
        /// </summary>
        private void InitializeCommandFunction()
        {
            // Pairs a lambda that returns Founder.CanClosedPrintView with the close action.
            CloseButtonCommand = new SimpleCommand<object, EventToCommandArgs>(
                x => Founder.CanClosedPrintView,
                //閉じる処理
                x =>
                {
                    // Logs only for a real close, when Founder.ViewScreen is PrintViewer. The back
                    // variant closes without logging.
                    if (!IsBackButton)
                        Logger.Info("印刷プレビューを閉じる");

                    Service.ClosePrevicew();
                });

            NextJobCommand = new SimpleCommand<object, EventToCommandArgs>(
                x =>
                {
                    // Does nothing while Service is unset. After the move, Refresh is needed for
                    // the labels and flags to follow.
                    Service?.NextJobPage();
                });

            PreviewJobCommand = new SimpleCommand<object, EventToCommandArgs>(
                x =>
                {
                    Service?.PreviewJobPage();
                });
        }
    }
}
