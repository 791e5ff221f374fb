/*
 * Coordinates the user-facing data file operations: create, restore, switch, switch to a given
 * path, and backup. Each flow first broadcasts CleanupTabsMessage with a callback that colleagues
 * can invoke to cancel. Most flows then check that the current file has a data name, write an
 * operation log and show a modal dialog through DelayExecute. When a dialog returns true, the flow
 * broadcasts SetSafeMode false. The finally blocks broadcast InitializeMenuMessage so the business
 * menus are refreshed whatever the outcome. Dialog helpers wrap ShowDialog in SetModalStateMessage
 * true/false, and view models and services are resolved from the injected container on each call.
 */
namespace Obtato.Seikyu.Presentation.DataManagement
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Threading;
    using Unity;
    using Slf;
    using Obtato.Seikyu.BizLogic.Data.DataSource;
    using Obtato.Seikyu.BizLogic.Data.ServiceAgent;
    using Obtato.Seikyu.BizLogic.DI;
    using Obtato.Seikyu.Model;
    using Obtato.Seikyu.Presentation.Dialog;
    using Obtato.Seikyu.Presentation.MainWindow;
    using Properties;

    /// <summary>
    /// 事業所データの操作用のコントローラーです。
    /// </summary>
    public class DataManagementController
    {
        /// <summary>
        /// Used to resolve view models, dialog services and data access objects at the moment each
        /// operation needs them.
        /// </summary>
        private readonly IUnityContainer _container;

        /// <summary>
        /// <see cref="DataManagementController"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="container">Unity container</param>
        public DataManagementController(IUnityContainer container)
        {
            _container = container;
        }

        /// <summary>
        /// ファイルシステムサービスを取得または設定します。
        /// </summary>
        [Dependency]
        public IFileSystemService FileSystemService { get; set; }

        /// <summary>
        /// ロガーを取得または設定します。
        /// </summary>
        [Dependency]
        public ILogger Logger { get; set; }

        /// <summary>
        /// セーフモードか
        /// </summary>
        public bool IsSafeMode
        {
            get
            {
                // The main window view model is resolved on every read, so the value reflects the
                // current safe mode state.
                var mainVM = _container.Resolve<MainWindowViewModel>();
                return mainVM.IsSafeMode;
            }
        }

        /// <summary>
        /// 事業所データを新規で作成します。
        /// </summary>
        public void Create()
        {
            Logger.Info(Resources.Log_ShowCreateEnterpriseDataPopup);

            // A cancelled cleanup returns before the try block, so InitializeMenuMessage is not
            // sent in that case.
            if (!CleanUpTabs())
            {
                // タブが閉じられない(保存ダイアログでCancelされた？)
                return;
            }
            try
            {
                // データ名の登録をチェック
                if (!EnsureDataNameRegistered())
                {
                    return;
                }

                // 生成用のViewModelを作成
                var viewModel = _container.Resolve<CreateNewDataViewModel>();

                // 業務メニュー操作ログ
                var opeLogSrvice = UnitySingleton.Instance.Container.Resolve<IOpeLogService>();
                // The operation log is written before the dialog opens, so it is recorded even if
                // the user cancels.
                opeLogSrvice.WriteOpeLogByMenuItemType(MenuItemType.EnterpriseDataCreate, 1);

                // ポップアップ表示
                var result = DelayExecute(() => this.ShowInputDataNameViewDialog(viewModel));
                // Only a true dialog result changes safe mode; false or null leave it unchanged.
                if (result.HasValue && result.Value && result.HasValue)
                {
                    // [OK]押下
                    Mediator.Instance.NotifyColleagues("SetSafeMode", false);
                }
            }
            finally
            {
                // 業務メニュー活性制御
                Mediator.Instance.NotifyColleagues<object>("InitializeMenuMessage", null);
            }
        }

        /// <summary>
        /// 事業所データを復元します。
        /// </summary>
        public void Restore()
        {
            // Calls the main overload with no backup file and drops the returned result.
            Restore(null);
        }

        /// <summary>
        /// 事業所データを復元します。
        /// </summary>
        /// <param name="backupFile">バックアップファイルパス</param>
        /// <param name="suppressInitialize">後処理を抑止。</param>
        /// <returns>復元成功</returns>
        public RestoreResult Restore(string backupFile, bool suppressInitialize = false)
        {
            Logger.Info(Resources.Log_ShowRecoverEnterpriseDataPopup);

            // Unlike Create, a cancelled tab cleanup here still turns safe mode off and reports
            // TabClearCansel to the caller.
            if (!CleanUpTabs())
            {
                // タブが閉じられない(保存ダイアログでCancelされた？)
                Mediator.Instance.NotifyColleagues("SetSafeMode", false);
                return RestoreResult.TabClearCansel;
            }
            try
            {
                // データ名の登録をチェック
                if (System.IO.File.Exists(DataBaseEngine.CurrentDataSource) && (!EnsureDataNameRegistered(true)))
                {
                    return RestoreResult.Fail;
                }

                // 業務メニュー操作ログ
                var opeLogSrvice = UnitySingleton.Instance.Container.Resolve<IOpeLogService>();
                opeLogSrvice.WriteOpeLogByMenuItemType(MenuItemType.EnterpriseDataRestore, 1);

                // ポップアップ表示
                var result = DelayExecute(() => this.ShowRestoreDataViewDialog(backupFile));
                if (result.HasValue && result.Value && result.HasValue)
                {
                    // [OK]押下
                    Mediator.Instance.NotifyColleagues("SetSafeMode", false);
                    return RestoreResult.Success;
                }

                // Returned when the dialog was cancelled or gave null or false.
                return RestoreResult.Fail;
            }
            finally
            {
                // Callers that pass suppressInitialize=true take over refreshing the menus
                // themselves.
                if (!suppressInitialize)
                {
                    // 業務メニュー活性制御
                    Mediator.Instance.NotifyColleagues<object>("InitializeMenuMessage", null);
                }
            }
        }

        /// <summary>
        /// 事業所を切り替えます。
        /// </summary>
        public void Select()
        {
            // Follows the same order as Create: cleanup, name check, operation log, dialog, then
            // the safe mode change.
            Logger.Info(Resources.Log_ShowSelectEnterpriseDataPopup);

            if (!CleanUpTabs())
            {
                // タブが閉じられない(保存ダイアログでCancelされた？)
                return;
            }
            try
            {
                // データ名の登録をチェック
                if (!EnsureDataNameRegistered())
                {
                    return;
                }

                // 業務メニュー操作ログ
                var opeLogSrvice = UnitySingleton.Instance.Container.Resolve<IOpeLogService>();
                opeLogSrvice.WriteOpeLogByMenuItemType(MenuItemType.EnterpriseDataSelect, 1);

                // ポップアップ表示
                var result = DelayExecute(this.ShowSelectDataViewDialog);

                if (result.HasValue && result.Value && result.HasValue)
                {
                    // [OK]押下
                    Mediator.Instance.NotifyColleagues("SetSafeMode", false);
                }
            }
            finally
            {
                // 業務メニュー活性制御
                Mediator.Instance.NotifyColleagues<object>("InitializeMenuMessage", null);
            }
        }

        /// <summary>
        /// 事業所データを切り替えます。
        /// </summary>
        public bool ExecuteSelect(string dataFile)
        {
            // Switches to a known file without showing the selection dialog. It drives
            // SelectDataViewModel directly instead.
            if (!CleanUpTabs())
            {
                // タブが閉じられない(保存ダイアログでCancelされた？)
                Mediator.Instance.NotifyColleagues("SetSafeMode", false);
                return false;
            }
            try
            {
                var selectDataViewModel = _container.Resolve<SelectDataViewModel>();
                // Runs the loaded command and the data-kind handler so the enterprise list is
                // filled just as if the view had opened.
                selectDataViewModel.LoadedCommand.Execute(null);
                selectDataViewModel.DataKindSelectionChanged();

                var directoryName = FileSystemService.GetDirectoryName(dataFile);
                var enterpriseName = FileSystemService.GetFileNameWithoutExtension(dataFile);
                // All entries are deselected first so that only the target entry is selected when
                // Execute runs.
                selectDataViewModel.EnterpriseNameList.ForEach(x => x.IsSelected = false);

                // Matches on both the extension-less file name and the directory. SingleOrDefault
                // throws if more than one entry matches both.
                var enterpriseDataModel = selectDataViewModel.EnterpriseNameList.SingleOrDefault(x =>
                                                                                                x.EnterpriseName == enterpriseName && x.EnterpriseDataPath == directoryName);
                // A file that is not yet in the list is added as a selected entry, with its
                // last-write time as the timestamp.
                if (enterpriseDataModel == null)
                {
                    selectDataViewModel.EnterpriseNameList.Add(new EnterpriseDataModel
                        {
                            EnterpriseDataPath = directoryName,
                            EnterpriseName = enterpriseName,
                            IconVisibility = Visibility.Visible,
                            IsSelected = true,
                            EnterpriseTimestamp = new System.IO.FileInfo(dataFile).LastWriteTime
                        });

                    selectDataViewModel.EnterpriseNameList.OrderByDescending(f => f.EnterpriseTimestamp);
                }
                else
                {
                    enterpriseDataModel.IsSelected = true;
                }

                // The view model's Execute does the actual switch, and its result is passed on
                // unchanged.
                var result = selectDataViewModel.Execute();

                if (result)
                {
                    Mediator.Instance.NotifyColleagues("SetSafeMode", false);
                }

                return result;
            }
            finally
            {
                // 業務メニュー活性制御
                Mediator.Instance.NotifyColleagues<object>("InitializeMenuMessage", null);
            }
        }

        /// <summary>
        /// 事業所データのバックアップを行います。
        /// </summary>
        public void Backup()
        {
            // Backup skips the name check and the operation log that the other flows perform.
            if (!CleanUpTabs())
            {
                // タブが閉じられない(保存ダイアログでCancelされた？)
                return;
            }
            try
            {
                this.BackupCore();
            }
            finally
            {
                // 業務メニュー活性制御
                Mediator.Instance.NotifyColleagues<object>("InitializeMenuMessage", null);
            }
        }

        /// <summary>
        /// Public so that automatic backup can call it without tab cleanup or a menu refresh;
        /// bAutoBackup is passed straight to the backup model.
        /// </summary>
        public void BackupCore(bool bAutoBackup = false)
        {
            try
            {
                var viewModel = this._container.Resolve<BackupDataModel>();
                viewModel.BackupCore(bAutoBackup);
            }
            catch (DataAccessException)
            {
            }
            catch (DataServiceException ex)
            {
                // Only DataServiceException is logged and shown as G902; DataAccessException above
                // is ignored silently.
                this.Logger.Error(ex, "レジストリが読み込めませんでした。");
                var dialogService = _container.Resolve<IDialogService>();
                dialogService.ShowG902(Resources.Item_EnterpriseData, string.Empty);
            }
        }

        /// <summary>
        /// 指定された処理を遅延して実行し、その戻り値を返します。
        /// UI に対する処理の場合、ポップアップ表示中に他のウィンドウが表示されてしまうこと
        ///  （解除中にデータ切り替えをおこなうボタンが押せてしまう、とか）がなくなります。
        /// </summary>
        /// <param name="func">遅延実行する処理</param>
        /// <returns>処理の戻り値</returns>
        private static bool? DelayExecute(Func<bool?> func)
        {
            Dispatcher dispatcher = null;
            try
            {
                // Any exception while getting the dispatcher is swallowed and leads to the direct
                // call below.
                dispatcher = Dispatcher.CurrentDispatcher;
            }
            catch
            {
            }

            if (dispatcher != null)
            {
                // The function is queued at ApplicationIdle priority, so work already pending at
                // higher priority, such as rendering and input, runs before the dialog opens.
                var operation = dispatcher.BeginInvoke(
                    func, DispatcherPriority.ApplicationIdle);
                // Called on the dispatcher's own thread, Wait pumps a nested frame until the
                // queued operation finishes.
                operation.Wait();
                // Null is returned if the result is not a bool?.
                return operation.Result as Nullable<bool>;
            }

            // Without a dispatcher, the function runs synchronously on the calling thread.
            return func();
        }

        /// <summary>
        /// 開いているタブを閉じます
        /// </summary>
        private static bool CleanUpTabs()
        {
            // The result stays true unless a colleague invokes the callback. Because it is read
            // right after NotifyColleagues returns, only callbacks invoked before that point
            // count.
            bool result = true;
            Action forcecancelAction = () =>
            {
                result = false;
            };
            Mediator.Instance.NotifyColleagues("CleanupTabsMessage", forcecancelAction);
            return result;
        }

        #region メソッド

        /// <summary>
        /// 事業所名が存在するか確認し、存在しない場合はユーザーに入力を促します。
        /// </summary>
        /// <param name="isSuppressErrorMessage">エラーメッセージを表示しないよう指定</param>
        /// <param name="message">アラートメッセージ</param>
        /// <returns>入力済(または必要でない)場合は true、それ以外は false</returns>
        internal bool EnsureDataNameRegistered(bool isSuppressErrorMessage = false, string message = null)
        {
            try
            {
                // In safe mode the check is skipped and the method returns true.
                if (!this.IsSafeMode)
                {
                    var daoManager = _container.Resolve<IDaoManager>();
                    // isSuppressErrorMessage is passed to GetDao to control whether error messages
                    // are shown. Restore passes true.
                    var settingDao = daoManager.GetDao<ISettingDao>(isSuppressErrorMessage);
                    var setting = settingDao.GetQuery().AsEnumerable().Take(1).First();

                    // Example: a file made by CreateNewDataViewModel has HasDataName set, so this
                    // returns true without showing a dialog.
                    if (!setting.DataManagement.HasDataName)
                    {
                        var viewModel = _container.Resolve<RegisterDataNameViewModel>();
                        viewModel.IsCurrentNameChange = true;

                        // 事業所名作成ポップアップで表示するメッセージを設定
                        if (!string.IsNullOrEmpty(message))
                        {
                            viewModel.CreateEnterpriseNamemessage = message;
                            // A custom message also enlarges the label to 200 so that the longer
                            // text fits.
                            viewModel.LabelHeight = 200;
                        }

                        var result = DelayExecute(() => this.ShowInputDataNameViewDialog(viewModel));
                        // A null or false result from the name dialog stops the calling flow.
                        if ((!result.HasValue) || !result.Value)
                        {
                            return false;
                        }

                        // After a name has been registered, the window title is asked to refresh.
                        Mediator.Instance.NotifyColleagues<object>("ChangeTitle", null);
                    }
                }
            }
            catch (DataAccessException)
            {
            }

            // Also reached after a swallowed DataAccessException, which therefore counts as
            // success.
            return true;
        }

        /// <summary>
        /// 事業所作成ウィンドウを表示します。
        /// </summary>
        /// <param name="viewModel">viewModel</param>
        /// <returns>事業所を新規に作成し<see langword="true"/>
        ///  新規作成しなかった場合は<see langword="false"/></returns>
        private bool? ShowInputDataNameViewDialog(object viewModel)
        {
            // Marks the app modal while the dialog is open, and the false message below clears
            // that state when it closes.
            Mediator.Instance.NotifyColleagues("SetModalStateMessage", true);
            var uiVisualizer = this._container.Resolve<IUIVisualizerService>();
            var result = uiVisualizer.ShowDialog("InputDataNameView", viewModel);
            Mediator.Instance.NotifyColleagues("SetModalStateMessage", false);

            return result;
        }

        /// <summary>
        /// データを復元ウィンドウを表示します。
        /// </summary>
        /// <param name="backupFile">バックアップファイルパス</param>
        /// <returns>データが復元された場合は<see langword="true"/>
        ///  復元しなかった場合は<see langword="false"/></returns>
        private bool? ShowRestoreDataViewDialog(string backupFile)
        {
            Mediator.Instance.NotifyColleagues("SetModalStateMessage", true);
            var viewModel = this._container.Resolve<RestoreDataViewModel>();
            // The backup file path, which may be null, is handed to the view model before the
            // dialog is shown.
            viewModel.SetBackupFile(backupFile);
            var uiVisualizer = this._container.Resolve<IUIVisualizerService>();
            var result = uiVisualizer.ShowDialog("RestoreDataView", viewModel);
            Mediator.Instance.NotifyColleagues("SetModalStateMessage", false);

            return result;
        }

        /// <summary>
        /// 事業所切り替えウィンドウを表示します。
        /// </summary>
        /// <returns>事業所が選択された場合は<see langword="true"/>
        ///  選択しなかった場合は<see langword="false"/></returns>
        private bool? ShowSelectDataViewDialog()
        {
            Mediator.Instance.NotifyColleagues("SetModalStateMessage", true);
            var viewModel = this._container.Resolve<SelectDataViewModel>();
            var uiVisualizer = this._container.Resolve<IUIVisualizerService>();
            // The dialog result is returned unchanged; Select treats only true as a completed
            // switch.
            var result = uiVisualizer.ShowDialog("SelectDataView", viewModel);
            Mediator.Instance.NotifyColleagues("SetModalStateMessage", false);

            return result;
        }
        #endregion

    }
}
