/*
 * Names one data file by folder and file name and confirms its stored password with the user. An
 * Initialize overload must run before ComfirmPassword, and Container must be set because
 * ComfirmPassword resolves its logger, decryption and dialog services from it. The stored password
 * is read from the file, decrypted and compared with what the user types until they match or the
 * user cancels.
 */
using System;
using System.IO;
using System.Windows;
using Unity;
using Slf;
using Obtato.CommonApp.WPF.Control.Misc;
using Obtato.Seikyu.BizLogic.Data;
using Obtato.Seikyu.BizLogic.Data.DataSource.Core;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.ViewModels;
using Obtato.Seikyu.Converter.Seikyu20;

namespace Obtato.Seikyu.Presentation.DataManagement.Common
{
    /// <summary>
    /// データファイルを表すクラスです。
    /// </summary>
    /// <remarks>
    /// <para>このクラスはパスワードの有効性確認など、不正なファイルではないかを確認する
    /// 機能を提供します。状態管理などは行わないので、使用者が確認メソッドを呼び出しタイミング
    /// を管理することが望まれます。</para>
    ///
    /// <para>本当に管理したいのは、バックアップ、リストア対象のエンタープライズ ファイルですが、
    /// Microsoft SQL Server Compact Edition のタスクを使用しているため、そのフォルダに
    /// ある .sdf ファイルを管理する仕様となっています。</para></remarks>
    internal class DataFile20
    {
        /// <summary>
        /// Unityコンテナーを取得または設定します。
        /// </summary>
        [Dependency]
        public IUnityContainer Container
        {
            get;
            set;
        }

        private string _folder;
        private string _dataSource;

        /// <summary>
        /// ファイル名を含めたフルパスを取得します。
        /// </summary>
        private string FullName
        {
            get { return Path.Combine(this._folder, this._dataSource); }
        }

        /// <summary>
        /// パスワードを取得します。
        /// </summary>
        public string Password
        {
            get;
            private set;
        }

        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="dataSource"></param>
        public void Initialize(string folder, string dataSource)
        {
            Initialize(folder, dataSource, true);
        }

        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        /// <param name="fullPath"></param>
        public void Initialize(string fullPath)
        {
            // Splits a full path; for example, C:\Data\Sales.sdf gives folder C:\Data and file
            // Sales.sdf.
            Initialize(Path.GetDirectoryName(fullPath), Path.GetFileName(fullPath), true);
        }

        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="dataName"></param>
        /// <param name="hasExtention">拡張子の有無</param>
        public void Initialize(string folder, string dataName, bool hasExtention)
        {
            this._folder = folder;
            // With hasExtention false the helper appends the data file extension, so ("C:\Data",
            // "Sales", false) stores Sales with that extension added.
            this._dataSource = hasExtention ? dataName : DataFileHelper.AddDataFileExtiontion(dataName);
        }

        /// <summary>
        /// パスワード入力画面を表示して、パスワードを検証します。
        /// </summary>
        /// <returns></returns>
        public bool ComfirmPassword(ViewModelBaseEX ownerViewModel = null)
        {
            var logger = this.Container.Resolve<ILogger>();
            var encryptMane = this.Container.Resolve<IEncryptionManager>();
            var dialog = this.Container.Resolve<IDialogService>();

            try
            {
                var conn = DataFile20Utility.GetPassword(FullName);
                // No stored password means no prompt: the file is accepted and Password stays
                // unset.
                if (string.IsNullOrEmpty(conn)) return true;

                var password = encryptMane.Decrypt(conn);

                while (true)
                {
                    var pass = dialog.ShowPasswordInput(ownerViewModel);
                    // Empty input is treated as a cancel and ends the loop with false.
                    if (string.IsNullOrEmpty(pass))
                    {
                        logger.Error("パスワード入力がキャンセルされました。");
                        return false;
                    }

                    if (password == pass)
                    {
                        // Password receives the stored value as read from the file, not the text
                        // the user typed.
                        this.Password = conn;
                        return true;
                    }
                    else
                    {
                        // A mismatch shows a warning and prompts again; there is no limit on
                        // attempts.
                        dialog.Show(Properties.Resources.Message007_M902, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                }

            }
            catch (Exception ex)
            {
                // Any failure, including reading or decrypting the stored value, is logged and
                // reported through IDataAccessErrorMessage, and the check fails.
                logger.Error(ex);
                var msg = this.Container.Resolve<IDataAccessErrorMessage>();
                msg.Show();
                return false;
            }
        }

        /// <summary>
        /// Static so callers can pick the file type by extension before creating an instance.
        /// </summary>
        public static bool IsDatabaseSqlCE(string ext)
        {
            return DataFile20Utility.IsDatabaseSqlCE(ext);
        }
    }
}
