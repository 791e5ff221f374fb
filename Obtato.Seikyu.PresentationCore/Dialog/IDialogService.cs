/*
 * Declares the dialogs and message boxes the presentation layer can request: setting, password,
 * CSV and conversion screens, message boxes with no owner, a Window owner or a ViewModelBase
 * owner, the ShowG-numbered message variants, and file pickers. System.Windows and
 * System.Windows.Forms both define MessageBoxButton, MessageBoxImage and MessageBoxResult, so the
 * aliases bind those names to the WPF types. DialogResult still comes from Windows Forms.
 */
using System.Windows;
using System.Windows.Forms;
using Obtato.Seikyu.Presentation.Setting;
using Obtato.Seikyu.Presentation.ViewModels;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxImage = System.Windows.MessageBoxImage;
using MessageBoxResult = System.Windows.MessageBoxResult;

namespace Obtato.Seikyu.Presentation.Dialog
{
    /// <summary>
    /// メッセージボックスや各種ダイアログを表示するサービス。
    /// </summary>
    public partial interface IDialogService
    {
        /// <summary>設定画面を表示する。</summary>
        void ShowSettingPopup(SettingLoadType settingLoadType);

        /// <summary>パスワード変更画面を表示する。</summary>
        void ShowPasswordChange(ViewModelBase ownerViewModel);

        /// <summary>パスワード入力画面を表示し、入力されたパスワードを返す。</summary>
        string ShowPasswordInput(ViewModelBase ownerViewModel = null);

        /// <summary>CSV 取り込み画面を表示する。</summary>
        void ShowCsvImportPopup();

        /// <summary>変換中画面を表示する。</summary>
        void ShowConvertingDialog(ViewModelBase viewModel);

        /// <summary>
        /// Returns the MessageBoxResult of the button the user chose among those requested.
        /// </summary>
        MessageBoxResult Show(string messageBoxText, MessageBoxButton button, MessageBoxImage icon);

        MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon);

        /// <summary>
        /// The Window-owner forms take the owner first, the same parameter order as
        /// System.Windows.MessageBox.Show.
        /// </summary>
        MessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon);

        MessageBoxResult Show(Window owner, string messageBoxText, MessageBoxButton button, MessageBoxImage icon);

        /// <summary>
        /// These forms let a caller name its owner by view model instead of by window.
        /// </summary>
        MessageBoxResult Show(ViewModelBase owner, string messageBoxText, MessageBoxButton button, MessageBoxImage icon);

        MessageBoxResult Show(ViewModelBase owner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon);

        MessageBoxResult ShowG901(string deleteItem);

        MessageBoxResult ShowG902(string errorItem);

        MessageBoxResult ShowG902(string errorItem, string errorDetail);

        MessageBoxResult ShowG902(ViewModelBase owner, string errorItem);

        MessageBoxResult ShowG903(string errorItem, string errorDetail);

        MessageBoxResult ShowG903(ViewModelBase owner, string errorItem, string errorDetail);

        MessageBoxResult ShowG904(string errorDetail);

        MessageBoxResult ShowG906(string errorItem);

        MessageBoxResult ShowG907(string item);

        /// <summary>
        /// Both ShowG909 forms return text through name; the second also takes inputText.
        /// </summary>
        MessageBoxResult ShowG909(string item, out string name);

        MessageBoxResult ShowG909(string item, out string name, string inputText);

        /// <summary>
        /// Besides the result, this returns directoryName, fileName and isDBSEnable through out
        /// parameters, and takes defaultDirectoryName and defaultFileName as input.
        /// </summary>
        MessageBoxResult ShowG911(string item, string defaultDirectoryName, string defaultFileName, out string directoryName, out string fileName, out bool isDBSEnable);

        MessageBoxResult ShowG912(string item);

        MessageBoxResult ShowG913(string item);

        /// <summary>ファイルを開くダイアログを表示する。</summary>
        DialogResult ShowReferDialog(string fileName, string title, string defaultExt, string filter, ref string filePath);

        /// <summary>ファイルを保存するダイアログを表示する。</summary>
        DialogResult ShowSaveDialog(string title, string defaultExt, string filter, string initialDirectory, ref string fileName);

        /// <summary>読み取り専用の警告を表示する。</summary>
        void ShowReadOnlyWarning(ViewModelBase owner = null);

        /// <summary>動作確認対象外税率ダイアログを表示する。</summary>
        void ShowWarnTaxRateTypeDialog();

        /// <summary>共有ファイルの警告を表示する。</summary>
        MessageBoxResult ShowSharedFileWarning(string filePath);
    }
}
