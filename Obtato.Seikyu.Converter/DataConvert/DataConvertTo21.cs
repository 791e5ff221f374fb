/*
 * Converts a 20-format data file into a 21-format file in two calls that must come in this order.
 * CreateTemporaryFile makes a work folder beside TargetPath and picks the first file in TargetPath
 * as the source. It then copies a 21 template into the work folder under the source's file name
 * and stores both paths in properties. ExecuteDataConvert opens an SQL Server CE connection on the
 * source and an SQLite connection on the copy, and ConvertSQLiteFromSqlCE passes both connections
 * and both data access objects to a fixed chain of per-table converters. ConvertingProcessChanged
 * tells subscribers when each major stage of that chain starts.
 */
using Unity;
using System;
using System.IO;
using System.Linq;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;
using Obtato.Seikyu.Converter.DataConvert.To21;
using Obtato.Seikyu.Converter.Properties;
using Obtato.Seikyu.Converter.Seikyu20;
using Obtato.Seikyu.Converter.Seikyu21;
using Obtato.Seikyu.PresentationCore.DataConvert;

namespace Obtato.Seikyu.Converter.DataConvert
{
    /// <summary>
    /// コンバークラス
    /// </summary>
    internal class DataConvertTo21 : DataConvertBase, IDataConvertTo21
    {
        #region イベント

        /// <summary>
        /// 変換対象が変更された時に発生する
        /// </summary>
        public event EventHandler<Converting20EventArgs> ConvertingProcessChanged;

        #endregion

        #region プロパティ

        /// <summary>
        /// 新請求君20UnityContainerを取得または設定する
        /// </summary>
        public IUnityContainer Seikyu20UnityContainer { get; set; }
        /// <summary>
        /// 新請求君21UnityContainerを取得または設定する
        /// </summary>
        public IUnityContainer Seikyu21UnityContainer { get; set; }
        /// <summary>
        /// FileSystemServiceを取得または設定する。
        /// </summary>
        public IFileSystemService FileSystemService { get; set; }
        /// <summary>
        /// 新請求君20ファイルパスを取得または設定する
        /// </summary>
        private string Seikyu20FilePath { get; set; }
        /// <summary>
        /// 新請求君20DataAccessを取得または設定する
        /// </summary>
        private Seikyu20DataAccess Seikyu20DataAccess { get; set; }
        /// <summary>
        /// 新請求君21DataAccessを取得または設定する
        /// </summary>
        private Seikyu21DataAccess Seikyu21DataAccess { get; set; }

        #endregion

        #region メソッド

        /// <summary>
        /// 21.0.1形式のファイルを作成する。
        /// </summary>
        /// <returns>一時フォルダのパス</returns>
        public override string CreateTemporaryFile()
        {
            // Logged before the try block, so this line is written even when a later step fails.
            this.Logger.Info("21.0.1形式へのファイルコンバート");
            try
            {
                // The work folder is placed in the parent of TargetPath, so it sits next to the
                // source folder; for a TargetPath of X\src the folder becomes X\ plus the
                // TemporaryFolderConvertTo21 resource name.
                string convertTo21Path =
                    Path.Combine(Directory.GetParent(TargetPath).FullName, Resources.TemporaryFolderConvertTo21);
                // CreateDirectory does nothing when the folder already exists, so a second run
                // reuses the same folder.
                Directory.CreateDirectory(convertTo21Path);
                // Only the first file returned for TargetPath is converted; if the folder is empty
                // this is null, Path.GetFileName then yields null and the Path.Combine on the next
                // line throws ArgumentNullException, which the catch turns into
                // ConverterException.
                Seikyu20FilePath = Directory.GetFiles(TargetPath).FirstOrDefault();
                // The converted file keeps the source file's name but lives in the work folder;
                // ExecuteDataConvert later opens it through this base-class property.
                ConvertedFilePath = Path.Combine(convertTo21Path, Path.GetFileName(Seikyu20FilePath));
                // The template folder is read from the HKLM registry service resolved from the 21
                // container, so Seikyu21UnityContainer must be set before this call.
                var templatePath = Path.Combine(
                    this.Seikyu21UnityContainer.Resolve<IRegistoryService>("HKLM").ReadString(RegistoryKey.TemplatePath),
                    "ConvertTemplate21.dat");
                // The 21 file starts as a copy of the template and is then filled by the
                // converters; File.Copy without overwrite throws if a file of that name is already
                // in the work folder, for example one left by an earlier run.
                File.Copy(templatePath, ConvertedFilePath);
                // The folder is returned, not the file; the file path stays in ConvertedFilePath.
                return convertTo21Path;
            }
            catch (Exception e)
            {
                // Any failure in the block, including a missing template file or registry value,
                // is logged and rethrown as ConverterException with the original exception as its
                // inner exception.
                this.Logger.Error(e, "ファイルが書き込めませんでした。");
                throw new PresentationCore.DataConvert.ConverterException(e.Message, e);
            }
        }
        /// <summary>
        /// 21.0.1形式のファイルを出力する。
        /// </summary>
        public override void ExecuteDataConvert()
        {
            // Depends on CreateTemporaryFile having set Seikyu20FilePath and ConvertedFilePath;
            // both using blocks dispose their connections when the block ends, also when a
            // converter throws.
            using (var seikyuDB = Seikyu20DataAccess.CreateConnection(Seikyu20FilePath))
            using (var seikyu21DB = Seikyu21DataAccess.CreateConnection(ConvertedFilePath))
            {
                // Both connections are opened before any converter runs, because the whole chain
                // shares these two connections.
                seikyuDB.Open();
                // A new data access object bound to the 20 container replaces the property on
                // every call; the converters read this property, so it must be replaced before
                // ConvertSQLiteFromSqlCE runs.
                Seikyu20DataAccess = new Seikyu20DataAccess
                {
                    Container = Seikyu20UnityContainer,
                };

                seikyu21DB.Open();
                // The same is done for the 21 side, with the data access object bound to the 21
                // container.
                Seikyu21DataAccess = new Seikyu21DataAccess
                {
                    Container = Seikyu21UnityContainer,
                };

                // The target (SQLite, 21) connection is passed first and the source (SQL Server
                // CE, 20) connection second.
                ConvertSQLiteFromSqlCE(seikyu21DB, seikyuDB);
            }
        }
        /// <summary>
        /// 新請求君20のDBから新請求君21のDBにコンバートする。
        /// </summary>
        /// <param name="seikyu21Connection">新請求君21のDB接続情報</param>
        /// <param name="seikyu20Connection">新請求君20のDB接続情報</param>
        private void ConvertSQLiteFromSqlCE(System.Data.SQLite.SQLiteConnection seikyu21Connection,
            System.Data.SqlServerCe.SqlCeConnection seikyu20Connection)
        {
            // 設定値
            ProcessChanged(ConvertingTarget20To21.Setting);
            // The Setting stage covers this converter and the next twelve, all reported by the
            // single Setting event raised just above.
            new ConvertSetting
            {
                // Every converter in the chain gets the same four values through its initializer;
                // Convert is called at once on the new instance, which is not kept afterwards.
                Seikyu20DataAccess = this.Seikyu20DataAccess,
                Seikyu21DataAccess = this.Seikyu21DataAccess,
                Seikyu20DBConnection = seikyu20Connection,
                Seikyu21DBConnection = seikyu21Connection
            }.Convert();
            new ConvertRecentlyCreatedForm
            {
                Seikyu20DataAccess = this.Seikyu20DataAccess,
                Seikyu21DataAccess = this.Seikyu21DataAccess,
                Seikyu20DBConnection = seikyu20Connection,
                Seikyu21DBConnection = seikyu21Connection
            }.Convert();
            new ConvertStatics
            {
                Seikyu20DataAccess = this.Seikyu20DataAccess,
                Seikyu21DataAccess = this.Seikyu21DataAccess,
                Seikyu20DBConnection = seikyu20Connection,
                Seikyu21DBConnection = seikyu21Connection
            }.Convert();
            new ConvertFavorite
            {
                Seikyu20DataAccess = this.Seikyu20DataAccess,
                Seikyu21DataAccess = this.Seikyu21DataAccess,
                Seikyu20DBConnection = seikyu20Connection,
                Seikyu21DBConnection = seikyu21Connection
            }.Convert();
            new ConvertSalesPerson
            {
                Seikyu20DataAccess = this.Seikyu20DataAccess,
                Seikyu21DataAccess = this.Seikyu21DataAccess,
                Seikyu20DBConnection = seikyu20Connection,
                Seikyu21DBConnection = seikyu21Connection
            }.Convert();
            new ConvertAbstract()
            {
                Seikyu20DataAccess = this.Seikyu20DataAccess,
                Seikyu21DataAccess = this.Seikyu21DataAccess,
                Seikyu20DBConnection = seikyu20Connection,
                Seikyu21DBConnection = seikyu21Connection
            }.Convert();
            new ConvertQuoteSubject()
            {
                Seikyu20DataAccess = this.Seikyu20DataAccess,
                Seikyu21DataAccess = this.Seikyu21DataAccess,
                Seikyu20DBConnection = seikyu20Connection,
                Seikyu21DBConnection = seikyu21Connection
            }.Convert();
            new ConvertQuoteDeliveryDueDate()
            {
                Seikyu20DataAccess = this.Seikyu20DataAccess,
                Seikyu21DataAccess = this.Seikyu21DataAccess,
                Seikyu20DBConnection = seikyu20Connection,
                Seikyu21DBConnection = seikyu21Connection
            }.Convert();
            new ConvertQuoteDealProcess()
            {
                Seikyu20DataAccess = this.Seikyu20DataAccess,
                Seikyu21DataAccess = this.Seikyu21DataAccess,
                Seikyu20DBConnection = seikyu20Connection,
                Seikyu21DBConnection = seikyu21Connection
            }.Convert();
            new ConvertQuoteDeliveryPlace()
            {
                Seikyu20DataAccess = this.Seikyu20DataAccess,
                Seikyu21DataAccess = this.Seikyu21DataAccess,
                Seikyu20DBConnection = seikyu20Connection,
                Seikyu21DBConnection = seikyu21Connection
            }.Convert();
            new ConvertQuoteExpirationDate()
            {
                Seikyu20DataAccess = this.Seikyu20DataAccess,
                Seikyu21DataAccess = this.Seikyu21DataAccess,
                Seikyu20DBConnection = seikyu20Connection,
                Seikyu21DBConnection = seikyu21Connection
            }.Convert();
            new ConvertSalesPersonSeal()
            {
                Seikyu20DataAccess = this.Seikyu20DataAccess,
                Seikyu21DataAccess = this.Seikyu21DataAccess,
                Seikyu20DBConnection = seikyu20Connection,
                Seikyu21DBConnection = seikyu21Connection
            }.Convert();
            new ConvertCourierFormSetting()
            {
                Seikyu20DataAccess = this.Seikyu20DataAccess,
                Seikyu21DataAccess = this.Seikyu21DataAccess,
                Seikyu20DBConnection = seikyu20Connection,
                Seikyu21DBConnection = seikyu21Connection
            }.Convert();
            // 顧客・得意先
            ProcessChanged(ConvertingTarget20To21.Customer);
            // Converters run strictly one after another, so an exception from any of them skips
            // all later ones and leaves the 21 file only partly filled.
            new ConvertCustomer
            {
                Seikyu20DataAccess = this.Seikyu20DataAccess,
                Seikyu21DataAccess = this.Seikyu21DataAccess,
                Seikyu20DBConnection = seikyu20Connection,
                Seikyu21DBConnection = seikyu21Connection
            }.Convert();
            // 伝票
            ProcessChanged(ConvertingTarget20To21.Form);
            // Each later stage raises its own event first, so subscribers learn about a stage
            // before its converter starts.
            new ConvertForm
            {
                Seikyu20DataAccess = this.Seikyu20DataAccess,
                Seikyu21DataAccess = this.Seikyu21DataAccess,
                Seikyu20DBConnection = seikyu20Connection,
                Seikyu21DBConnection = seikyu21Connection
            }.Convert();
            // 帳票履歴
            ProcessChanged(ConvertingTarget20To21.FormHistory);
            new ConvertFormHistory
            {
                Seikyu20DataAccess = this.Seikyu20DataAccess,
                Seikyu21DataAccess = this.Seikyu21DataAccess,
                Seikyu20DBConnection = seikyu20Connection,
                Seikyu21DBConnection = seikyu21Connection
            }.Convert();
            // 雛型データ
            ProcessChanged(ConvertingTarget20To21.FormTemplate);
            new ConvertFormTemplate
            {
                Seikyu20DataAccess = this.Seikyu20DataAccess,
                Seikyu21DataAccess = this.Seikyu21DataAccess,
                Seikyu20DBConnection = seikyu20Connection,
                Seikyu21DBConnection = seikyu21Connection
            }.Convert();
            // 画像
            ProcessChanged(ConvertingTarget20To21.Image);
            new ConvertImage
            {
                Seikyu20DataAccess = this.Seikyu20DataAccess,
                Seikyu21DataAccess = this.Seikyu21DataAccess,
                Seikyu20DBConnection = seikyu20Connection,
                Seikyu21DBConnection = seikyu21Connection
            }.Convert();
            // マスター商品
            ProcessChanged(ConvertingTarget20To21.TmpProduct);
            new ConvertProduct
            {
                Seikyu20DataAccess = this.Seikyu20DataAccess,
                Seikyu21DataAccess = this.Seikyu21DataAccess,
                Seikyu20DBConnection = seikyu20Connection,
                Seikyu21DBConnection = seikyu21Connection
            }.Convert();
            // 税区分
            ProcessChanged(ConvertingTarget20To21.TaxRateType);
            new ConvertTaxRateType
            {
                Seikyu20DataAccess = this.Seikyu20DataAccess,
                Seikyu21DataAccess = this.Seikyu21DataAccess,
                Seikyu20DBConnection = seikyu20Connection,
                Seikyu21DBConnection = seikyu21Connection
            }.Convert();
            // レイアウト
            ProcessChanged(ConvertingTarget20To21.LayoutTemplate);
            new ConvertLayoutTemplate
            {
                Seikyu20DataAccess = this.Seikyu20DataAccess,
                Seikyu21DataAccess = this.Seikyu21DataAccess,
                Seikyu20DBConnection = seikyu20Connection,
                Seikyu21DBConnection = seikyu21Connection
            }.Convert();        
            // 新請求君21バージョン管理を更新
            new ConvertSeikyuVersion
            {
                // The version row is written last, so the 21 file carries the new version only
                // after every earlier converter has returned without throwing; this step raises no
                // event of its own.
                Seikyu20DataAccess = this.Seikyu20DataAccess,
                Seikyu21DataAccess = this.Seikyu21DataAccess,
                Seikyu20DBConnection = seikyu20Connection,
                Seikyu21DBConnection = seikyu21Connection
            }.Convert();
        }
        /// <summary>
        /// 変換対象の更新。
        /// </summary>
        /// <param name="target">変換対象</param>
        private void ProcessChanged(ConvertingTarget20To21 target)
        {
            // With no subscribers the event is null and invoking it would throw
            // NullReferenceException, so the method returns instead.
            if (ConvertingProcessChanged == null)
            {
                return;
            }
            // Handlers run synchronously on the converting thread and receive this converter as
            // sender, before the stage's converter starts.
            ConvertingProcessChanged(this, new Converting20EventArgs(target));
        }
        /// <summary>
        /// リソースを解放する。
        /// </summary>
        public void Dispose()
        {
        }
        #endregion
    }
}
