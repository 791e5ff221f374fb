/*
 * Abstract view model for a dialog that asks the user for a name. Typing updates InputText, which
 * in turn enables or disables the OK button. The execute command trims trailing periods and passes
 * the name to the subclass's ExecuteCore. The dialog closes with a true result only when that
 * returns true, and cancel closes it with false. The services are filled in by Unity property
 * injection after construction, so none of them can be used from the constructor.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using Unity;
using Slf;
using Obtato.Seikyu.BizLogic.Data;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.DataManagement.Common;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.Properties;
using Obtato.Seikyu.Presentation.ViewModels;
using Obtato.Seikyu.PresentationCore.Commands;
using Obtato.Seikyu.PresentationCore.Dialog;
using Obtato.CommonApp.Navi;

namespace Obtato.Seikyu.Presentation.DataManagement
{
    /// <summary>
    /// 名称入力ダイアログのデータを保持するViewModel
    /// </summary>
    public abstract class InputDataNameViewModelBase : ViewModelBaseEX
    {
        #region プロパティ

        /// <summary>
        /// レジストリにアクセスするサービス
        /// </summary>
        [Dependency]
        public IRegistoryService RegistryService { get; set; }

        /// <summary>
        /// ダイアログを表示するサービス
        /// </summary>
        [Dependency]
        public IDialogService DialogService { get; set; }

        /// <summary>
        /// 事業者情報の有効性検証クラスを生成
        /// </summary>
        [Dependency]
        public IEnterpriseNameValidator EnterpriseNameValidator { get; set; }

        /// <summary>
        /// 作業中に排他する機能に対して、その作業中フラグを立てる機能を提供する
        /// </summary>
        [Dependency]
        public ICriticalTaskManager CriticalTaskManager { get; set; }

        /// <summary>
        /// カーソルを変更する機能を提供する
        /// </summary>
        [Dependency]
        public ICursorManager CursorManager { get; set; }

        /// <summary>
        /// テキストボックス(メインメッセージ)の高さ
        /// </summary>
        public double LabelHeight
        {
            get;
            set;
        }

        /// <summary>
        /// ウインドウの高さ
        /// </summary>
        public double WindowHeight
        {
            get;
            set;
        }

        /// <summary>
        /// ダイアログのウインドウのタイトル
        /// </summary>
        public string WindowTitle { get; protected set; }


        /// <summary>
        /// 事業者作成ダイアログのメインメッセージ
        /// </summary>
        public string CreateEnterpriseNamemessage { get; set; }


        private string _inputText;

        /// <summary>
        /// 戻したいファイル名
        /// </summary>
        public string InputText
        {
            get
            {
                return _inputText;
            }
            set
            {
                // Only a real change updates the OK state and raises a notification, so rebinding
                // the same text does nothing.
                if (_inputText != value)
                {
                    _inputText = value;
                    // The OK state follows the text before the change is announced. For example,
                    // "" gives false and "a" gives true.
                    IsOkBtnEnable = !String.IsNullOrEmpty(_inputText);
                    NotifyPropertyChanged(_inputTextChangeArgs);
                }
            }
        }
        /// <summary>
        /// One event-args instance is built per type and reused for every InputText change
        /// notification.
        /// </summary>
        static PropertyChangedEventArgs _inputTextChangeArgs =
            ObservableHelper.CreateArgs<InputDataNameViewModelBase>(x => x.InputText);


        private bool _isOkBtnEnable;

        /// <summary>
        /// OKボタン有効/無効状態を設定または取得する
        /// </summary>
        public bool IsOkBtnEnable
        {
            get
            {
                return _isOkBtnEnable;
            }
            set
            {
                // Skipping equal values keeps bindings from receiving notifications that change
                // nothing.
                if (_isOkBtnEnable != value)
                {
                    _isOkBtnEnable = value;
                    NotifyPropertyChanged(_isOkBtnEnableChangeArgs);
                }
            }
        }
        static PropertyChangedEventArgs _isOkBtnEnableChangeArgs =
            ObservableHelper.CreateArgs<InputDataNameViewModelBase>(x => x.IsOkBtnEnable);


        private bool _isOKBtnFocus;

        /// <summary>
        /// OKボタンフォーカス有無
        /// </summary>
        public bool IsOKBtnFocus
        {
            get
            {
                return _isOKBtnFocus;
            }
            set
            {
                // Setting true when it is already true sends no notification, so a focus request
                // only reaches the view when the value actually flips.
                if (_isOKBtnFocus != value)
                {
                    _isOKBtnFocus = value;
                    NotifyPropertyChanged(_isOKBtnFocusChangeArgs);
                    _isOKBtnFocus = value;
                }
            }
        }
        static PropertyChangedEventArgs _isOKBtnFocusChangeArgs =
            ObservableHelper.CreateArgs<InputDataNameViewModelBase>(x => x.IsOKBtnFocus);

        #endregion プロパティ

        #region コマンド

        /// <summary>
        /// ウインドウが表示された時に起動するコマンド
        /// </summary>
        public ICommand LoadedWindowCommand { get; private set; }

        /// <summary>
        /// ウインドウが閉じられた時に処理するコマンド
        /// </summary>
        public ICommand CloseWindowCommand { get; private set; }

        /// <summary>
        /// 実行コマンド
        /// </summary>
        public ICommand ExecuteCommand { get; private set; }

        /// <summary>
        /// 取消コマンド
        /// </summary>
        public ICommand CancelCommand { get; private set; }

        /// <summary>
        /// ヘルプ表示
        /// </summary>
        public ICommand ShowHelpCommand { get; private set; }

        #endregion コマンド

        /// <summary>
        /// 新規作成ダイアログビューモデルのコンストラクタです。
        /// </summary>
        public InputDataNameViewModelBase()
        {
            // The window title defaults to the application name; subclasses can replace it through
            // the protected setter.
            this.WindowTitle = Obtato.Seikyu.Presentation.Properties.Resources.ApplicationName;

            // _inputText starts as null, so assigning an empty string counts as a change and runs
            // the setter, which also sets IsOkBtnEnable to false.
            this.InputText = string.Empty;
            this.IsOkBtnEnable = false;

            // The loaded and close handlers are called with the command parameter ignored.
            this.LoadedWindowCommand = new SimpleCommand<object, object>(
                                        x => this.OnWindowLoaded());
            this.CloseWindowCommand = new SimpleCommand<object, object>(
                                        x => this.OnWindowClose());

            this.ExecuteCommand = new SimpleCommand<object, object>(x => this.Execute());
            this.CancelCommand = new SimpleCommand<object, object>(x => this.ExecuteCancel());

            // The help service is resolved from the global container each time the command runs,
            // and it always opens the same fixed topic rather than the Topic property.
            this.ShowHelpCommand = new SimpleCommand<object, object>(
                                    x => UnitySingleton.Instance.Container.Resolve<IHelpService>().ShowHelp(HelpTopic.T61000_Tab_帳票作成_メニュー));
        }

        /// <summary>
        /// 実行コマンド
        /// </summary>
        private void Execute()
        {
            // Focus is requested before the empty check, so pressing OK moves focus even when
            // nothing is submitted.
            IsOKBtnFocus = true;

            // An empty name ends the command quietly and leaves the dialog open.
            if (String.IsNullOrEmpty(this.InputText))
            {
                return;
            }

            //末尾に「.」が1つ以上存在する場合は全て削除
            this.InputText = FileNameCheckCommon.TrimEndPeriod(this.InputText);
            // The trimmed name is written back to InputText first, so the box shows what is
            // submitted and the OK state is recomputed. For example, "report.." becomes "report".
            var result = this.ExecuteCore(this.InputText);
            if (result)
            {
                // The dialog closes only on success. When ExecuteCore returns false the dialog
                // stays open so the user can change the name.
                this.RaiseCloseRequest(true);
            }
        }

        /// <summary>
        /// 入力された名称を確定する処理
        /// </summary>
        protected abstract bool ExecuteCore(string dataName);

        /// <summary>
        /// 取消コマンド
        /// </summary>
        private void ExecuteCancel()
        {
            // Cancelling always closes with a false result, whatever the text holds.
            this.RaiseCloseRequest(false);
        }
    }

}
