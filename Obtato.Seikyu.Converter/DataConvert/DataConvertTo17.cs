/*
 * Upgrades a 16.0.1 billing file to 17.0.1 in two phases. The base DataConvert first calls
 * CreateTemporaryFile, which copies the first file in the target folder into a work folder beside
 * that folder and remembers the original path. It then calls ExecuteDataConvert, which reshapes
 * the copy's tables and next opens the original file as a second connection. From that connection
 * it moves data into the copy through a fixed chain of converters, all sharing the same two
 * data-access objects and two connections. ConvertingProcessChanged reports five of the steps, and
 * Dispose releases the data-access objects and both containers.
 */
using System;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using Unity;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;
using Obtato.Seikyu.Converter.Seikyu16;
using Obtato.Seikyu.Converter.Seikyu17;
using Obtato.Seikyu.Converter.DataConvert.To17;
using Obtato.Seikyu.Converter.Properties;
using Obtato.Seikyu.PresentationCore.DataConvert;

namespace Obtato.Seikyu.Converter.DataConvert
{
    /// <summary>
    ///     16.0.1から17.0.1のバージョンアップ
    /// </summary>
    internal class DataConvertTo17 : DataConvertBase, IDataConvertTo17, IDisposable
    {
        /// <summary>
        ///     コンバート中の状態
        /// </summary>
        public event EventHandler<Converting16EventArgs> ConvertingProcessChanged;

        /// <summary>
        ///     請求書16用のコンテナ
        /// </summary>
        public IUnityContainer Seikyu16UnityContainer { get; set; }

        /// <summary>
        ///     請求書17用のコンテナ
        /// </summary>
        public IUnityContainer Seikyu17UnityContainer { get; set; }

        /// <summary>
        ///     ファイルシステムサービス
        /// </summary>
        public IFileSystemService FileSystemService { get; set; }

        /// <summary>
        ///     16.0.1がコンバートされるデータベース
        /// </summary>
        private string Seikyu16FilePath { get; set; }

        /// <summary>
        ///     請求書16.0.1へのデータアクセス
        /// </summary>
        private Seikyu16DataAccess Seikyu16DataAccess { get; set; }

        /// <summary>
        ///     請求書17.0.1へのデータアクセス
        /// </summary>
        private Seikyu17DataAccess Seikyu17DataAccess { get; set; }

        /// <summary>
        ///     テンプレートへのデータアクセス
        /// </summary>
        private Seikyu17TemplateDataAccess Seikyu17TemplateDataAccess { get; set; }

        #region IDataConvertTo17 member

        /// <summary>
        ///     器の中で作業を行うためのファイルを作製
        /// </summary>
        /// <returns> 作製された一時フォルダのパス </returns>
        public override string CreateTemporaryFile()
        {
            // Logger is used outside the try, so it must be set before DataConvert; a null Logger
            // surfaces as NullReferenceException rather than ConverterException.
            Logger.Info("17.0.1形式へのファイルコンバート");

            try
            {
                // The work folder is named by Resources.TemporaryFolderConvertTo17. It goes under
                // the directory that FileSystemService reports as the parent of TargetPath, so it
                // sits beside the source folder rather than inside it.
                var convertedResultPath = Path.Combine(
                    FileSystemService.DirectoryGetParent(TargetPath).FullName,
                    Resources.TemporaryFolderConvertTo17
                    );

                FileSystemService.DirectoryCreateDirectory(convertedResultPath);

                string convertTargetPath = TargetPath;

                // TargetPath is treated as a folder, and only its first listed file is converted.
                // An empty listing gives null here; Path.GetFileName(null) returns null and
                // Path.Combine then throws ArgumentNullException, which the catch wraps as
                // ConverterException.
                string targetFilePath =
                    FileSystemService.GetDirectoryFileList(convertTargetPath).FirstOrDefault();

                // The original path is kept so that ExecuteDataConvert can reopen the 16.0.1 file
                // as the second connection after the copy has been restructured.
                Seikyu16FilePath = targetFilePath;

                // The copy keeps the source file name. For example, a target folder In whose first
                // file is F gives ConvertedFilePath = (parent of In)\(TemporaryFolderConvertTo17
                // value)\F.
                ConvertedFilePath = Path.Combine(
                    convertedResultPath,
                    Path.GetFileName(targetFilePath)
                    );

                // 作業用フォルダへコピーする
                FileSystemService.Copy(
                    targetFilePath,
                    ConvertedFilePath
                    );

                return convertedResultPath;
            }
            catch (Exception ex)
            {
                // Any failure from folder creation, listing or copying is logged and rethrown as
                // ConverterException with the original message and inner exception.
                // ExecuteDataConvert is then never reached, because the base DataConvert calls it
                // only after this method returns.
                Logger.Error(ex, "ファイルが書き込めませんでした。");
                throw new ConverterException(ex.Message, ex);
            }
        }

        /// <summary>
        ///     実際にコンバートを実行
        /// </summary>
        public override void ExecuteDataConvert()
        {
            // This connection is over the copy in the work folder. Its using block encloses the
            // second connection, so the copy stays open through both phases.
            using (SqlCeConnection seikyu17Connection = Seikyu16DataAccess.CreateConnection(ConvertedFilePath))
            {
                // 請求ファイルをオープンする
                seikyu17Connection.Open();


                // The table-structure phase runs to completion on the copy before the original
                // file is opened.
                UpdateSeikyu17Table(seikyu17Connection); // テーブル構成の更新
                // Opens the original file path saved by CreateTemporaryFile; this connection is
                // passed to every data step as the 16.0.1 side.
                using (SqlCeConnection seikyu16Connection = Seikyu16DataAccess.CreateConnection(Seikyu16FilePath))
                {
                    seikyu16Connection.Open();
                    // The data-access objects are built from their own containers only after both
                    // connections are open. They are kept in properties so that
                    // UpdateDataSeikyu17Table can hand them to every step and Dispose can release
                    // them later.
                    Seikyu16DataAccess = new Seikyu16DataAccess {Container = Seikyu16UnityContainer};
                    Seikyu17DataAccess = new Seikyu17DataAccess {Container = Seikyu17UnityContainer};
                    // Nothing here catches exceptions, so a failure in either phase propagates out
                    // of ExecuteDataConvert. The using blocks still close the original connection
                    // first and then the copy's.
                    UpdateDataSeikyu17Table(seikyu17Connection, seikyu16Connection); // データの移行
                }
            }
        }

        #endregion

        /// <summary>
        ///     16.0.1から17.0.1のコンバート
        /// </summary>
        private void UpdateSeikyu17Table(SqlCeConnection seikyu17Connection)
        {
            // These steps touch only the copy's connection: the version first, then form info,
            // tax-rate type, product info and tax rate. Each step after the version raises
            // ConvertingProcessChanged before its Convert call, so a listener learns which step is
            // about to run.
            var convertSeikyuVersion = new ConvertSeikyuVersion {Seikyu17DBConnection = seikyu17Connection};
            convertSeikyuVersion.Convert();

            // テーブル項目のコンバート
            var convertFormInfo = new ConvertFormInfo {Seikyu17DBConnection = seikyu17Connection};
            ProcessChanged(ConvertingTarget16To17.FormInfo);
            convertFormInfo.Convert();

            // テーブル項目のコンバート
            var convertTaxRateType = new ConvertTaxRateType {Seikyu17DBConnection = seikyu17Connection};
            ProcessChanged(ConvertingTarget16To17.TaxRateType);
            convertTaxRateType.Convert();

            // テーブル項目のコンバート
            var convertProductInfo = new ConvertProductInfo {Seikyu17DBConnection = seikyu17Connection};
            ProcessChanged(ConvertingTarget16To17.ProductInfo);
            convertProductInfo.Convert();

            // テーブル項目のコンバート
            var convertTaxRate = new ConvertTaxRate {Seikyu17DBConnection = seikyu17Connection};
            ProcessChanged(ConvertingTarget16To17.TaxRate);
            convertTaxRate.Convert();
        }

        /// <summary>
        ///     16.0.1から17.0.1のコンバート
        /// </summary>
        private void UpdateDataSeikyu17Table(SqlCeConnection seikyu17Connection, SqlCeConnection seikyu16Connection)
        {
            // Every data step gets the same pair of data-access objects and the same pair of
            // connections. The steps run in the order written, each only after the previous
            // Convert returns, and an exception in one skips all the rest.
            var convertLayoutTemplate = new ConvertLayoutTemplate
                                            {
                                                Seikyu16DataAccess = Seikyu16DataAccess,
                                                Seikyu17DataAccess = Seikyu17DataAccess,
                                                Seikyu16DBConnection = seikyu16Connection,
                                                Seikyu17DBConnection = seikyu17Connection
                                            };
            convertLayoutTemplate.Convert();

            var convertForm = new ConvertForm
                                  {
                                      Seikyu16DataAccess = Seikyu16DataAccess,
                                      Seikyu17DataAccess = Seikyu17DataAccess,
                                      Seikyu16DBConnection = seikyu16Connection,
                                      Seikyu17DBConnection = seikyu17Connection
                                  };
            convertForm.Convert();

            var convertFormHistory = new ConvertFormHistory
                                         {
                                             Seikyu16DataAccess = Seikyu16DataAccess,
                                             Seikyu17DataAccess = Seikyu17DataAccess,
                                             Seikyu16DBConnection = seikyu16Connection,
                                             Seikyu17DBConnection = seikyu17Connection
                                         };
            convertFormHistory.Convert();

            var convertFormTemplate = new ConvertFormTemplate
                                          {
                                              Seikyu16DataAccess = Seikyu16DataAccess,
                                              Seikyu17DataAccess = Seikyu17DataAccess,
                                              Seikyu16DBConnection = seikyu16Connection,
                                              Seikyu17DBConnection = seikyu17Connection
                                          };
            convertFormTemplate.Convert();

            var convertProduct = new ConvertProduct
                                     {
                                         Seikyu16DataAccess = Seikyu16DataAccess,
                                         Seikyu17DataAccess = Seikyu17DataAccess,
                                         Seikyu16DBConnection = seikyu16Connection,
                                         Seikyu17DBConnection = seikyu17Connection
                                     };
            convertProduct.Convert();

            var convertCustomer = new ConvertCustomer
                                      {
                                          Seikyu16DataAccess = Seikyu16DataAccess,
                                          Seikyu17DataAccess = Seikyu17DataAccess,
                                          Seikyu16DBConnection = seikyu16Connection,
                                          Seikyu17DBConnection = seikyu17Connection
                                      };
            convertCustomer.Convert();
            // Unlike the structure steps, the Customer notification is raised after
            // ConvertCustomer has finished. It is the only progress event in this phase.
            ProcessChanged(ConvertingTarget16To17.Customer);

            // From here on, the steps for setting, statistics, favorites, recently created forms,
            // seals, sales person, abstract and the four quote items run without any progress
            // notification.
            var convertSetting = new ConvertSetting
                                     {
                                         Seikyu16DataAccess = Seikyu16DataAccess,
                                         Seikyu17DataAccess = Seikyu17DataAccess,
                                         Seikyu16DBConnection = seikyu16Connection,
                                         Seikyu17DBConnection = seikyu17Connection
                                     };
            convertSetting.Convert();

            var convertStatics = new ConvertStatics
                                     {
                                         Seikyu16DataAccess = Seikyu16DataAccess,
                                         Seikyu17DataAccess = Seikyu17DataAccess,
                                         Seikyu16DBConnection = seikyu16Connection,
                                         Seikyu17DBConnection = seikyu17Connection
                                     };
            convertStatics.Convert();

            var convertFavorites = new ConvertFavorite
                                       {
                                           Seikyu16DataAccess = Seikyu16DataAccess,
                                           Seikyu17DataAccess = Seikyu17DataAccess,
                                           Seikyu16DBConnection = seikyu16Connection,
                                           Seikyu17DBConnection = seikyu17Connection
                                       };
            convertFavorites.Convert();

            var convertRecentlyCreatedForm = new ConvertRecentlyCreatedForm
                                                 {
                                                     Seikyu16DataAccess = Seikyu16DataAccess,
                                                     Seikyu17DataAccess = Seikyu17DataAccess,
                                                     Seikyu16DBConnection = seikyu16Connection,
                                                     Seikyu17DBConnection = seikyu17Connection
                                                 };
            convertRecentlyCreatedForm.Convert();

            var convertSalesPersonSeals = new ConvertSalesPersonSeals
                                              {
                                                  Seikyu16DataAccess = Seikyu16DataAccess,
                                                  Seikyu17DataAccess = Seikyu17DataAccess,
                                                  Seikyu16DBConnection = seikyu16Connection,
                                                  Seikyu17DBConnection = seikyu17Connection
                                              };
            convertSalesPersonSeals.Convert();

            var convertSalesPerson = new ConvertSalesPerson
                                         {
                                             Seikyu16DataAccess = Seikyu16DataAccess,
                                             Seikyu17DataAccess = Seikyu17DataAccess,
                                             Seikyu16DBConnection = seikyu16Connection,
                                             Seikyu17DBConnection = seikyu17Connection
                                         };
            convertSalesPerson.Convert();

            var convertAbstract = new ConvertAbstract
                                      {
                                          Seikyu16DataAccess = Seikyu16DataAccess,
                                          Seikyu17DataAccess = Seikyu17DataAccess,
                                          Seikyu16DBConnection = seikyu16Connection,
                                          Seikyu17DBConnection = seikyu17Connection
                                      };
            convertAbstract.Convert();

            var convertQuote = new ConvertQuoteSubject
                                   {
                                       Seikyu16DataAccess = Seikyu16DataAccess,
                                       Seikyu17DataAccess = Seikyu17DataAccess,
                                       Seikyu16DBConnection = seikyu16Connection,
                                       Seikyu17DBConnection = seikyu17Connection
                                   };
            convertQuote.Convert();

            var convertDeliveryDueDate = new ConvertQuoteDeliveryDueDate
                                             {
                                                 Seikyu16DataAccess = Seikyu16DataAccess,
                                                 Seikyu17DataAccess = Seikyu17DataAccess,
                                                 Seikyu16DBConnection = seikyu16Connection,
                                                 Seikyu17DBConnection = seikyu17Connection
                                             };
            convertDeliveryDueDate.Convert();

            var convertDealProcess = new ConvertQuoteDealProcess
                                         {
                                             Seikyu16DataAccess = Seikyu16DataAccess,
                                             Seikyu17DataAccess = Seikyu17DataAccess,
                                             Seikyu16DBConnection = seikyu16Connection,
                                             Seikyu17DBConnection = seikyu17Connection
                                         };
            convertDealProcess.Convert();

            var convertDeliveryPlace = new ConvertQuoteDeliveryPlace
                                           {
                                               Seikyu16DataAccess = Seikyu16DataAccess,
                                               Seikyu17DataAccess = Seikyu17DataAccess,
                                               Seikyu16DBConnection = seikyu16Connection,
                                               Seikyu17DBConnection = seikyu17Connection
                                           };
            convertDeliveryPlace.Convert();

            var convertExpirationDate = new ConvertQuoteExpirationDate
                                            {
                                                Seikyu16DataAccess = Seikyu16DataAccess,
                                                Seikyu17DataAccess = Seikyu17DataAccess,
                                                Seikyu16DBConnection = seikyu16Connection,
                                                Seikyu17DBConnection = seikyu17Connection
                                            };
            // This is the last step; once it returns, ExecuteDataConvert leaves both using blocks
            // and the connections are closed.
            convertExpirationDate.Convert();
        }

        /// <summary>
        ///     コンバート状況通知
        /// </summary>
        /// <param name="target"> コンバート中の対象 </param>
        private void ProcessChanged(ConvertingTarget16To17 target)
        {
            // An event with no subscribers is null, so the notification is skipped. Otherwise the
            // handlers run synchronously, and the next conversion step waits until they return.
            if (ConvertingProcessChanged == null)
            {
                return;
            }
            ConvertingProcessChanged(this, new Converting16EventArgs(target));
        }

        #region IDisposable member

        /// <summary>
        ///     リソースの解放
        /// </summary>
        public void Dispose()
        {
            // The data-access objects are created only inside ExecuteDataConvert. They are still
            // null if Dispose runs before any conversion, or after a failure in
            // CreateTemporaryFile or in the structure phase, and these checks skip them in that
            // case.
            if (Seikyu16DataAccess != null)
            {
                Seikyu16DataAccess.Dispose();
            }
            // The containers are assigned from outside but disposed here, so this object takes
            // ownership of them, and callers should not rely on them after Dispose.
            if (Seikyu16UnityContainer != null)
            {
                Seikyu16UnityContainer.Dispose();
            }
            if (Seikyu17DataAccess != null)
            {
                Seikyu17DataAccess.Dispose();
            }
            // The Seikyu17 container is disposed after the data-access object that was built from
            // it, matching the order used for the Seikyu16 pair above.
            if (Seikyu17UnityContainer != null)
            {
                Seikyu17UnityContainer.Dispose();
            }
        }

        #endregion
    }
}
