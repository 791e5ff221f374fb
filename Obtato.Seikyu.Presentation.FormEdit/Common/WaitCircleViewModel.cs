/*
 * A view model for a waiting or printing screen that exposes the same command and property surface
 * as a form screen but keeps it inert. All four commands share one command that can never execute,
 * and TaxVisible is fixed to false. Most tax and form values are plain auto properties and raise
 * no change notification. Only ShowPrintingMessage and PrintingMessage notify bindings, using
 * event args cached once per type by the static constructor.
 */
using System;
using System.Windows.Input;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.PresentationCore.Commands;
using System.Collections.ObjectModel;
namespace Obtato.Seikyu.Presentation.FormEdit.Common
{
    public class WaitCircleViewModel : MainContentViewModel
    {
        #region Command
        public ICommand ShowPrintViewewCommand { get; private set; }
        public ICommand SaveFormDataAndOpenCommand { get; private set; }

        public ICommand MoveNextPageCommand { get; private set; }
        public ICommand MovePreviousPageCommand { get; private set; }

        #endregion

        #region property

        public bool TaxVisible
        {
            // Hard-coded false, so anything bound to it stays hidden on this screen.
            get { return false; }
        }

        /// <summary>
        /// 帳票データ保存 FocusZyungunのために使用
        /// </summary>
        public bool IsSaveFormButtonFocus { get; set; }

        /// <summary>
        /// 印刷ボタン FocusZyungunのために使用
        /// </summary>
        public bool IsPrintViewButtonFocus { get; set; }


        /// <summary>
        /// 次　FocusZyungunのために使用
        /// </summary>
        public bool IsNextPageButtonFocus { get; set; }


        /// <summary>
        /// 前　FocusZyungunのために使用
        /// </summary>
        public bool IsPreviousPageButtonFocus { get; set; }


        /// <summary>
        /// Setting this or any of the following auto properties raises no PropertyChanged, so a
        /// binding sees a value only when it reads the property.
        /// </summary>
        public DateTime TaxDate { get; set; }

        public bool UseTaxDate { get; set; }

        public bool FukkotokubetsuShotokuZei { get; set; }

        public decimal GensenZeigaku { get; set; }

        public decimal ConsumptionTax { get; set; }

        public ObservableCollection<FormItem> FormItems { get; set; }


        public GensenZeigakuType GensenZeigakuType { get; set; }

        public TaxCounting TaxCounting { get; set; }

        private bool _showPrintingMessage;
        private static System.ComponentModel.PropertyChangedEventArgs _showPrintingMessageChangedEventArgs;
        /// <summary>
        /// 印刷する場合TRUEを設定します
        /// </summary>
        public bool ShowPrintingMessage
        {
            get { return _showPrintingMessage; }
            set
            {
                // Skips notification when the value is unchanged, so bindings do not refresh for
                // repeated sets.
                if (_showPrintingMessage == value) return;
                _showPrintingMessage = value;
                // Reuses the args cached in the static constructor instead of allocating one per
                // change.
                NotifyPropertyChanged(_showPrintingMessageChangedEventArgs);
            }
        }

        private string _printingMessage;
        private static System.ComponentModel.PropertyChangedEventArgs _printingMessageChangedEventArgs;
        
        /// <summary>
        /// 印刷アニメーション表示メッセージ
        /// </summary>
        public string PrintingMessage
        {
            get { return _printingMessage; }
            set
            {
                if (_printingMessage == value) return;
                _printingMessage = value;
                NotifyPropertyChanged(_printingMessageChangedEventArgs);
            }
        }

        #endregion

        public WaitCircleViewModel()
        {
            InitializeCommandFunction();
        }

        private void InitializeCommandFunction()
        {
            // CanExecute always returns false and the action does nothing, so every button bound
            // to these commands stays disabled.
            var command = new SimpleCommand<object, object>(x => false, x => { });
            ShowPrintViewewCommand = command;
            SaveFormDataAndOpenCommand = command;
            MoveNextPageCommand = command;
            MovePreviousPageCommand = command;
        }
        /// <summary>
        /// Runs before any instance exists, so the cached args are assigned before any setter can
        /// pass them to NotifyPropertyChanged.
        /// </summary>
        static WaitCircleViewModel()
        {
            _showPrintingMessageChangedEventArgs = ObservableHelper.CreateArgs<WaitCircleViewModel>(x => x.ShowPrintingMessage);
            _printingMessageChangedEventArgs = ObservableHelper.CreateArgs<WaitCircleViewModel>(x => x.PrintingMessage);
        }
    }
}
