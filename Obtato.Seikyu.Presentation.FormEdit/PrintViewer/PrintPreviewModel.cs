/*
 * View model for the preview area. It exposes the preview control stored in Service, the
 * printing-message text and its visibility, and a print command that hands off to
 * Service.ExecPrint.
 */
using Obtato.CommonApp.Print.Window;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.PresentationCore.Commands;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Obtato.Seikyu.Presentation.FormEdit.PrintViewer
{
    public class PrintPreviewModel : FormEditChildViewModel
    {
        /// <summary>
        /// Argument objects are built once per type and reused by the setters on every
        /// notification.
        /// </summary>
        static PropertyChangedEventArgs _PanelChangedEventArgs = ObservableHelper.CreateArgs<PrintPreviewModel>(x => x.PreviewPanel);
        static PropertyChangedEventArgs _showPrintingMessageChangedEventArgs = ObservableHelper.CreateArgs<PrintPreviewModel>(x => x.ShowPrintingMessage);
        static PropertyChangedEventArgs _printingMessageChangedEventArgs = ObservableHelper.CreateArgs<PrintPreviewModel>(x => x.PrintingMessage);

        /// <summary>
        /// プリントサービス
        /// </summary>
        public PreviewService Service { get; set; }


        /// <summary>
        /// プレビュー画面
        /// </summary>
        public FrameworkElement PreviewPanel
        {
            // Reads through to Service with no null check, so Service must be assigned before a
            // binding resolves this property.
            get { return Service.PreviewPanel; }
            set
            {
                // The 'as' cast stores null in Service for anything that is not a
                // PrintPreviewControl. The notification is raised even when the value is
                // unchanged.
                Service.PreviewPanel = value as PrintPreviewControl;
                NotifyPropertyChanged(_PanelChangedEventArgs);
            }
        }

        private bool _showPrintingMessage;
        /// <summary>
        /// 印刷中メッセージを表示するか
        /// </summary>
        public bool ShowPrintingMessage
        {
            get
            {
                return _showPrintingMessage;
            }
            set
            {
                // Returning early on an equal value avoids a redundant PropertyChanged.
                if (_showPrintingMessage == value) return;

                _showPrintingMessage = value;
                NotifyPropertyChanged(_showPrintingMessageChangedEventArgs);
            }
        }

        private string _printingMessage;
        /// <summary>
        /// 印刷中メッセージ
        /// </summary>
        public string PrintingMessage
        {
            get
            {
                return _printingMessage;
            }
            set
            {
                // String == compares contents, so assigning an equal message raises no
                // notification.
                if (_printingMessage == value) return;

                _printingMessage = value;
                NotifyPropertyChanged(_printingMessageChangedEventArgs);
            }
        }

        /// <summary>
        /// 印刷コマンド。
        /// </summary>
        public ICommand ExecPrintCommand { get; private set; }

        /// <summary>
        /// ビューモデルの初期化
        /// </summary>
        public PrintPreviewModel()
        {
            // The command's lambda reads Service only when it runs, so Service may be set after
            // construction.
            DisplayName = "プリンター";
            ExecPrintCommand = new SimpleCommand<object, EventToCommandArgs>(x =>
            {
                Service.ExecPrint();
            });
        }
    }
}
