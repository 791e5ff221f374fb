/*
 * View model for a dialog that asks for a single name. Typing into InputText recomputes
 * IsOkBtnEnable from the trimmed text, and OKCommand can only run while that flag is true. OK asks
 * for a close with true, while cancel clears the text and asks for a close with false. Change
 * notices reuse event args built once in the static constructor. The constructor wires the
 * commands before it sets the initial text, focus and button state.
 */
using System.ComponentModel;
using System.Windows.Input;
using Obtato.Seikyu.Presentation.Properties;
using Obtato.Seikyu.Presentation.ViewModels;
using Obtato.Seikyu.PresentationCore.Commands;

namespace Obtato.Seikyu.Presentation.Dialog
{
    /// <summary>
    /// 名称入力ViewModel
    /// </summary>
    public class NameInputViewModel : ViewModelBaseEX
    {
        #region フィールド

        private string _item;
        /// <summary>
        /// Shared by every instance: it is created once in the static constructor and passed to
        /// each change notice for Item, so no new args are allocated per change.
        /// </summary>
        private static PropertyChangedEventArgs _itemChangeArgs;

        private string _inputText;
        private static PropertyChangedEventArgs _inputTextChangeArgs;

        private bool _isOkBtnEnable;
        private static PropertyChangedEventArgs _isOkBtnEnableChangeArgs;

        private bool _isTextBoxFocus;
        private static PropertyChangedEventArgs _isTextBoxFocusChangeArgs;

        #endregion フィールド

        #region プロパティ

        /// <summary>
        /// ウインドウタイトル
        /// </summary>
        public string WindowTitle { get; private set; }

        /// <summary>
        /// 入力項目ラベル
        /// </summary>
        public string Item
        {
            get
            {
                return _item;
            }
            set
            {
                // Notifies only on a real change, so assigning the same label twice raises
                // nothing.
                if (_item != value)
                {
                    _item = value;
                    NotifyPropertyChanged(_itemChangeArgs);
                }
            }
        }

        /// <summary>
        /// 入力テキスト
        /// </summary>
        public string InputText
        {
            get
            {
                return _inputText;
            }
            set
            {
                if (_inputText != value)
                {
                    _inputText = value;
                    // The new value is trimmed before the emptiness check, so whitespace alone
                    // keeps OK disabled: "  " leaves it false while " a" sets it true. Trim is
                    // called on the value itself, which therefore has to be non-null.
                    IsOkBtnEnable = !string.IsNullOrEmpty(_inputText.Trim());
                    // IsOkBtnEnable is updated and notified before InputText, so bindings see the
                    // button state change first.
                    NotifyPropertyChanged(_inputTextChangeArgs);
                }
            }
        }

        /// <summary>
        /// OKボタンのenable制御
        /// </summary>
        public bool IsOkBtnEnable
        {
            get
            {
                return _isOkBtnEnable;
            }
            set
            {
                if (_isOkBtnEnable != value)
                {
                    _isOkBtnEnable = value;
                    NotifyPropertyChanged(_isOkBtnEnableChangeArgs);
                }
            }
        }

        /// <summary>
        /// テキストボックスにフォーカスを当てる制御
        /// </summary>
        public bool IsTextBoxFocus
        {
            get
            {
                return _isTextBoxFocus;
            }
            set
            {
                if (_isTextBoxFocus != value)
                {
                    _isTextBoxFocus = value;
                    NotifyPropertyChanged(_isTextBoxFocusChangeArgs);
                }
            }
        }

        /// <summary>
        /// 画面ロード時に実行されるコマンド
        /// </summary>
        public ICommand LoadedWindowCommand { get; private set; }

        /// <summary>
        /// 画面終了前に実行されるコマンド
        /// </summary>
        public ICommand CloseWindowCommand { get; private set; }

        /// <summary>
        /// OKボタン押下時に実行されるコマンド
        /// </summary>
        public ICommand OKCommand { get; private set; }

        /// <summary>
        /// 終了ボタン押下時に実行されるコマンド
        /// </summary>
        public ICommand CancelCommand { get; private set; }

        #endregion プロパティ

        #region 初期化

        /// <summary>
        /// 静的コンストラクタ
        /// </summary>
        static NameInputViewModel()
        {
            _itemChangeArgs = ObservableHelper.CreateArgs<NameInputViewModel>(x => x.Item);
            _inputTextChangeArgs = ObservableHelper.CreateArgs<NameInputViewModel>(x => x.InputText);
            _isOkBtnEnableChangeArgs = ObservableHelper.CreateArgs<NameInputViewModel>(x => x.IsOkBtnEnable);
            _isTextBoxFocusChangeArgs = ObservableHelper.CreateArgs<NameInputViewModel>(x => x.IsTextBoxFocus);
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public NameInputViewModel()
        {
            this.InitializeCommandFunction();

            // ウインドウ上部に表示するテキストの取得
            this.WindowTitle = Resources.ApplicationName;

            // The field starts as null, so this assignment passes the change check and runs the
            // setter, leaving IsOkBtnEnable false for the empty text.
            this.InputText = string.Empty;
            // Going from the default false to true raises a change notice for the focus flag at
            // start.
            this.IsTextBoxFocus = true;
            this.IsOkBtnEnable = false;
        }

        /// <summary>
        /// コマンド群処理の作成
        /// </summary>
        private void InitializeCommandFunction()
        {
            this.LoadedWindowCommand = new SimpleCommand<object, object>(
                x => this.OnWindowLoaded());

            this.CloseWindowCommand = new SimpleCommand<object, object>(
                x => this.OnWindowClose());

            // The first delegate is the can-execute check: OK runs only while IsOkBtnEnable is
            // true, that is, while the input holds non-blank text.
            this.OKCommand = new SimpleCommand<object, object>(
                x => this.IsOkBtnEnable,
                x =>
                {
                    this.RaiseCloseRequest(true);
                });

            this.CancelCommand = new SimpleCommand<object, object>(
                x => this.ExecuteCancelCommand(null));
        }

        #endregion 初期化

        #region コマンド実装

        /// <summary>
        /// キャンセルボタン押下時に実行されるコマンド (名称入力画面)
        /// </summary>
        /// <param name="sender"></param>
        private void ExecuteCancelCommand(object sender)
        {
            // Clearing the text first means the dialog closes with InputText empty and, through
            // its setter, with OK disabled.
            this.InputText = string.Empty;
            this.RaiseCloseRequest(false);
        }

        #endregion コマンド実装
    }
}
