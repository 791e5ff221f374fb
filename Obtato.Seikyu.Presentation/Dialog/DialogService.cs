/*
 * Gathers the application's modal UI in one place: message boxes, dialogs resolved from the Unity
 * container and shown through IUIVisualizerService by view key, WPF windows created from a type,
 * WinForms file dialogs, and a history picker. Many methods wrap the blocking display in a pair of
 * "SetModalStateMessage" notifications through Mediator, true before and false after, so other
 * colleagues can track that a modal is open. Windows created from a type go through ShowDialog and
 * then CreateWindow, which sets the DataContext, finds the owner as the window whose DataContext
 * is the given owner view model, and ties the view model's CloseRequest and ActivateRequest events
 * to the window until it closes. The numbered ShowG9xx methods fill resource message templates
 * with string.Format and pass the text to a Show overload. ShowPasswordInput and ShowG911 post
 * their work to the application dispatcher at ApplicationIdle priority and wait for it, calling it
 * directly when the dispatcher cannot be read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Threading;
using Obtato.Seikyu.Presentation.Dialog;
using Unity;
using Obtato.Seikyu.Presentation.Setting;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.Presentation.CsvImport;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;
using Obtato.Seikyu.Model;
using System.Windows.Controls;
using Obtato.Seikyu.Presentation.ViewModels;
using Obtato.Seikyu.Presentation.FormList.History;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.BizLogic.Data.DataSourceUtlities;
using Obtato.Common;
using Obtato.Seikyu.Presentation.DataManagement.Common;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;

namespace Obtato.Seikyu.Presentation.Dialog
{
    /// <summary>
    /// ダイアログの表示を行います。
    /// </summary>
    public class DialogService : IDialogService
    {
        /// <summary>
        /// 設定ダイアログを表示する
        /// </summary>
        public void ShowSettingPopup(SettingLoadType settingLoadType)
        {
            // The modal flag is raised before any resolution; the normal path lowers it at the end
            // and the absorbed data-access failure lowers it before returning.
            Mediator.Instance.NotifyColleagues("SetModalStateMessage", true);
            try
            {
                // 指示通りウィンドウを作成してViewに渡す
                var vm = UnitySingleton.Instance.Container.Resolve<SettingViewModel>();
                // Assigned after resolution and before ShowDialog, so the view model already
                // carries the load type when SettingView opens.
                vm.SettingLoadType = settingLoadType;
                var uiVisualizer = UnitySingleton.Instance.Container.Resolve<IUIVisualizerService>();
                var opeLogService = UnitySingleton.Instance.Container.Resolve<IOpeLogService>();
                // The log entry is written before the dialog opens, so it is recorded whether or
                // not the user goes on to confirm anything.
                opeLogService.WriteOpeLogByName(vm.DisplayName, 1);
                // Blocks until SettingView closes; the dialog result is ignored.
                uiVisualizer.ShowDialog("SettingView", vm);
            }
            catch (ResolutionFailedException exp)
            {
                // Only a resolution failure caused by a data-access error is absorbed; the method
                // then lowers the modal state and returns early. Any
                // other resolution failure is rethrown.
                if (exp.InnerException is Obtato.Seikyu.BizLogic.Data.DataSource.DataAccessException)
                {
                    Mediator.Instance.NotifyColleagues("SetModalStateMessage", false);
                    return;
                }
                throw;
            }
            // Reached only when the dialog opened and closed without an exception.
            Mediator.Instance.NotifyColleagues("SetModalStateMessage", false);
        }

        /// <summary>
        /// パスワード変更ダイアログ表示する
        /// </summary>
        public void ShowPasswordChange(ViewModelBase ownerViewModel)
        {
            // No modal-state notification is sent here; the window is created from
            // PasswordChangeView and owned by the window whose DataContext is ownerViewModel, if
            // one exists.
            var vm = UnitySingleton.Instance.Container.Resolve<PasswordChangeViewModel>();
            ShowDialog(typeof(PasswordChangeView), vm, ownerViewModel);
        }

        /// <summary>
        /// パスワードの入力を受け付けるダイアログを表示する
        /// </summary>
        public string ShowPasswordInput(ViewModelBase ownerViewModel = null)
        {
            // Resolved outside the delegate so the same instance is shown and then read for
            // Password after it closes.
            var viewModel = UnitySingleton.Instance.Container.Resolve<PasswordInputViewModel>();

            // Wrapping the work in a delegate lets it be posted to the dispatcher or run directly
            // below with the same behaviour; it returns whatever Password holds after the dialog
            // closes.
            Func<string> action = () =>
            {
                // Tested before the fallback below, so the modal flag is raised here only when the
                // caller supplied an owner.
                if (ownerViewModel != null) Mediator.Instance.NotifyColleagues("SetModalStateMessage", true);

                // オーナーがなければ、メインウィンドウ
                if (ownerViewModel == null) ownerViewModel = Application.Current.MainWindow.DataContext as ViewModelBaseEX;

                // Cursor is cleared to null while the password dialog is open and restored from
                // PrevCursor in the finally block, even if ShowDialog throws.
                var cursorManager = UnitySingleton.Instance.Container.Resolve<ICursorManager>();
                cursorManager.Cursor = null;
                try
                {
                    ShowDialog(typeof(PasswordInputDialog), viewModel, ownerViewModel);
                }
                finally
                {
                    cursorManager.Cursor = cursorManager.PrevCursor;
                }

                if (ownerViewModel != null) Mediator.Instance.NotifyColleagues("SetModalStateMessage", false);
                // Read after the dialog closes; the value is returned whether the user confirmed
                // or cancelled, so callers get whatever the view model holds.
                return viewModel.Password;
            };

            // もしアプリケーションが終了する途中なら、例外が発生するため、素直に呼び出す
            Dispatcher dispathcer = null;
            // If Application.Current is null the member access throws NullReferenceException; the
            // empty catch absorbs that and any shutdown error, leaving the dispatcher null so the
            // direct call path is taken.
            try
            {
                dispathcer = Application.Current.Dispatcher;
            }
            catch { }

            if (dispathcer != null)
            {
                // ApplicationIdle queues the delegate behind pending higher-priority work; Wait
                // blocks until it has run, and Result carries the delegate's string return, cast
                // back from object.
                var operation = dispathcer.BeginInvoke(action, DispatcherPriority.ApplicationIdle);
                operation.Wait();
                return (string)operation.Result;
            }
            else
                return action();
        }

        /// <summary>
        /// CSV取込ポップアップを開く
        /// </summary>
        public void ShowCsvImportPopup()
        {
            // The flag is raised before the view model is resolved, so a failure in resolution or
            // logging leaves before the false notification below.
            Mediator.Instance.NotifyColleagues("SetModalStateMessage", true);
            var vm = UnitySingleton.Instance.Container.Resolve<CsvImportPopupViewModel>();
            var uiVisualizer = UnitySingleton.Instance.Container.Resolve<IUIVisualizerService>();
            var opeLogService = UnitySingleton.Instance.Container.Resolve<IOpeLogService>();
            // The operation log is written by menu item type Page9 rather than by display name,
            // before the popup opens.
            opeLogService.WriteOpeLogByMenuItemType(MenuItemType.Page9, 1, false);
            uiVisualizer.ShowDialog("CsvImportPopupView", vm);
            Mediator.Instance.NotifyColleagues("SetModalStateMessage", false);
        }

        /// <summary>
        /// 通信用ダイアログを表示する
        /// </summary>
        /// <param name="viewModel"></param>
        public void ShowConvertingDialog(ViewModelBase viewModel)
        {
            // The null check comes before the modal notification, so a rejected call never raises
            // the flag.
            if (viewModel == null) throw new ArgumentNullException("viewModel");

            Mediator.Instance.NotifyColleagues("SetModalStateMessage", true);
            var uiVisualizer = UnitySingleton.Instance.Container.Resolve<IUIVisualizerService>();
            // The caller's view model becomes the ConvertingDialog's data context and this call
            // blocks until the dialog closes.
            uiVisualizer.ShowDialog("ConvertingDialog", viewModel);
        }

        /// <summary>
        /// 処理中しばらくお待ちくださいダイアログを表示する
        /// </summary>
        /// <param name="viewModel">処理中しばらくお待ちくださいダイアログのビューモデル</param>
        /// <param name="ownerViewModel">オーナーである処理中しばらくお待ちくださいダイアログのビューモデル</param>
        public void ShowWaitingDialog(WaitingViewModel viewModel, ViewModelBaseEX ownerViewModel = null)
        {
            // With no owner given, the main window's view model becomes the owner; the
            // Application.Current check avoids a NullReferenceException when no WPF application is
            // running.
            if (ownerViewModel == null && Application.Current != null)
                ownerViewModel = Application.Current.MainWindow.DataContext as ViewModelBaseEX;
            // No modal-state notification is sent here; WaitingDialog is shown modally through the
            // private ShowDialog.
            ShowDialog(typeof(WaitingDialog), viewModel, ownerViewModel);
        }

        /// <summary>
        /// メッセージボックスを表示する
        /// </summary>
        /// <param name="messageBoxText"></param>
        /// <param name="button"></param>
        /// <param name="icon"></param>
        /// <returns></returns>
        public MessageBoxResult Show(string messageBoxText, MessageBoxButton button, MessageBoxImage icon)
        {
            // The caption is always the application name from resources; the flag pair surrounds
            // the blocking MessageBox.Show call.
            Mediator.Instance.NotifyColleagues("SetModalStateMessage", true);
            var result = MessageBox.Show(messageBoxText, Obtato.Seikyu.Presentation.Properties.Resources.ApplicationName, button, icon);
            Mediator.Instance.NotifyColleagues("SetModalStateMessage", false);
            return result;
        }

        /// <summary>
        /// メッセージボックスを表示する
        /// </summary>
        /// <param name="messageBoxText"></param>
        /// <param name="caption"></param>
        /// <param name="button"></param>
        /// <param name="icon"></param>
        /// <returns></returns>
        public MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            // Same pattern as the overload above but with a caller-chosen caption.
            Mediator.Instance.NotifyColleagues("SetModalStateMessage", true);
            var result = MessageBox.Show(messageBoxText, caption, button, icon);
            Mediator.Instance.NotifyColleagues("SetModalStateMessage", false);
            return result;
        }

        /// <summary>
        /// メッセージボックスを表示する
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="messageBoxText"></param>
        /// <param name="caption"></param>
        /// <param name="button"></param>
        /// <param name="icon"></param>
        /// <returns></returns>
        public MessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            // A null owner falls back to the ownerless overload, which sends its own modal
            // notifications and disables no windows.
            if (owner == null) return Show(messageBoxText, caption, button, icon);

            // 閉じる時にメッセージボックスがあると無効になっている親ウィンドウが閉じれずにアプリケーションが落ちる現象を抑止するために同期をとる
            CancelEventHandler handler = (s, e) => { e.Cancel = true; };

            // Maps each guarded window to its IsEnabled value from before the message box, so the
            // finally block can put each back as it was.
            var enableList = new Dictionary<Window, bool>();
            try
            {
                // オーナー以外の有効なウィンドウの有効状態を保存し、無効にする
                foreach (var win in Application.Current.Windows.Cast<Window>())
                {
                    if (win != owner)
                    {
                        enableList.Add(win, win.IsEnabled);
                        win.IsEnabled = false;
                        win.Closing += handler;
                    }
                }
                Mediator.Instance.NotifyColleagues("SetModalStateMessage", true);
                // Passing the owner makes the message box modal to that window.
                var result = MessageBox.Show(owner, messageBoxText, caption, button, icon);
                Mediator.Instance.NotifyColleagues("SetModalStateMessage", false);
                return result;
            }
            finally
            {
                // 処理中に閉じられてなかったら、有効だったウィンドウを有効に戻す
                foreach (var win in Application.Current.Windows.Cast<Window>())
                    if (win != owner && enableList.ContainsKey(win))
                    {
                        win.IsEnabled = enableList[win];
                        win.Closing -= handler;
                    }
            }
        }

        /// <summary>
        /// メッセージボックスを表示する
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="messageBoxText"></param>
        /// <param name="button"></param>
        /// <param name="icon"></param>
        /// <returns></returns>
        public MessageBoxResult Show(Window owner, string messageBoxText, MessageBoxButton button, MessageBoxImage icon)
        {
            // タイトルはアプリケーション名とする
            return Show(owner, messageBoxText, Obtato.Seikyu.Presentation.Properties.Resources.ApplicationName, button, icon);
        }

        /// <summary>
        /// メッセージボックスを表示する
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="messageBoxText"></param>
        /// <param name="button"></param>
        /// <param name="icon"></param>
        /// <returns></returns>
        public MessageBoxResult Show(ViewModelBase owner, string messageBoxText, MessageBoxButton button, MessageBoxImage icon)
        {
            // タイトルはアプリケーション名とする
            return Show(owner, messageBoxText, Obtato.Seikyu.Presentation.Properties.Resources.ApplicationName, button, icon);
        }

        /// <summary>
        /// メッセージボックスを表示する
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="messageBoxText"></param>
        /// <param name="caption"></param>
        /// <param name="button"></param>
        /// <param name="icon"></param>
        /// <returns></returns>
        public MessageBoxResult Show(ViewModelBase owner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            // Finds the first window whose DataContext is the owner by reference equality; a null
            // owner could match a window with no DataContext, which is why the next line also
            // tests owner itself.
            var win = Application.Current.Windows.Cast<Window>().AsEnumerable().FirstOrDefault(x => x.DataContext == owner);

            // Unlike the Window overload, this path sends no modal notifications and disables no
            // other windows; without a matching window the box has no owner.
            if (win == null || owner == null)
                return MessageBox.Show(messageBoxText, caption, button, icon);
            return MessageBox.Show(win, messageBoxText, caption, button, icon);
        }

        /// <summary>
        /// 「<指定項目>を削除しますか?」メッセージボックスを表示する。
        /// </summary>
        /// <param name="deleteItem">削除項目</param>
        /// <returns>選択結果</returns>
        public MessageBoxResult ShowG901(string deleteItem)
        {
            // The item fills placeholder {0} of the M901 template; Yes/No with a question icon.
            var message = string.Format(Obtato.Seikyu.Presentation.Properties.Resources.Message001_M901, deleteItem);
            return Show(message, MessageBoxButton.YesNo, MessageBoxImage.Question);
        }

        /// <summary>
        /// 「データベースへの接続に失敗しました。」メッセージボックスを表示する。
        /// </summary>
        /// <returns>選択結果</returns>
        public MessageBoxResult ShowG902(string errorItem)
        {
            // Uses the same template as the two-argument overload, passing string.Empty as the
            // second argument so its second placeholder is filled with nothing.
            var message = string.Format(Obtato.Seikyu.Presentation.Properties.Resources.Message001_M902, errorItem, string.Empty);
            return Show(message, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// 「<対象項目><詳細メッセージ>」メッセージボックスを表示する。
        /// </summary>
        /// <returns>選択結果</returns>
        public MessageBoxResult ShowG902(string errorItem, string errorDetail)
        {
            var message = string.Format(Obtato.Seikyu.Presentation.Properties.Resources.Message001_M902, errorItem, errorDetail);
            return Show(message, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// 「<対象項目><詳細メッセージ>\r\n<回避手段>」メッセージボックスを表示する。
        /// </summary>
        /// <returns>選択結果</returns>
        public MessageBoxResult ShowG902(string errorItem, string errorDetail, string workaround)
        {
            // NewLine and "{2}" are appended to the template before formatting, so the workaround
            // is placed on its own line after the template's text.
            var message = string.Format(Properties.Resources.Message001_M902 + Environment.NewLine + "{2}", errorItem, errorDetail, workaround);
            return Show(message, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// 指定した親ウィンドウで、「データベースへの接続に失敗しました。」メッセージボックスを表示する。
        /// </summary>
        /// <param name="owner">所有するビュー</param>
        /// <returns>選択結果</returns>
        public MessageBoxResult ShowG902(ViewModelBase owner, string errorItem)
        {
            // Routed through the ViewModelBase overload, so the box is parented to the owner's
            // window when a window with that DataContext exists.
            var message = string.Format(Obtato.Seikyu.Presentation.Properties.Resources.Message001_M902, errorItem, string.Empty);
            return Show(owner, message, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// 指定した親ウィンドウで、「<対象項目><詳細メッセージ>」メッセージボックスを表示する。
        /// </summary>
        /// <param name="owner">所有するビュー</param>
        /// <returns>選択結果</returns>
        public MessageBoxResult ShowG902(ViewModelBase owner, string errorItem, string errorDetail)
        {
            // Same routing as above with the detail filling the second placeholder.
            var message = string.Format(Obtato.Seikyu.Presentation.Properties.Resources.Message001_M902, errorItem, errorDetail);
            return Show(owner, message, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// 「<対象項目>を書き込めませんでした。<詳細メッセージ>」メッセージボックスを表示する。
        /// </summary>
        /// <returns>選択結果</returns>
        public MessageBoxResult ShowG903(string errorItem, string errorDetail)
        {
            // The M903 template takes the item and the detail as its two arguments.
            var message = string.Format(Obtato.Seikyu.Presentation.Properties.Resources.Message001_M903, errorItem, errorDetail);
            return Show(message, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// 指定した親ウィンドウで、「<対象項目>を書き込めませんでした。<詳細メッセージ>」メッセージボックスを表示する。
        /// </summary>
        /// <param name="owner">所有するビュー</param>
        /// <returns>選択結果</returns>
        public MessageBoxResult ShowG903(ViewModelBase owner, string errorItem, string errorDetail)
        {
            // Owner variant of the M903 message, routed through the ViewModelBase overload.
            var message = string.Format(Obtato.Seikyu.Presentation.Properties.Resources.Message001_M903, errorItem, errorDetail);
            return Show(owner, message, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// 「<詳細メッセージ>」メッセージボックスを表示する。
        /// </summary>
        /// <returns>選択結果</returns>
        public MessageBoxResult ShowG904(string errorDetail)
        {
            // The detail is the only format argument to the M904 template.
            string message = string.Format(Obtato.Seikyu.Presentation.Properties.Resources.Message001_M904, errorDetail);
            return Show(message, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// 「<対象項目>の新規作成に失敗しました。\r\n新規作成を行ってください」メッセージボックスを表示する
        /// </summary>
        /// <returns>選択結果</returns>
        public MessageBoxResult ShowG905(string errorItem)
        {
            // Concatenation happens before Format, so the M902 placeholders are filled and the
            // create-new text follows on a new line; the detail is passed as string.Empty.
            string message = string.Format(Obtato.Seikyu.Presentation.Properties.Resources.Message001_M902
                + Environment.NewLine
                + Obtato.Seikyu.Presentation.Properties.Resources.AdditionalMessage_CreateNew, errorItem, string.Empty);
            return Show(message, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// 「<対象項目><詳細メッセージ>\r\n新規作成を行ってください」メッセージボックスを表示する
        /// </summary>
        /// <returns>選択結果</returns>
        public MessageBoxResult ShowG905(string errorItem, string errorDetail)
        {
            // As above with a caller-supplied detail in the second placeholder.
            string message = string.Format(Obtato.Seikyu.Presentation.Properties.Resources.Message001_M902
                + Environment.NewLine
                + Obtato.Seikyu.Presentation.Properties.Resources.AdditionalMessage_CreateNew, errorItem, errorDetail);
            return Show(message, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// 「<対象項目><詳細メッセージ>\r\n<回避手段>\r\n新規作成を行ってください」メッセージボックスを表示する
        /// </summary>
        /// <returns>選択結果</returns>
        public MessageBoxResult ShowG905(string errorItem, string errorDetail, string workaround)
        {
            // The resulting order is template, newline, workaround as {2}, newline, create-new
            // text.
            string message = string.Format(Obtato.Seikyu.Presentation.Properties.Resources.Message001_M902
                + Environment.NewLine
                + "{2}"
                + Environment.NewLine
                + Obtato.Seikyu.Presentation.Properties.Resources.AdditionalMessage_CreateNew, errorItem, errorDetail, workaround);
            return Show(message, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// 「<対象項目>を入力してください。」メッセージボックスを表示する
        /// </summary>
        /// <returns>選択結果</returns>
        public MessageBoxResult ShowG906(string errorItem)
        {
            // Item fills the M906 template, shown with OK and an error icon.
            var message = string.Format(Obtato.Seikyu.Presentation.Properties.Resources.Message001_M906, errorItem);
            return Show(message, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// 「<対象項目>を編集中です。\r\n変更を保存しますか?」メッセージボックスを表示する
        /// </summary>
        /// <returns>選択結果</returns>
        public MessageBoxResult ShowG907(string item)
        {
            // Yes/No/Cancel gives the caller three results to handle.
            var message = string.Format(Obtato.Seikyu.Presentation.Properties.Resources.Message001_M907, item);
            return Show(message, MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
        }

        /// <summary>
        /// 「<対象項目>の<実行内容>に失敗しました。」メッセージボックスを表示する。
        /// </summary>
        /// <returns>選択結果</returns>
        public MessageBoxResult ShowG908(string errorItem, string errorDetail)
        {
            // Item and detail are the two arguments of the M908 template.
            var message = string.Format(Obtato.Seikyu.Presentation.Properties.Resources.Message001_M908, errorItem, errorDetail);
            return Show(message, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// <see cref="ShowG909(string item, out string name, string inputText = "")"/>
        /// </summary>
        /// <returns></returns>
        public MessageBoxResult ShowG909(string item, out string name)
        {
            // Forwards with an empty prefilled input.
            return ShowG909(item, out name, string.Empty);
        }

        /// <summary>
        /// 「<対象項目>の名称を入力ダイアログを表示する。
        /// </summary>
        /// <param name="item">対象項目</param>
        /// <param name="name">入力された文字列</param>
        /// <param name="inputText">入力欄に表示する文字列。省略した場合は空文字列が入る。</param>
        /// <returns></returns>
        public MessageBoxResult ShowG909(string item, out string name, string inputText)
        {
            // Preset so name is empty on every non-OK outcome.
            name = string.Empty;
            var viewModel = UnitySingleton.Instance.Container.Resolve<NameInputViewModel>();
            // The dialog's label text reuses the M906 template that ShowG906 shows, filled with
            // the item.
            viewModel.Item = string.Format(Properties.Resources.Message001_M906, item);
            viewModel.InputText = inputText;

            var uiVisualizer = UnitySingleton.Instance.Container.Resolve<IUIVisualizerService>();
            Mediator.Instance.NotifyColleagues("SetModalStateMessage", true);
            // ShowDialog returns bool?; only true counts as OK, while false and null both give
            // Cancel and leave name empty.
            var result = uiVisualizer.ShowDialog("NameInputDialog", viewModel);
            Mediator.Instance.NotifyColleagues("SetModalStateMessage", false);
            if (result == true)
            {
                name = viewModel.InputText;
                return MessageBoxResult.OK;
            }
            return MessageBoxResult.Cancel;
        }

        /// <summary>
        /// フォルダパスとファイル名を入力するダイアログを表示する。
        /// </summary>
        /// <param name="item"></param>
        /// <param name="defaultDirectoryName"></param>
        /// <param name="defaultFileName"></param>
        /// <param name="directoryName"></param>
        /// <param name="fileName"></param>
        /// <param name="isDBSEnable"></param>
        /// <returns></returns>
        public MessageBoxResult ShowG911(string item
            , string defaultDirectoryName
            , string defaultFileName
            , out string directoryName
            , out string fileName
            , out bool isDBSEnable)
        {
            // All out values are preset so they are defined on the cancel path.
            directoryName = string.Empty;
            fileName = string.Empty;
            isDBSEnable = false;

            var model = UnitySingleton.Instance.Container.Resolve<FileSelectViewModel>();
            // Initialisation runs first and the caller's item and defaults are assigned over it
            // afterwards.
            model.InitialiseProperties();
            model.Item = item;
            model.FileName = defaultFileName;
            model.DirectoryName = defaultDirectoryName;

            var service = UnitySingleton.Instance.Container.Resolve<IUIVisualizerService>();

            // Closing中ではない場合は同期で実行してShowError5系が実行できるようにする

            // ReSharper disable SuggestUseVarKeywordEvident
            bool isOnWindowClosingState = false;
            // ReSharper restore SuggestUseVarKeywordEvident
            Mediator.Instance.NotifyColleagues("RequireOnWindowClosingStatusMessage", new Action<bool>(b => isOnWindowClosingState = b));

            // The modal notifications live inside the delegate so they are sent on whichever
            // thread ends up running it.
            Func<bool?> action = () =>
            {
                Mediator.Instance.NotifyColleagues("SetModalStateMessage", true);
                var result = service.ShowDialog("FileSelectDialog", model);
                Mediator.Instance.NotifyColleagues("SetModalStateMessage", false);
                return result;
            };

            // もしアプリケーションが終了する途中なら、例外が発生するため、素直に呼び出す
            Dispatcher dispathcer = null;
            try
            {
                // A null Application.Current throws here and is absorbed like a shutdown error,
                // leaving the dispatcher null.
                dispathcer = Application.Current.Dispatcher;
            }
            catch { }

            bool? ret;
            // The dispatcher is used only when no window is closing and a dispatcher was obtained;
            // for example, a closing state of true or a null dispatcher both lead to the direct
            // call.
            if (!isOnWindowClosingState && dispathcer != null)
            {
                var operation = dispathcer.BeginInvoke(action, DispatcherPriority.ApplicationIdle);
                operation.Wait();
                // DispatcherOperation.Result is typed object, so it is cast back to the delegate's
                // bool?.
                ret = (bool?)operation.Result;
            }
            else
            {
                ret = action();
            }

            // On OK the directory, file name and flag are all copied from the model.
            if (ret == true)
            {
                directoryName = model.DirectoryName;
                fileName = model.FileName;
                isDBSEnable = model.IsDBSEnable;
                return System.Windows.MessageBoxResult.OK;
            }

            // On cancel or a null result the paths stay empty but isDBSEnable still reports the
            // model's current value.
            isDBSEnable = model.IsDBSEnable;
            return System.Windows.MessageBoxResult.Cancel;
        }

        /// <summary>
        /// 「<対象項目>」の情報メッセージボックスを表示する。
        /// </summary>
        /// <returns>選択結果</returns>
        public MessageBoxResult ShowG912(string item)
        {
            // Item fills M912, shown with an information icon.
            var message = string.Format(Obtato.Seikyu.Presentation.Properties.Resources.Message001_M912, item);
            return Show(message, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// 「新規の<対象項目>で登録しますか?」メッセージボックスを表示する。
        /// </summary>
        /// <returns>選択結果</returns>
        public MessageBoxResult ShowG913(string item)
        {
            // Item fills M913, shown as a Yes/No question.
            var message = string.Format(Obtato.Seikyu.Presentation.Properties.Resources.Message001_M913, item);
            return Show(message, MessageBoxButton.YesNo, MessageBoxImage.Question);
        }

        /// <summary>
        /// ファイル選択ダイアログを表示する
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="title"></param>
        /// <param name="defaultExt"></param>
        /// <param name="filter"></param>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public DialogResult ShowReferDialog(string fileName, string title, string defaultExt, string filter, ref string filePath)
        {
            // Preset to None and replaced by the dialog's result.
            DialogResult result = DialogResult.None;

            // OpenFileDialogをインスタンス化する
            using (var openFileDialog = new OpenFileDialog())
            {
                openFileDialog.FileName = fileName;
                // filePath is used as the starting directory on the way in and receives the chosen
                // file name on the way out.
                openFileDialog.InitialDirectory = filePath;
                openFileDialog.Filter = filter;
                openFileDialog.DefaultExt = defaultExt;
                openFileDialog.Title = title;

                // Blocks until the WinForms dialog closes.
                result = openFileDialog.ShowDialog();

                // Assigned after the dialog closes whatever the result, so callers need the
                // returned DialogResult to tell a selection from a cancel.
                filePath = openFileDialog.FileName;
            }
            return result;
        }

        /// <summary>
        /// 「ファイルに名前を付けて保存」ダイアログを表示する
        /// </summary>
        /// <param name="title"></param>
        /// <param name="defaultExt"></param>
        /// <param name="filter"></param>
        /// <param name="initialDirectory"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public DialogResult ShowSaveDialog(string title, string defaultExt, string filter, string initialDirectory, ref string fileName)
        {
            DialogResult result = DialogResult.None;

            // SaveFileDialogをインスタンス化する
            using (var saveFileDialog = new SaveFileDialog())
            {
                // fileName works both ways here: it supplies the suggested name and receives the
                // chosen full name afterwards.
                saveFileDialog.FileName = fileName;
                saveFileDialog.InitialDirectory = initialDirectory;
                saveFileDialog.Filter = filter;
                saveFileDialog.DefaultExt = defaultExt;
                saveFileDialog.Title = title;

                result = saveFileDialog.ShowDialog();

                // Assigned after the dialog closes whatever the result; the using block then
                // disposes the dialog.
                fileName = saveFileDialog.FileName;
            }

            return result;
        }

        /// <summary>
        /// 履歴ダイアログを表示し、指定されたIDの帳票の履歴を取得する
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public FormBase ShowFormHistoryDialog(Guid id)
        {
            // Raised before Initialise so loading the history happens under the modal flag; the
            // finally block lowers it on every exit path.
            Mediator.Instance.NotifyColleagues("SetModalStateMessage", true);
            bool? result = null;

            var vm = UnitySingleton.Instance.Container.Resolve<FormHistoryViewModel>();
            try
            {
                // Loading history for the id can throw DataAccessException, which skips the dialog
                // entirely.
                vm.Initialise(id);

                var service = UnitySingleton.Instance.Container.Resolve<IUIVisualizerService>();
                result = service.ShowDialog("FormHistoryDialog", vm);
            }
            catch (Obtato.Seikyu.BizLogic.Data.DataSource.DataAccessException)
            {
            }
            finally
            {
                Mediator.Instance.NotifyColleagues("SetModalStateMessage", false);
            }

            // Only an explicit true leads to loading the selected form.
            if (result == true)
            {
                // The selected entry's ID is used to fetch the past form through IFormBaseUtility,
                // outside the modal flag pair.
                var selectedItem = vm.GetSelectedItem().Item;

                // 過去データを戻す
                var formFactory = UnitySingleton.Instance.Container.Resolve<IFormBaseUtility>();
                var originalForm = formFactory.GetFormHistory(selectedItem.ID);
                return originalForm;
            }
            return null;
        }

        /// <summary>
        /// DBSサービスを取得または設定する
        /// </summary>
        [Dependency]
        public IDBSService DBSService { get; set; }

        /// <summary>
        /// 操作不能の警告画面(DBSエラー)を開き閉じます。
        /// </summary>
        public void ShowReadOnlyWarning(ViewModelBase owner = null)
        {
            // Same DataContext lookup by reference as Show(ViewModelBase, ...); a null owner could
            // match a window without a DataContext, hence the owner check below.
            var win = Application.Current.Windows.Cast<Window>().AsEnumerable().FirstOrDefault(x => x.DataContext == owner);

            // Without a matching window the warning is shown without a parent and wrapped in the
            // modal flag pair.
            if (win == null || owner == null)
            {
                Mediator.Instance.NotifyColleagues("SetModalStateMessage", true);
                DBSService.ShowReadOnlyWarning(string.Empty);
                Mediator.Instance.NotifyColleagues("SetModalStateMessage", false);

                return;
            }
            // With a matching window the warning is parented to it and no modal notifications are
            // sent.
            DBSService.ShowReadOnlyWarning(win, string.Empty);
        }

        /// <summary>
        /// 動作確認対象外税率ダイアログを表示します。
        /// </summary>
        public void ShowWarnTaxRateTypeDialog()
        {
            // Resolved before the flag is raised, so a resolution failure leaves the flag
            // untouched.
            var viewModel = UnitySingleton.Instance.Container.Resolve<WarnTaxRateTypeViewModel>();

            var uiVisualizer = UnitySingleton.Instance.Container.Resolve<IUIVisualizerService>();
            // The flag pair surrounds the blocking dialog display; the dialog result is ignored.
            Mediator.Instance.NotifyColleagues("SetModalStateMessage", true);
            uiVisualizer.ShowDialog("WarnTaxRateTypeDialog", viewModel);
            Mediator.Instance.NotifyColleagues("SetModalStateMessage", false);
        }

        /// <summary>
        /// 「<共有ファイルパス>の共有ファイルを上書コピー対応しました。」をメッセージボックスを表示する。
        /// </summary>
        /// <returns>選択結果</returns>
        public MessageBoxResult ShowSharedFileWarning(string filePath)
        {
            // The file path fills the M925 template, shown as a warning.
            var message = string.Format(Obtato.Seikyu.Presentation.Properties.Resources.Message001_M925, filePath);
            return Show(message, MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        /// <summary>
        /// ダイアログを表示する
        /// </summary>
        /// <param name="winType"></param>
        /// <param name="dataContext"></param>
        /// <param name="ownerDataContext"></param>
        private bool? ShowDialog(Type winType, object dataContext, object ownerDataContext)
        {
            // Always created as a modal window with owner lookup enabled.
            var win = CreateWindow(winType, dataContext, true, ownerDataContext, true);
            if (win != null)
                return win.ShowDialog();
            // Returned only when CreateWindow gives back null.
            return false;
        }

        /// <summary>
        /// ビューモデルから紐づくウィンドウを取得する
        /// </summary>
        /// <param name="viewModel"></param>
        /// <returns></returns>
        private Window GetWindow(ViewModelBase viewModel)
        {
            // Returns null when no view model is given or no WPF application is running.
            if (viewModel != null && Application.Current != null)
            {
                // Linear scan returning the first window whose DataContext is reference-equal to
                // the view model, or null when none matches.
                foreach (var item in Application.Current.Windows)
                {
                    if (((Window)item).DataContext == viewModel)
                        return (Window)item;
                }
            }
            return null;
        }

        /// <summary>
        /// ウィンドウを表示する
        /// </summary>
        /// <param name="winType"></param>
        /// <param name="dataContext"></param>
        /// <param name="setOwner"></param>
        /// <param name="ownerDataContext"></param>
        /// <param name="isModal"></param>
        /// <returns></returns>
        private Window CreateWindow(Type winType, object dataContext, bool setOwner, object ownerDataContext, bool isModal)
        {
            // The type must be non-null and a Window subclass; Activator.CreateInstance needs a
            // public parameterless constructor.
            if (winType == null) throw new ArgumentNullException("winType");

            var win = Activator.CreateInstance(winType) as Window;
            // The as-cast yields null for a non-Window type, which is reported as
            // ArgumentException.
            if (win == null) throw new ArgumentException("winType");

            win.DataContext = dataContext;

            // Owner lookup stops at the first window whose DataContext matches; with no match
            // Owner stays unset and the window has no parent.
            if (setOwner && ownerDataContext != null && Application.Current != null)
            {
                foreach (var item in Application.Current.Windows)
                {
                    if (((Window)item).DataContext == ownerDataContext)
                    {
                        win.Owner = (Window)item;
                        break;
                    }
                }
            }

            // ウィンドウクローズ要求をバインド
            var bvm = dataContext as ViewModelBase;
            if (bvm != null)
            {
                EventHandler<CloseRequestEventArgs> CloseRequestHandler = null;

                if (isModal)
                {
                    // For a modal window, setting DialogResult closes it and becomes ShowDialog's
                    // return value, so the view model's e.Result reaches the caller as true, false
                    // or null.
                    CloseRequestHandler = (s, e) =>
                    {
                        try
                        {
                            win.DialogResult = e.Result;
                        }
                        catch (InvalidOperationException)
                        {
                            // invisibleでモーダルを開いて、あぼんすると、ここに来るので仕方なくダイレクトクローズ
                            win.Close();
                        }
                    };
                }
                else
                {
                    // A non-modal window has no DialogResult to report, so a close request simply
                    // closes it.
                    CloseRequestHandler = (s, e) => win.Close();
                }

                bvm.CloseRequest += CloseRequestHandler;

                // Lets the view model bring its window to the foreground by raising
                // ActivateRequest.
                EventHandler<EventArgs> ActivateRequestHandler = (s, e) => win.Activate();
                bvm.ActivateRequest += ActivateRequestHandler;
                // Both handlers are detached when the window closes, so a view model that outlives
                // the window no longer reaches it through these events.
                win.Closed += (s, e) =>  
                {
                    bvm.CloseRequest -= CloseRequestHandler;
                    bvm.ActivateRequest -= ActivateRequestHandler;

                };
            }
            // The window is returned unshown; ShowDialog above is what opens it.
            return win;
        }
    }
}
