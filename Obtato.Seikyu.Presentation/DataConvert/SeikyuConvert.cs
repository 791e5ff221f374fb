/*
 * Runs a two-phase data conversion on thread-pool threads while a progress dialog is shown on the
 * UI thread. The first phase moves the target files and records the folder they end up in; the
 * password of the data file found there is then confirmed with the user. The second phase converts
 * that folder with the stored password and returns the new file's path. The workers, their
 * completion callbacks and DataConvert share the abort flag, folder, password, result path and any
 * worker exception, and each callback closes the dialog so the waiting UI call can return.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using Unity;
using Slf;
using Obtato.CommonApp.WPF.Control.Misc;
using Obtato.Seikyu.Converter.Seikyu20;
using Obtato.Seikyu.Presentation.DataManagement.Common;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.PresentationCore.DataConvert;
using System.ComponentModel;
using Obtato.Seikyu.BizLogic.Data.DataSource;

namespace Obtato.Seikyu.Presentation.DataConvert
{
    /// <summary>
    /// 請求書 データ変換クラスです
    /// </summary>
    /// <remarks>
    /// 請求書（無料版）20のデータを請求書（有料版）21に変換します
    /// </remarks>
    public class SeikyuConvert : ISeikyuConvert
    {
        /// <summary>
        /// 変換済みデータファイル
        /// </summary>
        private string _encryptPassword, _convertedPath;

        /// <summary>
        /// 変換を中止する
        /// </summary>
        private bool _convertAbort;

        /// <summary>
        /// 変更前データファイル
        /// </summary>
        private string _oldFilePath;

        /// <summary>
        /// 変換管理を取得または設定します
        /// </summary>
        [Dependency]
        public IConvertManager ConvertManager
        {
            get;
            set;
        }

        /// <summary>
        /// ダイアログサービスを取得または設定します
        /// </summary>
        [Dependency]
        public IDialogService DialogService
        {
            get;
            set;
        }

        /// <summary>
        ///  UnityContainerを取得または設定します
        /// </summary>
        [Dependency]
        public IUnityContainer UnityContainer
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

        [Dependency]
        public ConvertingViewModel ConvertingViewModel
        {
            get;
            set;
        }

        /// <summary>
        /// データを変換します
        /// </summary>
        /// <param name="targetpath"></param>
        /// <returns></returns>
        public string DataConvert(string targetpath)
        {
            // Cleared so that a run after an earlier failure lets the callback call EndInvoke
            // again; EndInvoke would rethrow the worker's exception, so it is skipped while this
            // flag is set.
            this._convertAbort = false;

            // Holds the exception of a failed worker; it is checked after each dialog step and
            // rethrown on the calling thread, wrapped in ConverterException.
            Exception excepiton = null;
            var fileMoveEnd = false;
            // The move worker uses the captured targetpath, not its own argument, and sets
            // fileMoveEnd on success and failure alike so the dialog step can be skipped once the
            // move is over.
            AsyncMoveFiles move = (path) => {
                try
                {
                    var oldPath = this.ConvertManager.MoveFiles(targetpath);
                    this._oldFilePath = oldPath;
                    fileMoveEnd = true;
                    return oldPath;
                }
                catch (Exception e)
                {
                    this._convertAbort = true;
                    excepiton = e;
                    fileMoveEnd = true;
                    throw;
                }
            };

            // Runs on a thread-pool thread; the worker stores the moved folder path before it sets
            // the flag, and the callback closes the dialog.
            move.BeginInvoke(targetpath, this.CallbackMoveFilesMethod, move);
            
            // Dispatcher.Invoke runs this on the UI thread and waits for it, so DataConvert does
            // not continue until the dialog has been closed by the callback, or was never opened
            // because the move had already finished.
            Application.Current.Dispatcher.Invoke(new Action(() => {
                if (fileMoveEnd) return;
                this.ConvertingViewModel.ShowDialog(Properties.Resources.Message001_M922);
            }));
            
            if (excepiton != null) throw new ConverterException(excepiton.Message, excepiton);

            // 対象データのチェック
            this.ExecuteCheckPassword(this._oldFilePath);

            // Subscribed only after the move and the password check succeeded, so progress
            // messages are forwarded during conversion; CallbackMethod removes the handler whether
            // or not conversion succeeds.
            this.ConvertManager.ConvertingProcessChanged += this.ConvertManagerConvertingProcessChanged;

            this._convertAbort = false;

            var convertEnd = false;
            AsyncMethod func = (path, pass) =>
            {
                try
                {
                    string f = this.ConvertManager.DataConvert(path, pass);
                    this._convertedPath = f;
                    convertEnd = true;
                    return f;
                }
                catch (Exception e)
                {
                    this._convertAbort = true;
                    excepiton = e;
                    throw;
                }
            };

            // The password comes from CheckPassword; for a DataFile20 file with no stored password
            // its Password is never set, so null is passed here.
            func.BeginInvoke(this._oldFilePath, this._encryptPassword, this.CallbackMethod, func);

            Application.Current.Dispatcher.Invoke(new Action(() => {
                if (convertEnd) return;
                this.ConvertingViewModel.ShowDialog();
            }));

            if (excepiton != null) throw new ConverterException(excepiton.Message, excepiton);

            // Set by the worker before convertEnd when conversion succeeds.
            return this._convertedPath;
        }

        /// <summary>
        /// Declared so the move lambda gets BeginInvoke and EndInvoke for the asynchronous call.
        /// </summary>
        private delegate string AsyncMoveFiles(string targetPath);

        /// <summary>
        /// 非同期デリゲート
        /// </summary>
        /// <param name="oldFilePath"></param>
        /// <param name="encryptPassword"></param>
        /// <returns></returns>
        private delegate string AsyncMethod(string oldFilePath, string encryptPassword);

        /// <summary>
        /// Runs on the worker thread once the move ends; it takes the result with EndInvoke only
        /// when no failure was recorded, then always asks the dialog on the UI thread to close.
        /// </summary>
        private void CallbackMoveFilesMethod(IAsyncResult ar)
        {
            var func = (AsyncMoveFiles)ar.AsyncState;
            if (!this._convertAbort) this._oldFilePath = func.EndInvoke(ar);

            Application.Current.Dispatcher.Invoke(new Action(() => {
                this.ConvertingViewModel.RaiseCloseRequest(true);
            }));
        }

        /// <summary>
        /// 非同期処理時に、UIメッセージを通知するコールバックメソッド
        /// </summary>
        /// <param name="ar"></param>
        private void CallbackMethod(IAsyncResult ar)
        {
            var func = (AsyncMethod)ar.AsyncState;
            if (!this._convertAbort) this._convertedPath = func.EndInvoke(ar);

            // Removed here because this callback runs after both success and failure, so repeated
            // calls to DataConvert do not stack handlers.
            this.ConvertManager.ConvertingProcessChanged -= this.ConvertManagerConvertingProcessChanged;

            Application.Current.Dispatcher.Invoke(new Action(() => {
                this.ConvertingViewModel.RaiseCloseRequest(true);
            }));
        }

        private void ConvertManagerConvertingProcessChanged(object sender, EventArgs e)
        {
            if (this.ConvertingViewModel != null)
            {
                this.ConvertingViewModel.NotifyMessage(e);
            }
        }

        public void RegistryConvert()
        {
            this.ConvertManager.RegistryConvert();
        }

        /// <summary>
        /// データ検査
        /// </summary>
        /// <param name="oldFileFolderPath"></param>
        private void ExecuteCheckPassword(string oldFileFolderPath)
        {
            // On a failed check the moved folder is deleted; a deletion error is only logged, so
            // the password exception below is still thrown to DataConvert.
            if (!this.CheckPassword(oldFileFolderPath))
            {
                try
                {
                    this.ConvertManager.DeleteDirectory(oldFileFolderPath);
                }
                catch (Exception e)
                {
                    this.Logger.Error(e, "ファイルが書き込めませんでした。");

                }
                this.Logger.Error("変換元のパスワードが確認できませんでした。");
                throw new ConverterPasswordException("変換元のパスワードが確認できませんでした。");
            }
        }

        private bool CheckPassword(string oldFileFolderPath)
        {
            // Only the first file GetFiles returns is examined; an empty folder counts as a failed
            // check, and a missing folder makes GetFiles throw.
            var di = new DirectoryInfo(oldFileFolderPath);
            var fi = di.GetFiles().FirstOrDefault();
            
            if (fi == null)
            {
                return false;
            }

            // The extension decides which reader confirms the password; in either case, a
            // confirmed file's Password is stored for the conversion phase.
            if (DataManagement.Common.DataFile20.IsDatabaseSqlCE(fi.Extension))
            {
                var sqlCetTarget = new DataManagement.Common.DataFile20();
                sqlCetTarget.Container = this.UnityContainer;
                sqlCetTarget.Initialize(oldFileFolderPath, fi.Name);
                if (sqlCetTarget.ComfirmPassword())
                {
                    this._encryptPassword = sqlCetTarget.Password;
                    return true;
                }
            }
            else
            {
                var target = new DataManagement.Common.DataFile();
                target.Container = this.UnityContainer;
                target.Initialize(oldFileFolderPath, fi.Name);

                if(target.ComfirmPassword())
                {
                    this._encryptPassword = target.Password;
                    return true;
                }
            }

            return false;
        }
    }
}
