/*
 * Upgrades a 15.1.1 billing file to 16.0.1 on a copy, drawing on a template database whose folder
 * is read from the registry. The base DataConvert calls CreateTemporaryFile, which copies the
 * first file of the target folder into a work folder beside it, and then ExecuteDataConvert.
 * ExecuteDataConvert opens the copy and builds the data-access objects from
 * Seikyu16UnityContainer. It then runs the version, setting and layout-template converters in that
 * order, and ConvertingProcessChanged is raised once, just before the layout-template step.
 */
using System;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using Unity;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;
using Obtato.Seikyu.Converter.DataConvert.To16;
using Obtato.Seikyu.Converter.Properties;
using Obtato.Seikyu.Converter.Seikyu16;
using Obtato.Seikyu.Converter.Seikyu16.Data.ServiceAgent;
using Obtato.Seikyu.PresentationCore.DataConvert;

namespace Obtato.Seikyu.Converter.DataConvert
{
    /// <summary>
    ///     15.1.1から16.0.1のコンバート
    /// </summary>
    internal class DataConvertTo16 : DataConvertBase, IDataConvertTo16, IDisposable
    {
        /// <summary>
        ///     コンバートの状況を渡す
        /// </summary>
        public event EventHandler<Converting151EventArgs> ConvertingProcessChanged;

        /// <summary>
        ///     請求書16用のコンテナ
        /// </summary>
        public IUnityContainer Seikyu16UnityContainer { get; set; }

        /// <summary>
        ///     ファイルシステムサービス
        /// </summary>
        public IFileSystemService FileSystemService { get; set; }

        /// <summary>
        ///     コンバート元の15.1.1のファイルのパス
        /// </summary>
        private string Seikyu151FilePath { get; set; }

        /// <summary>
        ///     請求書16.0.1へのデータアクセス
        /// </summary>
        private Seikyu16DataAccess Seikyu16DataAccess { get; set; }

        /// <summary>
        ///     請求書16.0.1のテンプレートへのデータアクセス
        /// </summary>
        private Seikyu16TemplateDataAccess Seikyu16TemplateDataAccess { get; set; }

        #region IDataConvertTo16 member

        /// <summary>
        ///     器の中で作業を行うためのファイルを作製
        /// </summary>
        /// <returns> 作製された一時フォルダのパス </returns>
        public override string CreateTemporaryFile()
        {
            // Logger is used outside the try, so a null Logger surfaces as NullReferenceException
            // rather than ConverterException.
            Logger.Info("16.0.1形式へのファイルコンバート");

            try
            {
                // The work folder is named by Resources.TemporaryFolderConvertTo16. It goes under
                // the directory that FileSystemService reports as the parent of TargetPath, next
                // to the source folder.
                var convertedResultPath = Path.Combine(
                    FileSystemService.DirectoryGetParent(TargetPath).FullName,
                    Resources.TemporaryFolderConvertTo16
                    );

                FileSystemService.DirectoryCreateDirectory(convertedResultPath);


                string convertTargetPath = TargetPath;

                // TargetPath is treated as a folder, and only its first listed file is converted.
                // An empty listing yields null here, and Path.Combine then throws
                // ArgumentNullException, which becomes a ConverterException in the catch.
                string targetFilePath =
                    FileSystemService.GetDirectoryFileList(convertTargetPath).FirstOrDefault();

                Seikyu151FilePath = targetFilePath;

                ConvertedFilePath = Path.Combine(
                    convertedResultPath,
                    Path.GetFileName(targetFilePath)
                    );

                // 作業用フォルダへコピーする
                FileSystemService.Copy(targetFilePath, ConvertedFilePath);
                return convertedResultPath;
            }
            catch (Exception ex)
            {
                // Folder creation, listing and copy failures are logged and rethrown as
                // ConverterException. Since the base DataConvert calls ExecuteDataConvert only
                // after this method returns, no conversion runs after such a failure.
                Logger.Error(ex, "ファイルが書き込めませんでした。");
                throw new ConverterException(ex.Message, ex);
            }
        }


        /// <summary>
        ///     実際にコンバートを実行
        /// </summary>

        public override void ExecuteDataConvert()
        {
            // テンプレートファイルのパスを取得
            var templateRootPath =
                Path.Combine(
                    Seikyu16UnityContainer.Resolve<Seikyu16.Data.ServiceAgent.IRegistoryService>("HKLM").ReadString(RegistoryKey.TemplatePath),
                    "ConvertTemplate16.dat"
                    );

            // The template path is built by resolving the registry service registered under the
            // name "HKLM" in Seikyu16UnityContainer and appending ConvertTemplate16.dat to the
            // folder it returns. The nested using blocks close both connections whether the steps
            // succeed or throw.
            using (var seikyu16Connection = Seikyu16DataAccess.CreateConnection(ConvertedFilePath))
            {
                using (var seikyu16TemplateDBConnection = Seikyu16TemplateDataAccess.CreateConnection(templateRootPath))
                {
                    seikyu16Connection.Open();
                    // The data-access objects are rebuilt on every run and assigned before
                    // UpdateSeikyu16Table, which passes them to the setting and layout-template
                    // converters.
                    Seikyu16DataAccess = new Seikyu16DataAccess {Container = Seikyu16UnityContainer};
                    Seikyu16TemplateDataAccess = new Seikyu16TemplateDataAccess {Container = Seikyu16UnityContainer};
                    UpdateSeikyu16Table(seikyu16Connection, seikyu16TemplateDBConnection);
                }
            }
        }

        #endregion

        /// <summary>
        ///     15.1.1から16.0.1のコンバート
        /// </summary>
        private void UpdateSeikyu16Table(SqlCeConnection seikyu16Connection, SqlCeConnection seikyu16TemplateConnection)
        {
            // The steps run in this order on the same connection to the copy. There is no catch,
            // so an exception from any step ends the run and propagates out through
            // ExecuteDataConvert.
            var convertSeikyuVersion = new ConvertSeikyuVersion {Seikyu16DBConnection = seikyu16Connection};
            convertSeikyuVersion.Convert();

            var convertSetting = new ConvertSetting
            {
                Seikyu16DataAccess = Seikyu16DataAccess,
                Seikyu16DBConnection = seikyu16Connection,
            };
            convertSetting.Convert();

            // Progress is reported only for the layout-template step, and it is reported before
            // that step starts.
            ProcessChanged(ConvertingTarget151To16.LayoutTemplate);
            var convertLayoutTemplate = new ConvertLayoutTemplate
            {
                Seikyu16DataAccess = Seikyu16DataAccess,
                Seikyu16DBConnection = seikyu16Connection,
                Seikyu16TemplateDataAccess = Seikyu16TemplateDataAccess,
                Seikyu16TemplateDBConnection = seikyu16TemplateConnection
            };
            convertLayoutTemplate.Convert();



        }

        /// <summary>
        ///     コンバート状況通知
        /// </summary>
        /// <param name="target"> コンバート中の対象 </param>
        private void ProcessChanged(ConvertingTarget151To16 target)
        {
            // An event with no subscribers is null, so the notification is skipped.
            if (ConvertingProcessChanged == null)
            {
                return;
            }
            ConvertingProcessChanged(this, new Converting151EventArgs(target));
        }

        #region IDisposable member

        /// <summary>
        ///     リソースの解放
        /// </summary>
        public void Dispose()
        {
        }

        #endregion
    }
}
