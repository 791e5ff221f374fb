/*
 * Upgrades a billing data file to the 15.1.1 format by working on a copy. The base DataConvert
 * stores TargetPath and the other inputs, then calls CreateTemporaryFile and then
 * ExecuteDataConvert. CreateTemporaryFile copies the first file listed in the target folder into a
 * work folder beside that folder. ExecuteDataConvert opens the copy and runs the version and
 * tax-rate converters on that one connection. Logger and FileSystemService must be set before
 * DataConvert is called.
 */
using System;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using Unity;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;
using Obtato.Seikyu.Converter.DataConvert.To151;
using Obtato.Seikyu.Converter.Properties;
using Obtato.Seikyu.Converter.Seikyu151;
using Obtato.Seikyu.PresentationCore.DataConvert;

namespace Obtato.Seikyu.Converter.DataConvert
{
    /// <summary>
    ///     15.1.1形式へのコンバート
    /// </summary>
    internal class DataConvertTo151 : DataConvertBase, IDataConvertTo151, IDisposable
    {
        /// <summary>
        ///     請求書15.1.1用のコンテナ
        /// </summary>
        public IUnityContainer Seikyu151UnityContainer { get; set; }

        /// <summary>
        ///     ファイルシステムサービス
        /// </summary>
        public IFileSystemService FileSystemService { get; set; }

        /// <summary>
        ///     コンバート元のファイルのパス
        /// </summary>
        private string Seikyu15FilePath { get; set; }

        /// <summary>
        ///     器の中で作業を行うためのファイルを作製
        /// </summary>
        /// <returns> 作製された一時フォルダのパス </returns>
        public override string CreateTemporaryFile()
        {
            Logger.Info("15.1.1形式へのファイルコンバート");

            try
            {
                // The work folder goes under the directory that FileSystemService reports as the
                // parent of TargetPath, so it sits beside the folder being converted rather than
                // inside it.
                var convertedResultPath = Path.Combine(
                    FileSystemService.DirectoryGetParent(TargetPath).FullName,
                    Resources.TemporaryFolderConvertTo151
                );

                FileSystemService.DirectoryCreateDirectory(convertedResultPath);

                string convertTargetPath = TargetPath;

                // Only the first listed file is converted. If the folder lists nothing,
                // targetFilePath is null, Path.GetFileName returns null and Path.Combine throws
                // ArgumentNullException, which the catch below turns into a ConverterException.
                string targetFilePath =
                    FileSystemService.GetDirectoryFileList(convertTargetPath).FirstOrDefault();

                Seikyu15FilePath = targetFilePath;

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
                // Any failure inside the try is logged with its exception, then rethrown as
                // ConverterException with the same message and the original as inner exception.
                Logger.Error(ex, "ファイルが書き込めませんでした。");
                throw new ConverterException(ex.Message, ex);
            }
        }

        /// <summary>
        ///     実際にコンバートを実行
        /// </summary>
        public override void ExecuteDataConvert()
        {
            // Opens the copy made by CreateTemporaryFile, so ConvertedFilePath must already be
            // set. The using block closes the connection even when a converter throws.
            using (var seikyu151Connection = Seikyu151DataAccess.CreateConnection(ConvertedFilePath))
            {
                seikyu151Connection.Open();
                UpdateSeikyu151Table(seikyu151Connection);
            }
        }

        /// <summary>
        ///     15.0.1から15.1.1のコンバート
        /// </summary>
        private void UpdateSeikyu151Table(SqlCeConnection connection)
        {
            // The version stamp is converted first, then the tax rates, and both run on the same
            // open connection.
            var convertSeikyuVersion = new ConvertSeikyuVersion {Seikyu151DBConnection = connection};
            convertSeikyuVersion.Convert();

            // 税率をコンバート
            var convertTaxRate = new ConvertTaxRate { Seikyu151DBConnection = connection };
            convertTaxRate.Convert();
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
