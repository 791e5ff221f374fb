/*
 * Backs a modal window that reviews product unit-price changes and either saves the changed items
 * or exports all items to CSV. Save gathers items whose HasChange is true, runs the update through
 * a delegate's BeginInvoke, and opens a waiting dialog on the UI dispatcher unless that work is
 * already done; completion callbacks restore the cursor and close the dialog. While
 * IsEnableCommand is false, Alt+F4 is swallowed and closing is cancelled. Both paths pass their
 * list through ExistTaxExemptionIdWithValue, which clears the tax-inclusive price of tax-exempt
 * items.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Unity;
using Obtato.Seikyu.BizLogic;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.BizLogic.Data.DataSourceUtlities;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.DataManagement.Common;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.ViewModels;
using Obtato.Seikyu.PresentationCore.Commands;
using Properties = Obtato.Seikyu.Presentation.Properties;

namespace Obtato.Seikyu.Presentation.List.ProductList
{
    /// <summary>
    /// 商品単価一括変更画面ViewModel
    /// </summary>
    public class ProductUnitUpdateReconfirmViewModel : ViewModelBaseEX
    {
        /// <summary>CSVファイル名</summary>
        private const string PRODUCT_UNIT_UPDATE_CSV = "商品単価一括変更.csv";

        #region プロパティの通知

        /// <summary>IsEnableCommandプロパティが変更された通知イベント引数</summary>
        private static PropertyChangedEventArgs _isEnableCommandChangedEventArgs =
            ObservableHelper.CreateArgs<ProductUnitUpdateReconfirmViewModel>(
                x => x.IsEnableCommand);

        #endregion

        #region --- DIコンテナに登録したサービスクラスを注入 ---

        /// <summary>マネージドオブジェクトコンテナ</summary>
        [Dependency]
        public IUnityContainer Container { get; set; }

        /// <summary>カーソル管理クラス</summary>
        [Dependency]
        public ICursorManager CursorManager { get; set; }

        /// <summary>レジストリサービス</summary>
        [Dependency]
        public IRegistoryService RegistoryService { get; set; }

        /// <summary>ダイアログ表示サービス</summary>
        [Dependency]
        public IDialogService DialogService { get; set; }

        /// <summary>CSV出力サービス</summary>
        [Dependency]
        public ICsvService CsvService { get; set; }

        /// <summary>ファイルシステム操作サービス</summary>
        [Dependency]
        public IFileSystemService FileSystemService { get; set; }

        /// <summary>データ更新中ViewModel</summary>
        [Dependency]
        public WaitingViewModel WaitingViewModel { get; set; }
        
        #endregion

        #region --- プロパティ ---
        
        /// <summary>ウィンドウのタイトル文字列</summary>
        public string WindowTitle { get; private set; }

        /// <summary>登録済み商品一覧プロパティ</summary>
        public IEnumerable<ProductUnitUpdateReconfirmViewProductItem> ProductItems { get; set; }

        /// <summary>データ更新(確定)コマンド</summary>
        public ICommand SaveCommand { get; private set; }

        /// <summary>CSVエクスポートコマンド</summary>
        public ICommand ExportCommand { get; private set; }

        /// <summary>
        /// Starts true, so commands, Alt+F4 and closing all work until Save begins.
        /// </summary>
        private bool _isEnableCommand = true;
        /// <summary>面が操作可能であるかを示す値を取得または設定する</summary>
        public bool IsEnableCommand
        {
            get
            {
                return _isEnableCommand;
            }
            set
            {
                // Every assignment raises the change event, even when the value is unchanged, and
                // it does so on whichever thread made the assignment.
                _isEnableCommand = value;

                NotifyPropertyChanged(_isEnableCommandChangedEventArgs);
            }
        }

        /// <summary>KeyDownコマンド</summary>
        public SimpleCommand<object, EventToCommandArgs> KeyDownCommand
        { get; private set; }

        /// <summary>ClosingCommand</summary>
        public SimpleCommand<object, EventToCommandArgs> ClosingCommand
        { get; private set; }


        #endregion

        #region --- コンストラクタ ---

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ProductUnitUpdateReconfirmViewModel()
        {
            // ウィンドウのタイトルを初期化
            WindowTitle = Properties.Resources.ApplicationName;

            // コマンドを初期化する
            this.SaveCommand = new SimpleCommand<object, object>(this.Save);
            this.ExportCommand = new SimpleCommand<object, object>(this.CsvExport);
            // KeyDown and Closing handlers receive the raw WPF event through EventToCommandArgs so
            // they can mark it handled or cancel it.
            this.KeyDownCommand = new SimpleCommand<object, EventToCommandArgs>(this.OnKeyDown);
            this.ClosingCommand = new SimpleCommand<object, EventToCommandArgs>(this.OnClosing);
        }

        #endregion

        #region --- コマンドメソッド ---

        /// <summary>
        /// データ更新(確定)ボタンのコマンドメソッド
        /// </summary>
        /// <param name="parameter"></param>
        private void Save(object parameter)
        {
            // 処理前のカーソルを取得
            CursorManager.Cursor = Cursors.Wait;

            // パフォーマンスログインフォメーション
            PerformanceLogger.StartTime("単価一括変更");

            //単価一括変更ボタン押下後、Disableにする
            IsEnableCommand = false;

            // 非同期処理が完了されたかを示す値
            bool asyncMethodFinished = false;

            // 更新対象の商品リストを取得する
            List<Product> targetProducts = (from p in this.ProductItems where p.HasChange() select p.CreateUpdatedProduct()).ToList();

            //非課税取引形態に値が設定されている場合
            if (ExistTaxExemptionIdWithValue(targetProducts))
            {
                //単価のデータを削除する旨をメッセージで表示し[OK]クリック後、次へ。
                DialogService.Show(string.Format(Properties.Resources.Message005_M004), MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }

            // 対象が存在する場合は非同期処理を実行する
            if (targetProducts.Any())
            {
                // The lambda captures targetProducts and asyncMethodFinished. The flag is set only
                // after SaveExecute returns, and SaveExecute catches its own exceptions, so the
                // flag is still set after a failed update.
                Action action = () =>
                {
                    // DBの更新処理を行う
                    this.SaveExecute(targetProducts);
                    // 完了フラグを true に設定する
                    asyncMethodFinished = true;
                };
                // Passing the delegate as state lets the callback end the call;
                // CallbackAfterUpdate closes the waiting dialog and restores the cursor even when
                // SaveExecute logged an error; the window then stays open with IsEnableCommand
                // set back to true.
                action.BeginInvoke(CallbackAfterUpdate, action);
            }
            else
            {
                // With nothing to save, the worker only re-enables the commands and stops the
                // timer, and CallbackWithoutUpdate then closes the waiting dialog and this window.
                Action action = () =>
                {
                    //処理に成功したので単価一括変更ボタンをenableに戻す
                    IsEnableCommand = true;
                    // 完了フラグを true に設定する
                    asyncMethodFinished = true;
                    // パフォーマンスログアウトフォメーション
                    PerformanceLogger.EndTime("単価一括変更");
                };
                // The delegate is passed as the state object, matching the update branch.
                action.BeginInvoke(CallbackWithoutUpdate, action);
            }

            // When there is no current Application, no waiting dialog is shown; the completion
            // callbacks skip their UI work in that case too.
            if (Application.Current != null)
            {
                var dispatcher = Application.Current.Dispatcher;
                // The check and the dialog run on the UI thread through Invoke. If the worker
                // finished before this point, no dialog is opened; otherwise the dialog is later
                // closed by CallbackAfterUpdate or CallbackWithoutUpdate.
                dispatcher.Invoke(() =>
                {
                    // The worker sets this flag on its own thread, so a quick worker can finish
                    // before this check runs.
                    if (asyncMethodFinished)
                    {
                        return;
                    }

                    //非同期処理がまだ終了していない場合は
                    //データ更新中ダイアログを出す
                    WaitingViewModel.ShowDialog(Properties.Resources.Message005_M003, this);
                });
            }
        }

        /// <summary>
        /// 保存処理を実行する
        /// </summary>
        /// <remarks>
        /// 別スレッドにて実行されるため、画面制御を行う処理は行わない。
        /// </remarks>
        /// <param name="targetProducts">更新対象の商品</param>
        private void SaveExecute(IEnumerable<Product> targetProducts)
        {
            try
            {
                // The DAO manager is resolved from the injected container on each save.
                IDaoManager manager = Container.Resolve<IDaoManager>();

                // All updates go through a single Transaction callback. An exception from any
                // Update reaches the catch below, and in that case the refresh message that closes
                // the window is not sent.
                manager.Transaction((factory) =>
                {
                    var dao = factory.GetDao<IProductDao>();
                    foreach (var item in targetProducts)
                    {
                        dao.Update(item);
                    }
                });

                // The close and re-enable are handed to the product list as a callback, so they
                // only run once that list has refreshed; on an exception the catch re-enables.
                Mediator.Instance.NotifyColleagues("RefreshProductMessageInSync", (Action)(() =>
                {
                    //処理に成功したので単価一括変更ボタンをenableに戻す
                    IsEnableCommand = true;
                    // モーダルウィンドウを閉じる
                    RaiseCloseRequest(true);
                    // パフォーマンスログアウトフォメーション
                    PerformanceLogger.EndTime("単価一括変更");
                }));
            }
            catch (Exception ex)
            {
                // 想定外エラーログ出力
                Logger.Error(ex, "非同期処理でエラーが発生しました。");
                // 操作を再度可能にする (エラーメッセージはデータアクセス層が表示済み)
                IsEnableCommand = true;
            }
        }

        /// <summary>
        /// 非同期処理終了後の処理
        /// </summary>
        /// <param name="ar">非同期処理</param>
        private void CallbackAfterUpdate(IAsyncResult ar)
        {
            // Runs on the worker thread when the action ends; all UI work is moved onto the
            // dispatcher.
            if (Application.Current != null)
            {
                var dispatcher = Application.Current.Dispatcher;
                // Unlike CallbackWithoutUpdate, this does not close the window. That close comes
                // from the action sent with RefreshProductMessageInSync, so after an error the
                // window stays open.
                dispatcher.Invoke((Action)(() =>
                {
                    // カーソルを処理前の状態に戻す
                    if (CursorManager.Cursor == Cursors.Wait)
                    {
                        // The previous cursor is restored only if the cursor still shows Wait.
                        CursorManager.Cursor = CursorManager.PrevCursor;
                    }

                    // 「データ更新中.....」ダイアログのクローズ
                    this.WaitingViewModel.RaiseCloseRequest(true);

                }));
            }
        }
        
        /// <summary>
        /// 非同期処理終了後に処理
        /// </summary>
        /// <param name="ar">非同期処理</param>
        private void CallbackWithoutUpdate(IAsyncResult ar)
        {
            if (Application.Current != null)
            {
                var dispatcher = Application.Current.Dispatcher;
                // With no update, the waiting dialog and then this window are closed here
                // directly.
                dispatcher.Invoke((Action)(() =>
                                               {
                                                   // カーソルを処理前の状態に戻す
                                                   if (CursorManager.Cursor == Cursors.Wait)
                                                   {
                                                       CursorManager.Cursor = CursorManager.PrevCursor;
                                                   }

                                                   // 「データ更新中.....」ダイアログのクローズ
                                                   this.WaitingViewModel.RaiseCloseRequest(true);

                                                   // モーダルウィンドウを閉じる
                                                   RaiseCloseRequest(true);
                                               }));
            }
        }

               /// <summary>
               /// Exports every item, changed or not, after a save dialog that opens in the last
               /// export folder stored in the registry.
               /// </summary>
               private void CsvExport(object parameter)
        {
            Logger.Info("単価一括変更用CSVエクスポート;");
            // レジストリからエクスポート先を取得する。
            string dir;
            try
            {
                dir = RegistoryService.ReadString(RegistoryKey.StateExchangePath);
            }
            catch // ディレクトリのアクセスに失敗したらデフォルト値
            {
                // If reading the registry throws, the key's default value is used as the folder.
                dir = RegistoryKey.StateExchangePath.Default.ToString();
            }

            // レジストリに登録したディレクトリにアクセスできなかったら、マイドキュメントを使う
            if (!FileSystemService.DirectoryExists(dir))
            {
                // If that folder does not exist, the user's Personal folder is used instead.
                dir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            // fileName is passed by ref. After OK it is treated as the chosen path, and that path
            // supplies both the folder written back to the registry and the CSV target.
            var fileName = PRODUCT_UNIT_UPDATE_CSV;

            // windowsの「名前を付けて保存」ダイアログを呼出し
            var dialogResult = DialogService.ShowSaveDialog(Properties.Resources.CsvSaveDialogTitle
                , Properties.Resources.CsvSaveDialogDefaultExtensions
                , Properties.Resources.CsvSaveDialogFilter
                , dir
                , ref fileName);

            // 「名前を付けて保存」でOKを押さなかった場合は、処理を行わない。
            if (dialogResult != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            // 処理前のカーソルを取得
            CursorManager.Cursor = Cursors.Wait;

            // CSV出力先のディレクトリをレジストリに保存する
            RegistoryService.TryWriteString(RegistoryKey.StateExchangePath, FileSystemService.GetDirectoryName(fileName));

            try
            {
                // パフォーマンスログインフォメーション
                PerformanceLogger.StartTime("単価一括変更用CSV出力");

                // Unlike Save, this takes every item and does not filter on HasChange.
                List<Product> products = (from p in this.ProductItems select p.CreateUpdatedProduct()).ToList();

                //非課税取引形態に値が設定されている場合
                if (ExistTaxExemptionIdWithValue( products))
                {
                    //単価のデータを削除する旨をメッセージで表示し[OK]クリック後、次へ。
                    DialogService.Show(string.Format(Properties.Resources.Message005_M004), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }

                // The list has already passed through ExistTaxExemptionIdWithValue, so tax-exempt
                // products are written with EachWithTax cleared.
                CsvService.OutputProductUnitUpdateCsv(fileName, products);

                // パフォーマンスログアウトフォメーション
                PerformanceLogger.EndTime("単価一括変更用CSV出力");

                // 相手方の商品一覧の画面に再検索メッセージを送る
                Mediator.Instance.NotifyColleagues("RefreshSelectedStatusMessage", (Action)null);

                // モーダルウィンドウを閉じる
                RaiseCloseRequest(true);
            }
            // CSVエクスポートの例外処理
            catch (Exception ex)
            {
                // A failure while building or writing the file is logged and shown in a dialog;
                // the window stays open because RaiseCloseRequest is skipped.
                Logger.Error(ex, Properties.Resources.Log_FileWriteError, ex.Message);
                DialogService.ShowG903(this, "CSVファイル", ex.Message);
            }
            finally
            {
                // カーソルを処理前の状態に戻す
                if (CursorManager.Cursor == Cursors.Wait)
                {
                    // This runs in finally, so the cursor is restored on both success and failure,
                    // but only if it still shows Wait.
                    CursorManager.Cursor = CursorManager.PrevCursor;
                }
            }
        }

        #endregion

        #region --- イベントハンドリング用メソッド ---

        /// <summary>
        /// 入力キー押下時の処理
        /// </summary>
        /// <param name="args">Key押下イベント引数</param>
        private void OnKeyDown(EventToCommandArgs args)
        {
            if (null == args || null == args.EventArgs)
            {
                return;
            }
            // Keys are only filtered while the window is busy; when IsEnableCommand is true every
            // key passes through.
            if (IsEnableCommand)
            {
                return;
            }

            var inputArgs = args.EventArgs as KeyEventArgs;
            if (null == inputArgs)
            {
                return;
            }
            // 【AltKey + F4キー】の場合は無効
            if (Keyboard.Modifiers == ModifierKeys.Alt && inputArgs.SystemKey == System.Windows.Input.Key.F4)
            {
                // Marking Alt+F4 as handled keeps the window open while an update is running.
                inputArgs.Handled = true;
            }
        }

        /// <summary>
        /// ウィンドウを閉じる時の処理.
        /// </summary>
        /// <param name="args">Cancel引数</param>
        private void OnClosing(EventToCommandArgs args)
        {
            // Closing is cancelled only while IsEnableCommand is false, which is from the start of
            // Save until an update path sets it back to true.
            if (IsEnableCommand)
            {
                return;
            }

            // Event arguments that are not CancelEventArgs are ignored.
            var cancelArgs = args.EventArgs as CancelEventArgs;
            if (null == cancelArgs)
            {
                return;
            }

            // ウィンドウが閉じることを未然に防ぐ
            cancelArgs.Cancel = true;
        }

        #endregion

        /// <summary>
        /// Besides reporting, this changes the products: each one whose TaxTypeID equals the
        /// tax-exempt type gets EachWithTax set to null. It returns true if at least one such
        /// product was found, and false for an empty list.
        /// </summary>
        private static bool ExistTaxExemptionIdWithValue(IEnumerable<Product> outputList)
        {
            bool rtn = false;
            // The method is static, so it resolves the tax utility from the global container
            // rather than the injected Container property.
            ITaxTypeUtility taxTypeUtility = UnitySingleton.Instance.Container.Resolve<ITaxTypeUtility>();

            foreach (Product item in outputList)
            {
                // The tax-exempt type is looked up again on every pass of the loop.
                if (item.TaxTypeID == taxTypeUtility.GetTaxExemptionTaxType().ID)
                {
                    item.EachWithTax = null;
                    rtn = true;
                }
            }
            return rtn;
        }

    }

}
