/*
 * Renames the current data file so that it carries the entered enterprise data name, and records
 * that a data name now exists. ExecuteCore picks the working folder, validates the name and then
 * works inside RegistryService.SecureReadWriteData. There it switches the database engine to the
 * current file, sets the HasDataName flag, and moves the file to its new name. It then updates the
 * file history. If the move fails, HandleFileRenameError puts the flag back in the original file.
 * A critical-task flag is held for the whole operation.
 */
using System;
using System.Linq;
using Unity;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.DataManagement.Common;
using Obtato.Seikyu.Presentation.Properties;

namespace Obtato.Seikyu.Presentation.DataManagement
{
    /// <summary>
    /// 事業所データ名の登録画面におけるViewModelクラスです。
    /// </summary>
    public class RegisterDataNameViewModel : InputDataNameViewModelBase
    {
        #region プロパティ定義

        /// <summary>
        /// コンテナ
        /// </summary>
        [Dependency]
        public IUnityContainer Container { get; set; }

        /// <summary>
        /// ファイル操作情報サービスを取得または設定します。
        /// </summary>
        [Dependency]
        public IFileHistoryService FileHistoryService { get; set; }

        /// <summary>
        /// 現在のデータのみ変更を行うか
        /// </summary>
        public bool IsCurrentNameChange { get; set; }

        #endregion

        #region ctor

        /// <summary>
        /// <see cref="RegisterDataNameViewModel"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        public RegisterDataNameViewModel()
        {
            LabelHeight = 78;
            WindowHeight = 200;
            // The required-name message is built from the general template filled with the
            // current-data wording.
            CreateEnterpriseNamemessage
                = string.Format(Resources.Message_RequireEnterpriseName, Resources.Message_RequireEnterpriseNameCurrent);
        }

        #endregion

        #region Coreメソッド

        /// <summary>
        /// OKボタンが押下された際に実行する処理
        /// </summary>
        /// <param name="dataName">事業所データ名</param>
        protected override bool ExecuteCore(string dataName)
        {
            Logger.Info(Resources.Log_SetEnterpriseName);
            // The new file name comes from InputText rather than from the dataName argument, and
            // is computed before the critical section starts.
            var dataFileName = DataFileHelper.GetDataFileName(InputText);
            try
            {
                // This is cleared in the finally block, so it is reset after success, after a
                // validation failure and after every caught exception.
                CriticalTaskManager.SetExecutingCriticalTask(true);

                string workDir;

                //現在のデータを変更する
                if (IsCurrentNameChange == false || RegistryService.TryReadString(RegistoryKey.DataFolder, out workDir) == false)
                {
                    // The registry data folder is used only when IsCurrentNameChange is true and
                    // the read succeeds; in every other case the default working directory
                    // applies.
                    workDir = ElvevioEnvironment.SeikyuWorkDirectory;
                }
                if (EnterpriseNameValidator.Validate(workDir, dataName) == false)
                {
                    // Returning here still runs the finally block, so the critical-task flag is
                    // released.
                    return false;
                }

                // The callback receives the working directory and the stored data source name, and
                // it returns the new file name to SecureReadWriteData.
                RegistryService.SecureReadWriteData(workDir, (workDir2, dataSource) =>
                    {
                        if (dataSource == null)
                        {
                            Logger.Error("レジストリが読み込めませんでした。");
                            // This is caught below and shown as the G902 working-folder dialog.
                            throw new SecurityRelatedException("DataSource に値が設定されていません。", null);
                        }

                        var currentFile = System.IO.Path.Combine(workDir2, dataSource);
                        var outFile = System.IO.Path.Combine(workDir2, dataFileName);
                        // The engine is released and then reopened on the current file, so the DAO
                        // update below is written into the file that is about to be renamed.
                        DataBaseEngine.ReleaseCurrentDataSource();
                        DataBaseEngine.ChangeCurrentDataSource(currentFile);

                        //DBの変更成功
                        var dao = Container.Resolve<IDaoManager>().GetDao<ISettingDao>();
                        // Only the first setting row is read and updated.
                        var setting = dao.GetQuery().AsEnumerable().Take(1).First();
                        setting.DataManagement.HasDataName = true;
                        dao.Update(setting);

                        //ファイル名を変更する
                        try
                        {
                            // The file must be released before File.Move can rename it, and it is
                            // reopened under the new name once the move succeeds.
                            DataBaseEngine.ReleaseCurrentDataSource();
                            System.IO.File.Move(currentFile, outFile);
                            DataBaseEngine.ChangeCurrentDataSource(outFile);
                        }
                        catch (Exception ex)
                        {
                            // The engine is reconnected to the unrenamed file first, so the flag
                            // rollback is written there; the exception is then rethrown to the
                            // outer handlers.
                            DataBaseEngine.ChangeCurrentDataSource(currentFile);
                            HandleFileRenameError(ex, dao, setting);
                            throw;
                        }

                        //ファイル操作情報を変更する
                        FileHistoryService.RenameFileHistory(workDir2, dataSource, dataFileName);

                        return dataFileName;
                    });
                var optLogService = UnitySingleton.Instance.Container.Resolve<IOpeLogService>();
                // The operation log is written only after the whole callback has completed.
                optLogService.WriteOpeLogByEnterpriseNameId(dataName);
                return true;
            }
            catch (DataAccessException)
            {
            }
            catch (SecurityRelatedException)
            {
                DialogService.ShowG902("作業フォルダー");
            }
            catch (DataServiceException)
            {
                DialogService.ShowG903("事業所データ名", string.Empty);
            }
            finally
            {
                CriticalTaskManager.SetExecutingCriticalTask(false);
            }
            // This is reached only after one of the caught exceptions.
            return false;
        }

        /// <summary>
        /// ファイル名変更に失敗した場合の対策処理を行います。 
        /// </summary>
        /// <param name="ex">エラー</param>
        /// <param name="settingDao">データ入力フラグを持つDao</param>
        /// <param name="setting">データ入力フラグ</param>
        private void HandleFileRenameError(Exception ex, ISettingDao settingDao, Obtato.Seikyu.Model.Setting setting)
        {
            // Errors from the rollback are logged and swallowed, so that the caller's rethrow
            // keeps the original move exception.
            Logger.Error(ex, "コピーに失敗しました。");
            //DatabaseMigrationServiceでrollbackしようと思ったけど、レストア処理が大となるためこの場での処理となります。
            try
            {
                setting.DataManagement.HasDataName = false;
                settingDao.Update(setting);
            }
            catch
            {
                Logger.Error("データ入力フラグのロールバックに失敗しました。");
            }
        }

        #endregion
    }
}
