/*
 * Backs a password prompt. Each change to Password recomputes IsOkBtnEnable, so OK is enabled only
 * while text is present. OK raises a close request with true. Cancel clears Password and then
 * raises it with false, so a caller reading Password after cancelling sees an empty string. Every
 * setter skips the notification when the value is unchanged, and uses event args that are cached
 * once per type.
 */
using System.ComponentModel;
using Obtato.Seikyu.Presentation.Properties;
using Obtato.Seikyu.Presentation.ViewModels;
using Obtato.Seikyu.PresentationCore.Commands;
using System.Windows.Input;

namespace Obtato.Seikyu.Presentation.Dialog
{
    public class PasswordInputViewModel : ViewModelBaseEX
    {
        #region フィールド

        private string _password;
        /// <summary>
        /// Built once from the property expression and shared by all instances, so no new args
        /// object is created on each notification.
        /// </summary>
        private static PropertyChangedEventArgs _passwordChangeArgs =
            ObservableHelper.CreateArgs<PasswordInputViewModel>(x => x.Password);

        private bool _isOkBtnEnable;
        private static PropertyChangedEventArgs _isOkBtnEnableChangeArgs =
            ObservableHelper.CreateArgs<PasswordInputViewModel>(x => x.IsOkBtnEnable);

        private bool _isTextBoxFocus;
        private static PropertyChangedEventArgs _isTextBoxFocusChangeArgs =
            ObservableHelper.CreateArgs<PasswordInputViewModel>(x => x.IsTextBoxFocus);

        #endregion

        #region プロパティ

        public string WindowTitle { get; private set; }
        public string Password
        {
            get
            {
                return _password;
            }

            set
            {
                if (_password != value)
                {
                    _password = value;
                    // Enablement is derived before Password is announced: null or "" gives false,
                    // and "a" gives true.
                    IsOkBtnEnable = !string.IsNullOrEmpty(_password);
                    NotifyPropertyChanged(_passwordChangeArgs);
                }
            }
        }

        public bool IsOkBtnEnable
        {
            get { return _isOkBtnEnable; }
            set
            {
                if (_isOkBtnEnable != value)
                {
                    _isOkBtnEnable = value;
                    NotifyPropertyChanged(_isOkBtnEnableChangeArgs);
                }
            }
        }

        public bool IsTextBoxFocus
        {
            get { return _isTextBoxFocus; }
            set
            {
                if (_isTextBoxFocus != value)
                {
                    _isTextBoxFocus = value;
                    NotifyPropertyChanged(_isTextBoxFocusChangeArgs);
                }
            }
        }

        public ICommand LoadedWindowCommand { get; private set; }

        public ICommand CloseWindowCommand { get; private set; }

        public ICommand OKCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }
        #endregion

        #region  コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PasswordInputViewModel()
        {
            InitializeCommandFunction();
            WindowTitle = Resources.ApplicationName;
            // _password starts as null, so "" counts as a change and the setter runs, leaving
            // IsOkBtnEnable false.
            Password = string.Empty;
            IsTextBoxFocus = true;
            IsOkBtnEnable = false;
        }

        #endregion

        #region 初期化

        /// <summary>
        /// コマンドプロパティ初期化
        /// </summary>
        private void InitializeCommandFunction()
        {
            // OnWindowLoaded and OnWindowClose are not defined in this class, so these commands
            // call inherited members; the command argument is ignored.
            LoadedWindowCommand = new SimpleCommand<object, object>(x => OnWindowLoaded());
            CloseWindowCommand = new SimpleCommand<object, object>(x => OnWindowClose());

            // The first delegate reads IsOkBtnEnable beside the action that closes with a true
            // result, so OK is tied to the same flag the Password setter maintains.
            OKCommand = new SimpleCommand<object, object>(x => IsOkBtnEnable, x => RaiseCloseRequest(true));

            // The command argument is discarded and null is passed, because ExecuteCancelCommand
            // does not use its sender.
            CancelCommand = new SimpleCommand<object, object>(x => ExecuteCancelCommand(null));
        }

        #endregion

        #region コマンド実行

        /// <summary>
        /// キャンセルボタンを押したときに呼ばれる
        /// </summary>
        private void ExecuteCancelCommand(object sender)
        {
            // Clearing first also drives IsOkBtnEnable to false through the setter, and the caller
            // is left with no password.
            Password = string.Empty;
            RaiseCloseRequest(false);
        }

        #endregion

    }
}
