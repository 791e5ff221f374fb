/*
 * Builds a new data file from a template and makes it the current data source. It first validates
 * the entered name, then sets the critical-task flag, and records a close history entry for the
 * previous file unless the app is in safe mode. It then makes sure the backup and exchange
 * directories exist and initializes registry items. Next it copies the template to a temporary
 * file, sets its data-name flag, and moves it into the secure work directory. On success it writes
 * the operation log, shows a message and broadcasts workspace initialization. Each handled failure
 * shows a dialog and returns false, and the finally block always undoes the flag, cursor and
 * temporary file.
 */
namespace Obtato.Seikyu.Presentation.DataManagement
{
    using System;
    using System.IO;
    using System.Linq;
    using Unity;
    using Properties;
    using System.Windows.Threading;
    using System.Windows.Input;
    using Obtato.Seikyu.BizLogic.Data.DataSource;
    using Obtato.Seikyu.BizLogic.Data.DataSource.Core;
    using Obtato.Seikyu.BizLogic.Data.ServiceAgent;
    using Obtato.Seikyu.BizLogic.DI;
    using Obtato.Seikyu.Model;
    using Obtato.Seikyu.Presentation.Dialog;
    using Obtato.Seikyu.Presentation.MainWindow;
    using DataManagement.Common;
    using Obtato.Seikyu.BizLogic.ElvevioEnvironment;
    using System.Windows;
    using System.Security;

    /// <summary>
    /// 事業所データ作成用のビューモデルです。
    /// </summary>
    public class CreateNewDataViewModel : InputDataNameViewModelBase
    {
        /// <summary>
        /// <see cref="CreateNewDataViewModel"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        public CreateNewDataViewModel()
        {
            this.LabelHeight = 24;
            this.WindowHeight = 146;
            // The shared require-name message template is filled in with the create-new wording.
            this.CreateEnterpriseNamemessage = string.Format(Resources.Message_RequireEnterpriseName, Resources.Message_RequireEnterpriseNameCreateNew);
        }

        /// <summary>
        /// DIコンテナを取得または設定します。
        /// </summary>
        [Dependency]
        public IUnityContainer Container { get; set; }

        /// <summary>
        /// 事業所データを作成します。
        /// </summary>
        /// <param name="dataName">事業所名</param>
        /// <returns>事業所データが作成された場合は true、それ以外は false</returns>
        protected override bool ExecuteCore(string dataName)
        {
            Logger.Info(Resources.Log_CreateEnterpriseData);

            // The target file name comes from InputText, not from the dataName parameter, and it
            // is computed before the name is validated.
            string dataFileName = DataFileHelper.GetDataFileName(InputText);

            #region 一時ファイル
            // A fresh GUID file name in the temp directory keeps two runs from colliding. The
            // finally block deletes this path on every exit; after a successful move nothing is
            // left there.
            string tempFilePath = Path.Combine(DataFileHelper.GetTempPath(), Guid.NewGuid().ToString());
            #endregion

            try
            {
                //名前が正しくない場合、終了
                if (!EnterpriseNameValidator.Validate(dataName))
                {
                    // Returning here still runs the finally block: the critical-task flag is
                    // cleared and the cursor is left alone, because it was never set to Wait.
                    return false;
                }

                //作成中にレジストリを操作されないよう、ここから操作不可とする。
                CriticalTaskManager.SetExecutingCriticalTask(true);
                // The finally block restores the previous cursor only if it is still Wait at that
                // point.
                CursorManager.Cursor = Cursors.Wait;

                var mainVM = UnitySingleton.Instance.Container.Resolve<MainWindowViewModel>();
                // In safe mode the close history of the previously open file is not written.
                if (!mainVM.IsSafeMode)
                {
                    //直前に開いていた事業所ファイルの閉じる履歴を作成する
                    var fileHistoryService = this.Container.Resolve<IFileHistoryService>();
                    fileHistoryService.UpdateCloseCurrentFileHistory();
                }

                try
                {
                    string backupDirectory = null;
                    // If the backup directory setting cannot be read, the default directory is
                    // created. Any exception from this step is swallowed, so it never stops data
                    // creation.
                    if (!RegistryHelper.TryReadStringEx(RegistryService, RegistoryKey.SettingBackupDirectory, out backupDirectory))
                    {
                        //ディレクトリを作成
                        Directory.CreateDirectory(RegistoryKey.SettingBackupDirectory.Default);
                    }
                }
                catch
                {
                }

                try
                {
                    string stateExchangePath = null;
                    // Works the same way as the backup directory step: the default exchange
                    // directory is created when the setting is unreadable, and errors are ignored.
                    if (!RegistryHelper.TryReadStringEx(RegistryService, RegistoryKey.StateExchangePath, out stateExchangePath))
                    {
                        //ディレクトリを作成
                        Directory.CreateDirectory(RegistoryKey.StateExchangePath.Default);
                    }
                }
                catch
                {
                }

                //レジストリ項目の初期化を行います。
                RegistryInitializeUtility.Initialize();

                //作業フォルダはセキュア
                RegistryService.SecureReadWriteData(ElvevioEnvironment.SeikyuWorkDirectory, (workDir, dataSource) =>
                {
                    //テンプレートファイルを取得
                    var sourceFile = DataFileHelper.GetTemplateFilePath(this.Container.Resolve<IRegistoryService>("HKLM").ReadString(RegistoryKey.TemplatePath));
                    // The copy does not overwrite, which is safe here because the GUID temp name
                    // is new.
                    File.Copy(sourceFile, tempFilePath);

                    // The temporary copy is opened directly as its own database, so the template
                    // is edited before it becomes the current source.
                    var manager = this.Container.ResolveDaoManager(new DataBaseEngine(tempFilePath));
                    var settingDao = manager.GetDao<ISettingDao>();
                    // Take(1).First() reads the first settings row and throws if the table is
                    // empty.
                    var setting = settingDao.GetQuery().AsEnumerable().Take(1).First();
                    // Setting HasDataName means DataManagementController.EnsureDataNameRegistered
                    // will not prompt for a name when this file is current.
                    setting.DataManagement.HasDataName = true;
                    settingDao.Update(setting);

                    Directory.CreateDirectory(workDir);
                    // The current data source is released before the move, and only after the move
                    // is the new file made current.
                    DataBaseEngine.ReleaseCurrentDataSource();

                    // If a file with this name already exists in workDir, File.Move throws
                    // IOException. That is caught below and shown as the G903 dialog.
                    string newFilePath = Path.Combine(workDir, dataFileName);
                    File.Move(tempFilePath, newFilePath);
                    DataBaseEngine.ChangeCurrentDataSource(newFilePath);
                    return dataFileName;
                });

                //事業所名作成ログ
                var opeLogService = UnitySingleton.Instance.Container.Resolve<IOpeLogService>();
                // The operation log uses the validated dataName, not the file name.
                opeLogService.WriteOpeLogByEnterpriseNameId(dataName);

                //正常終了のメッセージ
                this.DialogService.Show(
                Resources.Message008_M903,
                      System.Windows.MessageBoxButton.OK,
                      System.Windows.MessageBoxImage.Information);

                //事業所を開いた直後と同じようにワークスペース初期化のメッセージを送って、読み込み処理を実施する。
                Mediator.Instance.NotifyColleagues<object>(
                      "InitializeWorkspaceMessage", null);

                // True is reported only after the file is in place, the success message has been
                // shown and the workspace message has been sent.
                return true;
            }
            catch (SecurityException ex)
            {
                // 書き込み禁止になっていた場合
                this.Logger.Error(ex, "ファイルが書き込めませんでした。");
                // SecurityException and UnauthorizedAccessException are both logged and shown as
                // the same G903 dialog.
                this.DialogService.ShowG903("事業所データ名", string.Empty);
                return false;
            }
            catch (UnauthorizedAccessException ex)
            {
                // 書き込み禁止になっていた場合
                this.Logger.Error(ex, "ファイルが書き込めませんでした。");
                this.DialogService.ShowG903("事業所データ名", string.Empty);
                return false;
            }
            catch (DataAccessException)
            {
                // Data access failures return false without a dialog.
                return false;
            }
            catch (SecurityRelatedException)
            {
                // SecurityRelatedException is reported as a G902 dialog about the work folder.
                this.DialogService.ShowG902("作業フォルダー");
                return false;
            }
            catch (DataServiceException)
            {
                // DataServiceException shows G903 without logging, unlike the access-denied
                // handlers.
                this.DialogService.ShowG903("事業所データ名", string.Empty);
                return false;
            }
            catch (IOException ex)
            {
                // Any other IOException, for example from the copy or move, is logged and shown as
                // G903.
                this.Logger.Error(ex, "ファイルが書き込めませんでした。");
                this.DialogService.ShowG903("事業所データ名", string.Empty);
                return false;
            }
            finally
            {
                if (CursorManager.Cursor == Cursors.Wait)
                {
                    CursorManager.Cursor = CursorManager.PrevCursor;
                }
                // The flag is cleared on every exit path, including a validation failure.
                CriticalTaskManager.SetExecutingCriticalTask(false);

                // 終わったら一時ファイルを消す
                try
                {
                    // Deleting a file that does not exist does not throw. Any other deletion error
                    // is ignored so it cannot hide the method's result.
                    File.Delete(tempFilePath);
                }
                catch
                {
                }

            }
        }
    }
}
