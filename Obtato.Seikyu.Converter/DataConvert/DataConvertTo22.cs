/*
 * Upgrades a 21-format data file to the 22 format by working on a copy of it. CreateTemporaryFile
 * copies the first file found in TargetPath, unchanged, into a work folder beside TargetPath and
 * records its path. ExecuteDataConvert then opens that copy and the installed template.SD22 as two
 * SQLite connections. UpdateSeikyu22Table writes the new version first, then runs the layout and
 * favorite converters, each of which receives the copy's and the template's connection and data
 * access object. ConvertingProcessChanged reports only the layout stage.
 */
using Unity;
using System;
using System.IO;
using System.Linq;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;
using Obtato.Seikyu.Converter.DataConvert.To22;
using Obtato.Seikyu.Converter.Properties;
using Obtato.Seikyu.Converter.Seikyu22;
using Obtato.Seikyu.PresentationCore.DataConvert;

namespace Obtato.Seikyu.Converter.DataConvert
{
    /// <summary>
    /// コンバークラス
    /// </summary>
    internal class DataConvertTo22 : DataConvertBase, IDataConvertTo22
    {
        #region イベント

        /// <summary>
        /// 変換対象が変更された時に発生する
        /// </summary>
        public event EventHandler<Converting21EventArgs> ConvertingProcessChanged;

        #endregion

        #region プロパティ

        /// <summary>
        /// 新請求君22UnityContainerを取得または設定する
        /// </summary>
        public IUnityContainer Seikyu22UnityContainer { get; set; }
        /// <summary>
        /// FileSystemServiceを取得または設定する。
        /// </summary>
        public IFileSystemService FileSystemService { get; set; }
        /// <summary>
        /// 新請求君21ファイルパスを取得または設定する
        /// </summary>
        private string Seikyu21FilePath { get; set; }
        /// <summary>
        /// 新請求君22DataAccessを取得または設定する
        /// </summary>
        private Seikyu22DataAccess Seikyu22DataAccess { get; set; }
        /// <summary>
        /// 新請求君22雛型DataAccessを取得または設定する
        /// </summary>
        private Seikyu22DataAccess Seikyu22TemplateDataAccess { get; set; }

        #endregion

        #region メソッド

        /// <summary>
        /// コンバータ後一時フォルダの作成を行う。
        /// </summary>
        /// <returns>一時フォルダのパス</returns>
        public override string CreateTemporaryFile()
        {
            this.Logger.Info("22.0.1形式へのファイルコンバート");
            try
            {
                string convertTo22Path =
                    Path.Combine(Directory.GetParent(TargetPath).FullName, Resources.TemporaryFolderConvertTo22);
                // The folder is created beside TargetPath, in its parent; CreateDirectory does
                // nothing if the folder already exists.
                Directory.CreateDirectory(convertTo22Path);
                string directory = TargetPath;
                // Only the first file returned is used; on an empty folder this is null, and
                // Path.Combine on the following line throws, which the catch rethrows as
                // ConverterException.
                string seikyuPath = Directory.GetFiles(directory).FirstOrDefault();
                Seikyu21FilePath = seikyuPath;
                ConvertedFilePath = Path.Combine(convertTo22Path, Path.GetFileName(seikyuPath));
                // Here the source file itself is copied, so the 22 file starts with all of the 21
                // data and is only updated; without overwrite, File.Copy throws if the name
                // already exists in the work folder.
                File.Copy(seikyuPath, ConvertedFilePath);
                return convertTo22Path;
            }
            catch (Exception e)
            {
                this.Logger.Error(e, "ファイルが書き込めませんでした。");
                throw new PresentationCore.DataConvert.ConverterException(e.Message, e);
            }
        }
        /// <summary>
        /// 22.0.1形式のファイルを出力する。
        /// </summary>
        public override void ExecuteDataConvert()
        {
            // The template path comes from the HKLM registry service resolved from the 22
            // container; the template is opened as a second database and is never copied.
            string templatePath = Path.Combine(
                this.Seikyu22UnityContainer.Resolve<IRegistoryService>("HKLM").ReadString(RegistoryKey.TemplatePath),
                "template.SD22");
            using (var seikyu22DB = Seikyu22DataAccess.CreateConnection(ConvertedFilePath))
            using (var templateDB = Seikyu22DataAccess.CreateConnection(templatePath))
            {
                // Both connections are opened before the data access objects are replaced and
                // before any converter runs.
                seikyu22DB.Open();
                templateDB.Open();
                // Two separate data access instances are built over the same container, one used
                // with the copy and one with the template.
                Seikyu22DataAccess = new Seikyu22DataAccess
                {
                    Container = Seikyu22UnityContainer,
                };
                Seikyu22TemplateDataAccess = new Seikyu22DataAccess
                {
                    Container = Seikyu22UnityContainer,
                };

                // Relies on ConvertedFilePath having been set by CreateTemporaryFile; both
                // connections are disposed when the block ends, also on an exception.
                UpdateSeikyu22Table(seikyu22DB, templateDB);
            }
        }
        /// <summary>
        /// 新請求君22形式のバージョンテーブルを更新する。
        /// </summary>
        /// <param name="connection">SQLiteデータベース接続情報</param>
        /// <param name="templateConnection">既存雛型データベース接続情報</param>
        private void UpdateSeikyu22Table(System.Data.SQLite.SQLiteConnection connection,
                                         System.Data.SQLite.SQLiteConnection templateConnection)
        {
            // The version is updated before any other step, so if a later converter throws, the
            // copy already carries the new version; this converter receives only the copy's
            // connection.
            new ConvertSeikyuVersion
            {
                Seikyu22DBConnection = connection,
            }.Convert();

            // レイアウト
            ProcessChanged(ConvertingTarget21To22.LayoutTemplate);
            new ConvertLayoutTemplate
            {
                Seikyu22DataAccess = this.Seikyu22DataAccess,
                Seikyu22DBConnection = connection,
                Seikyu22TemplateDataAccess = this.Seikyu22TemplateDataAccess,
                Seikyu22TemplateDBConnection = templateConnection
            }.Convert();

            // お気に入り検索
            new ConvertFavorite
            {
                // Favorites run after the layout stage without an event of their own, so
                // subscribers still see the layout stage while they run.
                Seikyu22DataAccess = this.Seikyu22DataAccess,
                Seikyu22DBConnection = connection,
                Seikyu22TemplateDataAccess = this.Seikyu22TemplateDataAccess,
                Seikyu22TemplateDBConnection = templateConnection
            }.Convert();
        }

        /// <summary>
        /// 変換対象の更新。
        /// </summary>
        /// <param name="target">変換対象</param>
        private void ProcessChanged(ConvertingTarget21To22 target)
        {
            // With no subscribers the event is null, so the method returns instead of invoking it.
            if (ConvertingProcessChanged == null)
            {
                return;
            }
            ConvertingProcessChanged(this, new Converting21EventArgs(target));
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
