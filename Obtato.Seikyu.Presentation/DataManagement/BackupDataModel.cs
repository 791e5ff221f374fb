/*
 * Archives the current data file into a zip backup, either in a local folder or for sending to a
 * DBS service. BackupCore gathers defaults from the registry and the stored settings, lets the
 * user confirm folder, file name and destination in a dialog, detaches the current data source,
 * and calls BackupToLocal or BackupToDBS. Both start BackupThread on a separate thread and pump UI
 * messages until it ends, then read its outcome from ThreadResult. The data source is reattached
 * and IsRunning cleared on every exit from the archive step.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Unity;
using Slf;
using Obtato.CommonApp.Navi.Navigation;
using Obtato.Seikyu.BizLogic;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.DataManagement.Common;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.BizLogic.Data.DataSource;

namespace Obtato.Seikyu.Presentation.DataManagement
{
    public class BackupDataModel
    {
        /// <summary>
        ///  UnityContainerを取得または設定します
        /// </summary>
        [Dependency]
        public IUnityContainer Container
        {
            get;
            set;
        }

        /// <summary>
        ///  ロガーを取得または設定します
        /// </summary>
        [Dependency]
        public ILogger Logger
        {
            get;
            set;
        }

        /// <summary>
        ///  レジストリサービスを取得または設定します
        /// </summary>
        [Dependency]
        public IRegistoryService RegistryService
        {
            get;
            set;
        }

        /// <summary>
        ///  DBSレジストリサービスを取得または設定します
        /// </summary>
        [Dependency("DBS")]
        public IRegistoryService DBSRegistryService
        {
            get;
            set;
        }

        /// <summary>
        ///  ダイアログサービスを取得または設定します
        /// </summary>
        [Dependency]
        public IDialogService DialogService
        {
            get;
            set;
        }

        /// <summary>
        /// データアクセスのインスタンス
        /// </summary>
        [Dependency]
        public IFileSystemService FileSystemService
        {
            get;
            set;
        }

        /// <summary>
        /// 実行中かどうか？
        /// </summary>
        public bool IsRunning
        {
            get;
            private set;
        }

        /// <summary>
        /// スレッド処理の結果 TRUEの場合、成功
        /// </summary>
        private bool ThreadResult { get; set; }

        public void BackupCore(bool bAutoBackup)
        {
            this.Logger.Info(Properties.Resources.Log_CopyEnertpriseData);

            var dbsFlag = false;
            // Only proposes the initial destination; the dialog later overwrites dbsFlag,
            // backupDir and backupFile with the user's choice.
            this.RegistryService.TryReadBool(RegistoryKey.SettingBackupToDBS, out dbsFlag);

            string backupDir = null;
            if (dbsFlag)
            {
                backupDir = DataFileHelper.CombineDBSBackupDirectory(ElvevioEnvironment.SeikyuWorkDirectory);
            }
            else
            {
                RegistryHelper.TryReadStringEx(this.RegistryService, RegistoryKey.SettingBackupDirectory, out backupDir);
            }

            // データフォルダとデータソースを取得する
            var folder = this.RegistryService.ReadString(RegistoryKey.DataFolder);
            var dataSource = this.RegistryService.ReadString(RegistoryKey.DataDataSource);

            // Both values are required to build the data file path, so a missing entry stops the
            // backup before any dialog is shown.
            if (folder == null || dataSource == null)
            {
                throw new DataServiceException("レジストリが読み込めませんでした。");
            }

            // バックアップファイル名を作成
            string backupFile = null;

            // Reads the first settings row; First throws InvalidOperationException when the
            // settings table is empty.
            var setting = this.Container.Resolve<IDaoManager>().GetDao<ISettingDao>().GetQuery().AsEnumerable().Take(1).First();

            var hasName = setting.DataManagement.HasDataName;
            // The proposed file name is either the data source name with the backup extension,
            // such as Sales.sdf turned into Sales plus that extension, or a name built from the
            // business name.
            if (hasName)
            {
                backupFile = Path.ChangeExtension(dataSource, DataFileHelper.BACKUP_EXTENSION);
            }
            else
            {
                backupFile = DataFileHelper.GetBackupFileName(setting.UserInfo.BusinessName);
            }

            // 処理記録
            var logService = UnitySingleton.Instance.Container.Resolve<IOpeLogService>();
            // Written before the dialog, so the operation is logged even when the user cancels.
            logService.WriteOpeLogByMenuItemType(MenuItemType.Backup, 1, bAutoBackup);

            var ret = this.DialogService.ShowG911(Properties.Resources.Caption_Backup, backupDir, backupFile, out backupDir, out backupFile, out dbsFlag);

            if (ret == MessageBoxResult.Cancel)
            {
                // キャンセル
                return;
            }

            // Timing and the completion message are reached only after a successful backup;
            // failure paths return from inside the try and skip both.
            PerformanceLogger.StartTime("バックアップ");

            // Declared outside the try so the finally block can reattach the data source.
            var dataFilePath = string.Empty;

            try
            {
                this.IsRunning = true;

                // 一度切断
                DataBaseEngine.ReleaseCurrentDataSource();

                // データファイルのフルパスを取得する
                dataFilePath = this.FileSystemService.GetFileFullPath(folder, dataSource);

                // バックアップファイル名を取得する
                var realName = DataFileHelper.GetBackupFileName(backupFile);

                // A false result means the user declined or an error was already reported, so
                // BackupCore returns without a completion message.
                if (dbsFlag)
                {
                    if (!this.BackupToDBS(backupDir, realName, dataFilePath, bAutoBackup))
                    {
                        return;
                    }
                }
                else
                {
                    if (!this.BackupToLocal(backupDir, realName, dataFilePath))
                    {
                        return;
                    }
                }
            }
            finally
            {
                // 再接続する
                DataBaseEngine.ChangeCurrentDataSource(dataFilePath);
                // Cleared in the finally block together with reattaching the data source, so it
                // resets after declined overwrites, failures and exceptions as well.
                this.IsRunning = false;
            }

            PerformanceLogger.EndTime("バックアップ");

            // Only the local path confirms completion here; the DBS path ends after handing the
            // archive to the service.
            if (!dbsFlag)
            {
                // 完了メッセージ
                this.DialogService.Show(Properties.Resources.Message008_M908, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// Checks the DBS login settings, archives into dirName plus fileName on a worker thread,
        /// then passes that archive to the service's automatic or manual send. Every failure
        /// returns false with the previous cursor restored; a DataServiceException shows a G903
        /// dialog and logs its inner exception, and any other exception shows a fixed message.
        /// </summary>
        private bool BackupToDBS(string dirName, string fileName, string targetFullFile, bool bAutoBackup)
        {
            var cursorManager = new CursorManager();
            cursorManager.Cursor = Cursors.Wait;
            try
            {
                var srv = this.Container.Resolve<IDBSService>();
                if(!srv.CheckLoginSetting())
                {
                    cursorManager.Cursor = cursorManager.PrevCursor;
                    return false;
                }

                var prms = new string[] { dirName, fileName, targetFullFile };
                var th = new Thread(new ParameterizedThreadStart(this.BackupThread));
                th.Start(prms);

                // Polls the worker every 10 ms while DoEvents processes pending window messages,
                // so the window stays responsive while the calling thread waits.
                while (th.IsAlive)
                {
                    // UI固まらないように
                    System.Windows.Forms.Application.DoEvents();
                    // CPU使用率、軽減
                    System.Threading.Thread.Sleep(10);
                }

                // ThreadResult is written by BackupThread before it ends, so it is read only after
                // IsAlive turns false; a false value means the worker already showed its error.
                if (!this.ThreadResult)
                {
                    cursorManager.Cursor = cursorManager.PrevCursor;
                    return false;
                }

                if (bAutoBackup)
                {
                    srv.SendAutoBackupFile(Path.Combine(dirName, fileName));
                }
                else
                {
                    srv.SendBackupFile(Path.Combine(dirName, fileName));
                }
                
                cursorManager.Cursor = cursorManager.PrevCursor;
            }
            catch (DataServiceException e)
            {
                cursorManager.Cursor = cursorManager.PrevCursor;
                this.DialogService.ShowG903("バックアップ", string.Empty);

				this.Logger.Error(e.InnerException, Properties.Resources.Log_FileWriteError);
				
                return false;
            }
            catch
            {
                cursorManager.Cursor = cursorManager.PrevCursor;

                this.DialogService.Show(Properties.Resources.Message001_M914, MessageBoxButton.OK, MessageBoxImage.Hand);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Prompts before overwriting an existing archive and returns false without a message if
        /// the user declines; otherwise it archives on a worker thread as BackupToDBS does and
        /// saves the folder to the registry.
        /// </summary>
        private bool BackupToLocal(string dirName, string fileName, string targetFullFile)
        {
            // 同一名のファイルが存在した場合
            if (System.IO.File.Exists(Path.Combine(dirName, fileName)))
            {
                var ret = this.DialogService.Show(string.Format(Properties.Resources.Message008_M901, Path.Combine(dirName, fileName)), MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
                if (ret == MessageBoxResult.No)
                {
                    // いいえを選択した場合
                    return false;
                }
            }

            // 圧縮中の処理を処理中に切り替える
            var cursorManager = new CursorManager();
            cursorManager.Cursor = Cursors.Wait;
            try
            {
                var prms = new string[] { dirName, fileName, targetFullFile };

                // スレッド開始
                var th = new Thread(new ParameterizedThreadStart(this.BackupThread));
                th.Start(prms);

                while (th.IsAlive)
                {
                    // UI固まらないように
                    System.Windows.Forms.Application.DoEvents();
                    // CPU使用率、軽減
                    System.Threading.Thread.Sleep(10);
                }

                // The folder is saved to the registry only after a successful archive, so the next
                // backup proposes it only when it worked.
                if (!this.ThreadResult)
                {
                    cursorManager.Cursor = cursorManager.PrevCursor;
                    return false;
                }

                // バックアップ終了した段階で、レジストリにディレクトリを保存する。
                this.RegistryService.WriteString(RegistoryKey.SettingBackupDirectory, dirName);

                cursorManager.Cursor = cursorManager.PrevCursor;
            }
            catch (Exception ex)
            {
                // Catches failures of starting the thread or writing the registry; errors inside
                // the archive step are handled by BackupThread itself.
                cursorManager.Cursor = cursorManager.PrevCursor;
                this.DialogService.ShowG903("作業フォルダー", ex.Message);

                this.Logger.Error(ex, Properties.Resources.Log_FileWriteError);

                return false;
            }

            return true;
        }


        /// <summary>
        /// スレッド処理
        /// </summary>
        /// <param name="strObj"></param>
        private void BackupThread(object strObj)
        {
            // 引数の展開
            var objArray = (string[])strObj;

            // The argument is the array built by the caller: target folder, archive file name, and
            // the data file path to archive. The target folder is created if missing, and the
            // outcome is stored in ThreadResult for the polling caller. Error dialogs go through
            // Dispatcher.Invoke because this thread is not the UI thread.
            try
            {
                var fullName = Path.Combine(objArray[0], objArray[1]);
                var targetFolder = objArray[2];

                if (!Directory.Exists(Path.GetDirectoryName(fullName)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(fullName));
                }

                var zip = this.Container.Resolve<IDotNetZipService>();
                zip.Archive(fullName, targetFolder);

                this.ThreadResult = true;
            }
            catch (FileNotFoundException fileNotFoundEx)
            {
                // A missing source file shows only the exception message and logs without the
                // exception object.
                System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(
                   () => { this.DialogService.Show(fileNotFoundEx.Message, MessageBoxButton.OK, MessageBoxImage.Hand); }));
                this.Logger.Error(Properties.Resources.Log_FileWriteError);

                this.ThreadResult = false;
            }
            catch (Exception e)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(
                    () => { this.DialogService.Show(Properties.Resources.Message008_M922 + e.Message, MessageBoxButton.OK, MessageBoxImage.Hand); }));

                this.Logger.Error(e, Properties.Resources.Log_FileWriteError);

                this.ThreadResult = false;
            }
        }
    }
}
