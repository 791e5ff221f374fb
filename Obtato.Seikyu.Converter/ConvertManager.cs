/*
 * Upgrades an older data set to the current format and moves registry settings forward. MoveFiles
 * must run first. It rebuilds a temporary folder tree under the system temp path, puts the source
 * there, and records the product root that DataConvert later moves its result into. DataConvert
 * reads the data version from the first file in that folder. It then passes the folder through a
 * chain of one-step converters, each resolved from a private Unity container, given the injected
 * logger and services, and fed the previous step's output folder. RegistryConvert separately finds
 * the newest installed registry version, upgrades it one version at a time and removes keys left
 * by the versions in between.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;

using Unity;

using Slf;

using Obtato.Seikyu.BizLogic.Data.DataSource.Core;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;
using Obtato.Seikyu.Model;

using Obtato.Seikyu.Converter.DataConvert;
using Obtato.Seikyu.Converter.FileHistoryConvert;
using Obtato.Seikyu.Converter.RegistryConvert;
using Obtato.Seikyu.PresentationCore.DataConvert;

namespace Obtato.Seikyu.Converter
{
    using DataBaseEngine = Obtato.Seikyu.BizLogic.Data.DataSource.DataBaseEngine;

    using ISeikyuVersionDao = Obtato.Seikyu.BizLogic.Data.DataSource.ISeikyuVersionDao;
    using IDaoManager = Obtato.Seikyu.BizLogic.Data.DataSource.IDaoManager;

    using DataConvertTo17 = Obtato.Seikyu.Converter.DataConvert.DataConvertTo17;
    using DataConvertTo18 = Obtato.Seikyu.Converter.DataConvert.DataConvertTo18;
    using DataConvertTo19 = Obtato.Seikyu.Converter.DataConvert.DataConvertTo19;
    using DataConvertTo20 = Obtato.Seikyu.Converter.DataConvert.DataConvertTo20;
    using DataConvertTo21 = Obtato.Seikyu.Converter.DataConvert.DataConvertTo21;
    using DataConvertTo22 = Obtato.Seikyu.Converter.DataConvert.DataConvertTo22;

    /// <summary>
    /// Per-run path state lives in three fields, so one instance handles one conversion at a time;
    /// calling MoveFiles again wipes and recreates the convert folder the previous call filled.
    /// </summary>
    public class ConvertManager : IConvertManager, IDisposable
    {
        /// <summary>
        /// Compared with == in DataConvert, so a version read from the data must equal one of these
        /// strings exactly to enter the chain; any other value, including the newest format, skips
        /// every step and the file is passed through unchanged.
        /// </summary>
        private const string VERSION_15 = "15.0.1";
        private const string VERSION_151 = "15.1.1";
        private const string VERSION_16 = "16.0.1";
        private const string VERSION_17 = "17.0.1";
        private const string VERSION_18 = "18.0.1";
        private const string VERSION_19 = "19.0.1";
        private const string VERSION_20 = "20.0.1";
        private const string VERSION_21 = "21.0.1";

        /// <summary>
        /// Product folder in the temp tree, set by CreateTemporaryConvertFolder and used by
        /// DataConvert as the destination of the final file; it is null until MoveFiles has run.
        /// </summary>
        private string _seikyuRootPath;
        /// <summary>
        /// Convert folder beneath _seikyuRootPath; it is deleted and recreated on each MoveFiles
        /// call, so nothing from an earlier run survives in it.
        /// </summary>
        private string _convertRootPath;
        /// <summary>
        /// Folder inside the convert folder that receives the copied, extracted or single copied
        /// source file; MoveFiles returns this path.
        /// </summary>
        private string _seikyuOldFilePath;

        #region プロパティ
        /// <summary>ロガー</summary>
        [Dependency]
        public ILogger Logger { get; set; }

        /// <summary>DotNetZipサービス</summary>
        [Dependency]
        public IDotNetZipService DotNetZipService { get; set; }

        /// <summary>
        /// Application container injected from outside; it supplies the file-system and
        /// file-history services to every step, the DAO manager for SQLite version reads, and
        /// serves directly as the converter's container in the 15.1, 20, 21 and 22 steps.
        /// </summary>
        [Dependency]
        public IUnityContainer UnityContainer { get; set; }

        #region 内部プロパティ
        /// <summary>
        /// Private container built in the constructor, from which every data, file-history and
        /// registry-access object is resolved; Dispose disposes it, while the injected
        /// UnityContainer is left alone. Replacing it changes which implementations run.
        /// </summary>
        internal IUnityContainer ConverterContainer
        {
            set;
            get;
        }

        #endregion

        #endregion
        #region イベント
        /// <summary>変換処理の進捗変更</summary>
        public event EventHandler<EventArgs> ConvertingProcessChanged;
        #endregion
        #region コンストラクタ
        /// <summary>
        /// Each interface is mapped with RegisterType and no lifetime manager, so every Resolve
        /// builds a new instance and no converter object is shared between steps or between calls.
        /// </summary>
        public ConvertManager()
        {
            this.ConverterContainer = new UnityContainer();
            this.ConverterContainer.RegisterType<IDataConvertTo151, DataConvertTo151>();
            this.ConverterContainer.RegisterType<IDataConvertTo16, DataConvertTo16>();
            this.ConverterContainer.RegisterType<IDataConvertTo17, DataConvertTo17>();
            this.ConverterContainer.RegisterType<IDataConvertTo18, DataConvertTo18>();
            this.ConverterContainer.RegisterType<IDataConvertTo19, DataConvertTo19>();
            this.ConverterContainer.RegisterType<IDataConvertTo20, DataConvertTo20>();
            this.ConverterContainer.RegisterType<IDataConvertTo21, DataConvertTo21>();
            this.ConverterContainer.RegisterType<IDataConvertTo22, DataConvertTo22>();

            this.ConverterContainer.RegisterType<IFileHistoryConvertTo16, FileHistoryConvertTo16>();
            this.ConverterContainer.RegisterType<IFileHistoryConvertTo17, FileHistoryConvertTo17>();
            this.ConverterContainer.RegisterType<IFileHistoryConvertTo18, FileHistoryConvertTo18>();
            this.ConverterContainer.RegisterType<IFileHistoryConvertTo19, FileHistoryConvertTo19>();
            this.ConverterContainer.RegisterType<IFileHistoryConvertTo20, FileHistoryConvertTo20>();
            this.ConverterContainer.RegisterType<IFileHistoryConvertTo21, FileHistoryConvertTo21>();
            this.ConverterContainer.RegisterType<IFileHistoryConvertTo22, FileHistoryConvertTo22>();

            // RegistryConvert and DeleteRegistry each resolve a new IRegistryAccess from here, and
            // the registry converters receive this same container.
            this.ConverterContainer.RegisterType<IRegistryAccess, RegistryAccess>();
        }
        #endregion

        #region パブリックメソッド
        /// <summary>
        /// ファイルを移動する。
        /// </summary>
        /// <param name="targetPath">プロジェクトパス</param>
        /// <returns>変換後のファイルパス</returns>
        public string MoveFiles(string targetPath)
        {
            // The temp tree must exist before the source is copied in, because UnZipTargetFile
            // writes into _seikyuOldFilePath; both steps wrap file errors in ConverterException.
            this.Logger.Info("ファイルコンバート");
            this.CreateTemporaryConvertFolder();
            this.UnZipTargetFile(targetPath);

            // This folder is what DataConvert expects as targetPath; when the source was a folder,
            // its copy sits one level deeper, in a subfolder named after it.
            return this._seikyuOldFilePath;
        }

        /// <summary>
        /// データを変換する。
        /// </summary>
        /// <param name="targetPath">プロジェクトパス</param>
        /// <param name="encryptPassword">暗号化パスワード</param>
        /// <returns>変換後のファイルパス</returns>
        public string DataConvert(string targetPath, string encryptPassword)
        {
            // Both lookups read the first file directly inside targetPath; with no files there,
            // GetBusinessName returns an empty string but GetVersion throws, so nothing is
            // converted.
            string businessName = GetBusinessName(targetPath);
            string sourceVersion = GetVersion(targetPath);
            string currentVersion = ElvevioEnvironment.Version;

            // 変換元のパス
            string sourcePath = targetPath;

            // 変換元のバージョンチェック(現在のバージョンより新しいファイルは開けないようにしている)
            var sourceMajorMinorVersion = string.Empty;
            {
                // Builds major.minor with the minor parsed as an integer, e.g. "17.0.1" becomes
                // "17.0" and "15.01.1" becomes "15.1"; a version without a second segment throws
                // IndexOutOfRangeException and a non-numeric minor throws FormatException.
                var sourceMajorVersion = sourceVersion.Split('.')[0];
                sourceMajorMinorVersion = sourceMajorVersion + "." + int.Parse(sourceVersion.Split('.')[1]).ToString();
            }
            // string.Compare compares the two texts character by character rather than as numbers:
            // "21.0" against "22.0" gives a negative result and the file is accepted, while any
            // positive result is refused with ConverterException.
            if (string.Compare(sourceMajorMinorVersion, currentVersion) > 0)
            {
                this.Logger.Error("現行バージョンより新しい変換元ファイルです。");
                throw new ConverterException();
            }

            // 15.0.1 → 15.1.1
            if (sourceVersion == VERSION_15)
            {
                // Each step below sets sourceVersion to its target, so the ifs fall through in
                // order and a file runs every later step too: "18.0.1" runs the steps to 19, 20,
                // 21 and 22, and sourcePath becomes each step's output folder, which the next step
                // takes as input.
                sourcePath = this.ExecuteConvertTo151(sourcePath, businessName, encryptPassword);
                sourceVersion = VERSION_151;
            }

            // 15.1/15.1.1　→　16.1
            if (sourceVersion == VERSION_151)
            {
                sourcePath = this.ExecuteConvertTo16(sourcePath, businessName, encryptPassword);
                sourceVersion = VERSION_16;
            }

            // 16.1　→　17.1/17.1.1
            if (sourceVersion == VERSION_16)
            {
                sourcePath = this.ExecuteConvertTo17(sourcePath, businessName, encryptPassword);
                sourceVersion = VERSION_17;
            }

            // 17.1/17.1.1　→　18.1/18.1.1
            if (sourceVersion == VERSION_17)
            {
                sourcePath = this.ExecuteConvertTo18(sourcePath, businessName, encryptPassword);
                sourceVersion = VERSION_18;
            }

            // 18.1/18.1.1　→　19.1/19.1.1
            if (sourceVersion == VERSION_18)
            {
                sourcePath = this.ExecuteConvertTo19(sourcePath, businessName, encryptPassword);
                sourceVersion = VERSION_19;
            }

            // 19.1/19.1.1　→　20.1/20.1.1
            if (sourceVersion == VERSION_19)
            {
                sourcePath = this.ExecuteConvertTo20(sourcePath, businessName, encryptPassword);
                sourceVersion = VERSION_20;
            }

            // 20.1/20.1.1　→　21.1/21.1.1
            if (sourceVersion == VERSION_20)
            {
                sourcePath = this.ExecuteConvertTo21(sourcePath, businessName, encryptPassword);
                sourceVersion = VERSION_21;
            }

            // 21.1/21.1.1　→　22.1/22.1.1
            if (sourceVersion == VERSION_21)
            {
                // No version is assigned after the last step because nothing follows it;
                // sourcePath now names the newest output folder, or still targetPath when no
                // constant matched.
                sourcePath = this.ExecuteConvertTo22(sourcePath, businessName, encryptPassword);
            }

            // Only the first file of the final folder is taken, so that folder is expected to hold
            // just the converted data file.
            var dir = new DirectoryInfo(sourcePath);
            FileInfo file;

            try
            {
                // シーキューファイル（*.SD）
                file = dir.GetFiles().First();

                // The result moves up into the product folder; an existing file of the same name
                // is removed first, since File.Move throws when the destination exists, and
                // FileDelete clears a read-only flag that would block the removal.
                var resultPath = Path.Combine(this._seikyuRootPath, file.Name);
                if (File.Exists(resultPath))
                {
                    this.FileDelete(resultPath);
                }
                File.Move(file.FullName, resultPath);

                sourcePath = resultPath;
            }
            catch (Exception ex)
            {
                // Any failure, including an empty folder where First throws, is logged and
                // rethrown as ConverterException carrying the original exception.
                this.Logger.Error(ex, "ファイルが書き込めませんでした。");
                throw new ConverterException(ex.Message, ex);
            }

            // Unlike MoveFiles, this returns the path of the moved data file, not a folder.
            return sourcePath;
        }

        /// <summary>
        /// レジストリを移動する。
        /// </summary>
        public void RegistryConvert()
        {
            this.Logger.Info("レジストリコンバート");
            var registryAccess = this.ConverterContainer.Resolve<IRegistryAccess>();

            // The checks below run from oldest to newest with no else, so each later hit
            // overwrites the earlier one and baseVersion ends as the newest installed version;
            // when none is found it stays empty.
            var baseVersion = string.Empty;

            // 15.0がある
            if (registryAccess.IsFoundSeikyu15Registry())
            {
                baseVersion = RegistryAccess.VERSION_15;
            }

            // 16.0がある
            if (registryAccess.IsFoundSeikyu16Registry())
            {
                baseVersion = RegistryAccess.VERSION_16;
            }

            // 17.0がある
            if (registryAccess.IsFoundSeikyu17Registry())
            {
                baseVersion = RegistryAccess.VERSION_17;
            }

            // 18.0がある
            if (registryAccess.IsFoundSeikyu18Registry())
            {
                baseVersion = RegistryAccess.VERSION_18;
            }

            // 19.0がある
            if (registryAccess.IsFoundSeikyu19Registry())
            {
                baseVersion = RegistryAccess.VERSION_19;
            }

            // 20.0がある
            if (registryAccess.IsFoundSeikyu20Registry())
            {
                baseVersion = RegistryAccess.VERSION_20;
            }

            // 21.0がある
            if (registryAccess.IsFoundSeikyu21Registry())
            {
                baseVersion = RegistryAccess.VERSION_21;
            }

            // Upgrades one version per recursive call starting at baseVersion; an empty value or
            // one equal to the current version returns at once.
            this.RegistryConvertExecute(baseVersion);

            // 中間バージョンで作られたレジストリは削除しておく
            if (!string.IsNullOrEmpty(baseVersion))
            {
                // Keys for versions strictly between baseVersion and the current version are
                // removed; the key of baseVersion itself is kept.
                this.DeleteRegistry(baseVersion, ElvevioEnvironment.Version);
            }
        }

        /// <summary>
        /// 一時フォルダを削除する
        /// </summary>
        /// <param name="targetPath">削除するフォルダ</param>
        public void DeleteDirectory(string targetPath)
        {
            // A missing folder is a no-op, which lets CreateTemporaryConvertFolder and
            // OldFileDelete call this without checking.
            if (!Directory.Exists(targetPath))
            {
                // 対象のフォルダが存在しない場合は終了
                return;
            }

            // Files are removed first, then subfolders by recursion, so read-only files anywhere
            // in the tree are unlocked by FileDelete before the final Delete(true).
            var targetDirectory = new DirectoryInfo(targetPath);

            foreach (var file in targetDirectory.GetFiles())
            {
                this.FileDelete(file.FullName);
            }

            foreach (var directory in targetDirectory.GetDirectories())
            {
                this.DeleteDirectory(directory.FullName);
            }

            // Only the directory's own read-only flag is tested; setting Normal replaces every
            // attribute it had.
            if ((targetDirectory.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                // 読み取り属性を解除する
                targetDirectory.Attributes = FileAttributes.Normal;
            }

            targetDirectory.Delete(true);
        }

        /// <summary>
        /// リソースを解放する。
        /// </summary>
        public void Dispose()
        {
            // Only the private container is disposed; the injected container, logger and zip
            // service stay with whoever provided them.
            if (this.ConverterContainer != null)
            {
                this.ConverterContainer.Dispose();
            }
        }
        #endregion

        #region プライベートメソッド

        /// <summary>
        /// 一時コンバートフォルダを作成する。
        /// </summary>
        private void CreateTemporaryConvertFolder()
        {
            try
            {
                // Builds temp path, then three resource-named folders, then the old-data folder;
                // the upper two are kept between runs and created only when missing.
                var tempPath = Path.GetTempPath();
                var obtatoRootPath = Path.Combine(tempPath, Properties.Resources.TemporaryFolderObtatoRoot);
                if (!Directory.Exists(obtatoRootPath))
                {
                    Directory.CreateDirectory(obtatoRootPath);
                }

                // 製品フォルダの作成(存在しない場合)
                this._seikyuRootPath = Path.Combine(obtatoRootPath, Properties.Resources.TemporaryFolderSeikyuRoot);
                if (!Directory.Exists(this._seikyuRootPath))
                {
                    Directory.CreateDirectory(this._seikyuRootPath);
                }

                // コンバートフォルダの作成(存在する場合は、すべてのファイルを削除する)
                this._convertRootPath = Path.Combine(this._seikyuRootPath, Properties.Resources.TemporaryFolderConvertRoot);
                if (Directory.Exists(this._convertRootPath))
                {
                    // DeleteDirectory clears read-only flags as it goes, so a leftover read-only
                    // file from an earlier run does not stop the rebuild.
                    this.DeleteDirectory(this._convertRootPath);
                }

                Directory.CreateDirectory(this._convertRootPath);

                this._seikyuOldFilePath = Path.Combine(this._convertRootPath, Properties.Resources.TemporaryFolderOldDataRoot);
                Directory.CreateDirectory(this._seikyuOldFilePath);
            }
            catch (Exception ex)
            {
                // Any IO failure, including one while wiping the old convert folder, is logged and
                // surfaces as ConverterException; the path fields may then be only partly set.
                this.Logger.Error(ex, "ファイルが書き込めませんでした。");
                throw new ConverterException(ex.Message, ex);
            }
        }

        /// <summary>
        /// 変換元ファイルを解凍する
        /// </summary>
        /// <param name="targetPath">変換元ファイルパス</param>
        private void UnZipTargetFile(string targetPath)
        {
            var file = new FileInfo(targetPath);
            try
            {
                // A folder is checked first, so a folder whose name ends in ".SB" and digits is
                // still copied, not extracted.
                if (Directory.Exists(targetPath))
                {
                    this.CopyDirectory(targetPath, this._seikyuOldFilePath);
                }
                else if (Regex.IsMatch(file.Extension, "^\\.SB[0-9]+$", RegexOptions.IgnoreCase))
                {
                    // Both patterns ignore case and need at least one digit after the letters,
                    // e.g. ".sb22" or ".SB1"; a bare ".SB" matches neither branch.
                    this.DotNetZipService.Extract(targetPath, this._seikyuOldFilePath, false);
                }
                else if (Regex.IsMatch(file.Extension, "^\\.SD[0-9]+$", RegexOptions.IgnoreCase))
                {
                    // File.Copy without overwrite does not meet an existing file here, since
                    // CreateTemporaryConvertFolder has just recreated the folder empty.
                    File.Copy(targetPath, Path.Combine(this._seikyuOldFilePath, file.Name));
                }
            }
            catch (Exception ex)
            {
                // Copy and extraction errors are rewrapped here; a file with an unrecognised
                // extension raises nothing and leaves the folder empty, so the failure appears
                // later in DataConvert.
                this.Logger.Error(ex, "変換元の展開に失敗しました。");
                throw new ConverterException(ex.Message, ex);
            }
        }

        /// <summary>
        /// 再帰的にフォルダをコピーする
        /// </summary>
        /// <param name="sourcePath">コピー元フォルダパス</param>
        /// <param name="destinationPath">コピー先フォルダパス</param>
        private void CopyDirectory(string sourcePath, string destinationPath)
        {
            // Copies sourcePath as a subfolder of destinationPath, not just its contents: copying
            // C:\a into D:\b yields D:\b\a with a's files and folders inside.
            var sourceDir = new DirectoryInfo(sourcePath);
            if (!sourceDir.Exists)
            {
                return;
            }

            var destinationDir = Path.Combine(destinationPath, sourceDir.Name);
            // CreateDirectory does nothing if the folder exists, but File.Copy below has no
            // overwrite flag and throws if a file of that name is already there.
            Directory.CreateDirectory(destinationDir);

            foreach (var file in sourceDir.GetFiles())
            {
                File.Copy(file.FullName, Path.Combine(destinationDir, file.Name));
            }

            foreach (var directory in sourceDir.GetDirectories())
            {
                // Passing destinationDir keeps the nesting, so each child folder lands under its
                // parent's copy.
                this.CopyDirectory(directory.FullName, destinationDir);
            }
        }

        /// <summary>
        /// ファイルを削除する(読み取り属性のファイルの場合は、読み取り属性を解除して削除する)
        /// </summary>
        /// <param name="targetPath">削除対象のファイルパスの設定</param>
        private void FileDelete(string targetPath)
        {
            // A missing file is a no-op, so callers need not check first.
            if (!File.Exists(targetPath))
            {
                // 対象のファイルが存在しない場合は終了
                return;
            }

            var file = new FileInfo(targetPath);
            // FileInfo.Delete throws on a read-only file, so the flag is cleared first; setting
            // Normal also removes any other attribute such as hidden or system.
            if ((file.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                // 読み取り属性を解除する
                file.Attributes = FileAttributes.Normal;
            }

            file.Delete();
        }

        /// <summary>
        /// フォルダのチェック
        /// </summary>
        /// <param name="targetPath">チェック対象フォルダパス</param>
        /// <returns>True(存在)/False(存在しない)</returns>
        private bool IsExistsFolder(string targetPath)
        {
            // True only when the directory exists and holds at least one subfolder; files alone
            // give false.
            if (!Directory.Exists(targetPath))
            {
                return false;
            }

            var directory = new DirectoryInfo(targetPath);
            return directory.GetDirectories().Any();
        }

        /// <summary>
        /// ファイルのチェック
        /// </summary>
        /// <param name="targetPath">チェック対象フォルダパス</param>
        /// <returns>True(存在)/False(存在しない)</returns>
        private bool IsExistsFile(string targetPath)
        {
            // True only when the directory exists and holds at least one file directly; files in
            // subfolders do not count. GetBusinessName relies on this to avoid First on an empty
            // list.
            if (!Directory.Exists(targetPath))
            {
                return false;
            }

            var directory = new DirectoryInfo(targetPath);
            return directory.GetFiles().Any();
        }

        /// <summary>
        /// 事業所名の取得
        /// </summary>
        /// <param name="targetpath">チェック対象フォルダパス</param>
        /// <returns>事業所名</returns>
        private string GetBusinessName(string targetpath)
        {
            // When targetpath is missing or has no files of its own, the name is an empty string
            // rather than an error.
            var targetDirectory = new DirectoryInfo(targetpath);
            if (this.IsExistsFile(targetpath))
            {
                var convSourceFile = targetDirectory.GetFiles().First();
                // A file with no extension keeps its whole name.
                if (string.IsNullOrEmpty(convSourceFile.Extension))
                {
                    return convSourceFile.Name;
                }

                // Replace removes every occurrence of the extension text in the name, not only the
                // trailing one; "Office.SD22" gives "Office".
                return convSourceFile.Name.Replace(convSourceFile.Extension, string.Empty);
            }

            return string.Empty;
        }

        /// <summary>
        /// 変換対象のデータファイルパスを取得する。
        /// </summary>
        /// <param name="targetpath">変換対象ディレクトリパス</param>
        /// <returns>データファイルパス</returns>
        private string GetDatabaseFilePath(string targetpath)
        {
            // The first entry GetFiles returns is used, in whatever order the file system gives;
            // an empty folder makes First throw InvalidOperationException and a missing one throws
            // DirectoryNotFoundException.
            var targetDirectory = new DirectoryInfo(targetpath);
            return targetDirectory.GetFiles().First().FullName;
        }

        /// <summary>
        /// 変換対象のデータからバージョンを取得する
        /// </summary>
        /// <param name="targetpath">チェック対象フォルダパス</param>
        /// <returns>バージョン</returns>
        private string GetVersion(string targetpath)
        {
            // データベースファイルのパスを取得する
            var dataBaseFilePath = this.GetDatabaseFilePath(targetpath);
            // データベースファイルの拡張子を取得する
            var extension = Path.GetExtension(dataBaseFilePath);

            // The extension alone chooses the reader: SqlCE files are read through the Seikyu20
            // utility, any other file is opened as SQLite through a DAO manager from the
            // application container.
            if (Seikyu20.DataFile20Utility.IsDatabaseSqlCE(extension))
            {
                // データベースが SqlCE の場合
                return Seikyu20.DataFile20Utility.GetSeikyuVersion(dataBaseFilePath);
            }
            else
            {
                // データベースが SQLite の場合
                var daoManager = this.UnityContainer.ResolveDaoManager(new DataBaseEngine(dataBaseFilePath));

                var dao = daoManager.GetDao<ISeikyuVersionDao>();
                // Only the first row of the version table is read; an empty table makes First
                // throw.
                var seikyuVersion = dao.GetQuery().AsEnumerable().Take(1).First();

                return seikyuVersion.DataVersion;
            }
        }

        /// <summary>
        /// 古いファイルを削除する。
        /// </summary>
        /// <param name="targetPath">対象フォルダ</param>
        private void OldFileDelete(string targetPath)
        {
            // Failures are only logged, not rethrown, so a folder that cannot be removed does not
            // abort a conversion whose output is already written.
            try
            {
                this.DeleteDirectory(targetPath);
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex, "ファイルが書き込めませんでした。");
            }
        }

        /// <summary>
        /// 変換処理の進捗を通知する。
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント引数</param>
        private void RaiseConvertingProcessChanged(object sender, EventArgs e)
        {
            // The delegate is copied to a local first, so a handler removed on another thread
            // between the check and the call cannot cause a NullReferenceException. Sender and
            // arguments pass through unchanged, so listeners see the step converter as sender.
            var handler = this.ConvertingProcessChanged;
            if (handler == null)
            {
                return;
            }

            handler(sender, e);
        }

        /// <summary>
        /// 変換器を破棄する。
        /// </summary>
        /// <param name="converter">変換器</param>
        private static void DisposeConverter(object converter)
        {
            // Converters are held through their interfaces, which need not extend IDisposable, so
            // Dispose is called only when the resolved type implements it.
            var disposable = converter as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }

        /// <summary>
        /// 15から15.1へ変換する。
        /// </summary>
        /// <param name="targetPath">対象パス</param>
        /// <param name="businessName">事業所名</param>
        /// <param name="encryptPassword">暗号化パスワード</param>
        /// <returns>変換後のパス</returns> 
        private string ExecuteConvertTo151(string targetPath, string businessName, string encryptPassword)
        {
            var sourcePath = targetPath;
            var convertedPath = string.Empty;

            // This step uses the application container and has no progress subscription, so
            // ConvertingProcessChanged is not raised while it runs.
            var conv15One = this.ConverterContainer.Resolve<IDataConvertTo151>();
            try
            {
                conv15One.Logger = this.Logger;
                conv15One.Seikyu151UnityContainer = this.UnityContainer;
                conv15One.FileSystemService = this.UnityContainer.Resolve<IFileSystemService>();

                conv15One.BusinessName = businessName;
                conv15One.DataConvert(businessName, sourcePath, encryptPassword);

                convertedPath = conv15One.ConvertedFolderPath;
            }
            finally
            {
                // The finally disposes the converter even when DataConvert throws; the exception
                // then skips OldFileDelete, so the input folder stays in place. Every later step
                // follows the same pattern.
                DisposeConverter(conv15One);
            }
            // The input folder is deleted only after the converter has reported its output folder.
            this.OldFileDelete(targetPath);

            return convertedPath;
        }

        /// <summary>
        /// 15/15.1から16.1へ変換する。
        /// </summary>
        /// <param name="targetPath">対象パス</param>
        /// <param name="businessName">事業所名</param>
        /// <param name="encryptPassword">暗号化パスワード</param>
        /// <returns>変換後のパス</returns>
        private string ExecuteConvertTo16(string targetPath, string businessName, string encryptPassword)
        {
            var sourcePath = targetPath;
            var convertedPath = string.Empty;

            var conv151to16 = this.ConverterContainer.Resolve<IDataConvertTo16>();
            try
            {
                conv151to16.Logger = this.Logger;

                // A fresh container is set up with the 16 data initializer and the 16 environment,
                // so the older model resolves from its own registrations rather than the
                // application's.
                var seikyu15Container = new Unity.UnityContainer();
                var daoInitializer = new Obtato.Seikyu.Converter.Seikyu16.Data.BizLogicDataDIInitializer();
                daoInitializer.Initialize(seikyu15Container);
                Obtato.Seikyu.Converter.Seikyu16.Model.ElvevioEnvironment.Initialize(seikyu15Container);

                conv151to16.Seikyu16UnityContainer = seikyu15Container;
                conv151to16.FileSystemService = this.UnityContainer.Resolve<IFileSystemService>();

                conv151to16.BusinessName = businessName;
                // Subscribed just around DataConvert and removed in finally, so the converter
                // keeps no reference to this manager after the step.
                conv151to16.ConvertingProcessChanged += this.dataConvertTo16_ConvertingProcessChanged;
                conv151to16.DataConvert(businessName, sourcePath, encryptPassword);

                convertedPath = conv151to16.ConvertedFolderPath;
            }
            finally
            {
                conv151to16.ConvertingProcessChanged -= this.dataConvertTo16_ConvertingProcessChanged;
                DisposeConverter(conv151to16);
            }

            // File history is converted only after the data step succeeded; an exception here also
            // propagates and skips deleting the input folder.
            var fileHistoryConvert = this.ConverterContainer.Resolve<IFileHistoryConvertTo16>();
            fileHistoryConvert.Logger = this.Logger;
            fileHistoryConvert.FileSystemService = this.UnityContainer.Resolve<IFileSystemService>();
            fileHistoryConvert.FileHistoryService = this.UnityContainer.Resolve<IFileHistoryService>();

            fileHistoryConvert.ConvertTo16();
            this.OldFileDelete(targetPath);

            return convertedPath;
        }

        /// <summary>
        /// 16.1への変換の進捗を通知する。
        /// </summary>
        private void dataConvertTo16_ConvertingProcessChanged(object sender, Converting151EventArgs e)
        {
            // Listeners receive Converting151EventArgs through an EventHandler<EventArgs>, so they
            // must cast to read step-specific data.
            this.RaiseConvertingProcessChanged(sender, e);
        }

        /// <summary>
        /// 16/16.1から17.1へ変換する。
        /// </summary>
        /// <param name="targetPath">対象パス</param>
        /// <param name="businessName">事業所名</param>
        /// <param name="encryptPassword">暗号化パスワード</param>
        /// <returns>変換後のパス</returns>
        private string ExecuteConvertTo17(string targetPath, string businessName, string encryptPassword)
        {
            var sourcePath = targetPath;
            var convertedPath = string.Empty;

            var converter = this.ConverterContainer.Resolve<IDataConvertTo17>();
            try
            {
                // Source reads use a new container built by the 16 data initializer, the target a
                // second new container built by the Seikyu18 initializer; both are made per call.
                var seikyu16Container = new Unity.UnityContainer();
                var daoInitializer = new Obtato.Seikyu.Converter.Seikyu16.Data.BizLogicDataDIInitializer();
                daoInitializer.Initialize(seikyu16Container);

                var seikyu17Container = new Unity.UnityContainer();
                var daoInitializer2 = new Obtato.Seikyu.Converter.Seikyu18.Data.BizLogicDataDIInitializer();
                daoInitializer2.Initialize(seikyu17Container);

                converter.Logger = this.Logger;
                converter.Seikyu16UnityContainer = seikyu16Container;
                converter.Seikyu17UnityContainer = seikyu17Container;
                converter.FileSystemService = this.UnityContainer.Resolve<IFileSystemService>();

                converter.BusinessName = businessName;
                converter.ConvertingProcessChanged += this.dataConvertTo17_ConvertingProcessChanged;
                converter.DataConvert(businessName, sourcePath, encryptPassword);

                convertedPath = converter.ConvertedFolderPath;
            }
            finally
            {
                converter.ConvertingProcessChanged -= this.dataConvertTo17_ConvertingProcessChanged;
                DisposeConverter(converter);
            }

            // File history runs only after the data step returned its output folder.
            var fileConverter = this.ConverterContainer.Resolve<IFileHistoryConvertTo17>();
            fileConverter.Logger = this.Logger;
            fileConverter.FileSystemService = this.UnityContainer.Resolve<IFileSystemService>();
            fileConverter.FileHistoryService = this.UnityContainer.Resolve<IFileHistoryService>();

            fileConverter.ConvertTo17();
            this.OldFileDelete(targetPath);

            return convertedPath;
        }

        /// <summary>
        /// 17.1への変換の進捗を通知する。
        /// </summary>
        private void dataConvertTo17_ConvertingProcessChanged(object sender, Converting16EventArgs e)
        {
            this.RaiseConvertingProcessChanged(sender, e);
        }

        /// <summary>
        /// 17/17.1から18.1へ変換する。
        /// </summary>
        /// <param name="targetPath">対象パス</param>
        /// <param name="businessName">事業所名</param>
        /// <param name="encryptPassword">暗号化パスワード</param>
        /// <returns>変換後のパス</returns>
        private string ExecuteConvertTo18(string targetPath, string businessName, string encryptPassword)
        {
            var sourcePath = targetPath;
            var convertedPath = string.Empty;

            var converter = this.ConverterContainer.Resolve<IDataConvertTo18>();
            try
            {
                // Both containers come from the Seikyu18 initializer but are separate instances,
                // so source and target registrations do not share state.
                var seikyu17Container = new Unity.UnityContainer();
                var daoInitializer1 = new Obtato.Seikyu.Converter.Seikyu18.Data.BizLogicDataDIInitializer();
                daoInitializer1.Initialize(seikyu17Container);

                var seikyu18Container = new Unity.UnityContainer();
                var daoInitializer2 = new Obtato.Seikyu.Converter.Seikyu18.Data.BizLogicDataDIInitializer();
                daoInitializer2.Initialize(seikyu18Container);

                converter.Logger = this.Logger;
                converter.Seikyu17UnityContainer = seikyu17Container;
                converter.Seikyu18UnityContainer = seikyu18Container;
                converter.FileSystemService = this.UnityContainer.Resolve<IFileSystemService>();

                converter.BusinessName = businessName;
                converter.ConvertingProcessChanged += this.dataConvertTo18_ConvertingProcessChanged;
                converter.DataConvert(businessName, sourcePath, encryptPassword);

                convertedPath = converter.ConvertedFolderPath;
            }
            finally
            {
                converter.ConvertingProcessChanged -= this.dataConvertTo18_ConvertingProcessChanged;
                DisposeConverter(converter);
            }

            var fileConverter = this.ConverterContainer.Resolve<IFileHistoryConvertTo18>();
            fileConverter.Logger = this.Logger;
            fileConverter.FileSystemService = this.UnityContainer.Resolve<IFileSystemService>();
            fileConverter.FileHistoryService = this.UnityContainer.Resolve<IFileHistoryService>();

            fileConverter.ConvertTo18();
            this.OldFileDelete(targetPath);

            return convertedPath;
        }

        /// <summary>
        /// 18.1への変換の進捗を通知する。
        /// </summary>
        private void dataConvertTo18_ConvertingProcessChanged(object sender, Converting17EventArgs e)
        {
            this.RaiseConvertingProcessChanged(sender, e);
        }

        /// <summary>
        /// 18/18.1から19.1へ変換する。
        /// </summary>
        /// <param name="targetPath">対象パス</param>
        /// <param name="businessName">事業所名</param>
        /// <param name="encryptPassword">暗号化パスワード</param>
        /// <returns>変換後のパス</returns>
        private string ExecuteConvertTo19(string targetPath, string businessName, string encryptPassword)
        {
            var sourcePath = targetPath;
            var convertedPath = string.Empty;

            var converter = this.ConverterContainer.Resolve<IDataConvertTo19>();
            try
            {
                // Source container from the Seikyu18 initializer, target container from the
                // Seikyu20 one, both built fresh for this call.
                var seikyu18Container = new Unity.UnityContainer();
                var daoInitializer1 = new Obtato.Seikyu.Converter.Seikyu18.Data.BizLogicDataDIInitializer();
                daoInitializer1.Initialize(seikyu18Container);
                var seikyu19Container = new UnityContainer();
                var daoInitializer2 = new Obtato.Seikyu.Converter.Seikyu20.Data.BizLogicDataDIInitializer();
                daoInitializer2.Initialize(seikyu19Container);

                converter.Logger = this.Logger;
                converter.Seikyu18UnityContainer = seikyu18Container;
                converter.Seikyu19UnityContainer = seikyu19Container;
                converter.FileSystemService = this.UnityContainer.Resolve<IFileSystemService>();

                converter.BusinessName = businessName;
                converter.ConvertingProcessChanged += this.dataConvertTo19_ConvertingProcessChanged;
                converter.DataConvert(businessName, sourcePath, encryptPassword);

                convertedPath = converter.ConvertedFolderPath;
            }
            finally
            {
                converter.ConvertingProcessChanged -= this.dataConvertTo19_ConvertingProcessChanged;
                DisposeConverter(converter);
            }

            var fileConverter = this.ConverterContainer.Resolve<IFileHistoryConvertTo19>();
            fileConverter.Logger = this.Logger;
            fileConverter.FileSystemService = this.UnityContainer.Resolve<IFileSystemService>();
            fileConverter.FileHistoryService = this.UnityContainer.Resolve<IFileHistoryService>();

            fileConverter.ConvertTo19();
            this.OldFileDelete(targetPath);

            return convertedPath;
        }

        /// <summary>
        /// 19.1への変換の進捗を通知する。
        /// </summary>
        private void dataConvertTo19_ConvertingProcessChanged(object sender, Converting18EventArgs e)
        {
            this.RaiseConvertingProcessChanged(sender, e);
        }

        /// <summary>
        /// 19/19.1から20.1へ変換する。
        /// </summary>
        /// <param name="targetPath">対象パス</param>
        /// <param name="businessName">事業所名</param>
        /// <param name="encryptPassword">暗号化パスワード</param>
        /// <returns>変換後のパス</returns>
        private string ExecuteConvertTo20(string targetPath, string businessName, string encryptPassword)
        {
            var sourcePath = targetPath;
            var convertedPath = string.Empty;

            // Like the 15.1 step, this passes the application container and subscribes to no
            // progress event.
            var converter = this.ConverterContainer.Resolve<IDataConvertTo20>();
            try
            {
                converter.Logger = this.Logger;
                converter.Seikyu20UnityContainer = this.UnityContainer;
                converter.FileSystemService = this.UnityContainer.Resolve<IFileSystemService>();

                converter.BusinessName = businessName;
                converter.DataConvert(businessName, sourcePath, encryptPassword);

                convertedPath = converter.ConvertedFolderPath;
            }
            finally
            {
                DisposeConverter(converter);
            }

            var fileConverter = this.ConverterContainer.Resolve<IFileHistoryConvertTo20>();
            fileConverter.Logger = this.Logger;
            fileConverter.FileSystemService = this.UnityContainer.Resolve<IFileSystemService>();
            fileConverter.FileHistoryService = this.UnityContainer.Resolve<IFileHistoryService>();

            fileConverter.ConvertTo20();
            this.OldFileDelete(targetPath);

            return convertedPath;
        }

        /// <summary>
        /// 20.0, 20.1から21.0へ変換する。
        /// </summary>
        /// <param name="targetPath">処理対象パス</param>
        /// <param name="businessName">事業所名</param>
        /// <param name="encryptPassword">暗号化パスワード</param>
        /// <returns>変換後のパス</returns>
        private string ExecuteConvertTo21(string targetPath, string businessName, string encryptPassword)
        {
            var sourcePath = targetPath;
            var convertedPath = string.Empty;

            var converter = this.ConverterContainer.Resolve<IDataConvertTo21>();
            try
            {
                // The source side gets a fresh Seikyu20-initialised container, while the target
                // side is the application container itself.
                var seikyu20Container = new Unity.UnityContainer();
                var daoInitializer1 = new Obtato.Seikyu.Converter.Seikyu20.Data.BizLogicDataDIInitializer();
                daoInitializer1.Initialize(seikyu20Container);
                var seikyu21Container = this.UnityContainer;

                converter.Logger = this.Logger;
                converter.Seikyu20UnityContainer = seikyu20Container;
                converter.Seikyu21UnityContainer = seikyu21Container;
                converter.FileSystemService = this.UnityContainer.Resolve<IFileSystemService>();

                converter.BusinessName = businessName;
                converter.ConvertingProcessChanged += this.dataConvertTo21_ConvertingProcessChanged;
                converter.DataConvert(businessName, sourcePath, encryptPassword);

                convertedPath = converter.ConvertedFolderPath;
            }
            finally
            {
                converter.ConvertingProcessChanged -= this.dataConvertTo21_ConvertingProcessChanged;
                DisposeConverter(converter);
            }

            var fileConverter = this.ConverterContainer.Resolve<IFileHistoryConvertTo21>();
            fileConverter.Logger = this.Logger;
            fileConverter.FileSystemService = this.UnityContainer.Resolve<IFileSystemService>();
            fileConverter.FileHistoryService = this.UnityContainer.Resolve<IFileHistoryService>();

            fileConverter.ConvertTo21();
            this.OldFileDelete(targetPath);

            return convertedPath;
        }

        /// <summary>
        /// 21.0への変換の進捗を通知する。
        /// </summary>
        private void dataConvertTo21_ConvertingProcessChanged(object sender, Converting20EventArgs e)
        {
            this.RaiseConvertingProcessChanged(sender, e);
        }

        /// <summary>
        /// 21.0から22.0に変換する。
        /// </summary>
        /// <param name="targetPath">対象パス</param>
        /// <param name="businessName">事業所名</param>
        /// <param name="encryptPassword">暗号化パスワード</param>
        /// <returns>変換後のパス</returns>
        private string ExecuteConvertTo22(string targetPath, string businessName, string encryptPassword)
        {
            var sourcePath = targetPath;
            var convertedPath = string.Empty;

            // Only the application container is given here; progress is forwarded as in the 16 to
            // 21 steps.
            var converter = this.ConverterContainer.Resolve<IDataConvertTo22>();
            try
            {
                converter.Logger = this.Logger;
                converter.Seikyu22UnityContainer = this.UnityContainer;
                converter.FileSystemService = this.UnityContainer.Resolve<IFileSystemService>();

                converter.BusinessName = businessName;
                converter.ConvertingProcessChanged += this.dataConvertTo22_ConvertingProcessChanged;
                converter.DataConvert(businessName, sourcePath, encryptPassword);

                convertedPath = converter.ConvertedFolderPath;
            }
            finally
            {
                converter.ConvertingProcessChanged -= this.dataConvertTo22_ConvertingProcessChanged;
                DisposeConverter(converter);
            }

            var fileConverter = this.ConverterContainer.Resolve<IFileHistoryConvertTo22>();
            fileConverter.Logger = this.Logger;
            fileConverter.FileSystemService = this.UnityContainer.Resolve<IFileSystemService>();
            fileConverter.FileHistoryService = this.UnityContainer.Resolve<IFileHistoryService>();

            fileConverter.ConvertTo22();
            this.OldFileDelete(targetPath);

            return convertedPath;
        }

        /// <summary>
        /// 22.0への変換の進捗を通知する。
        /// </summary>
        private void dataConvertTo22_ConvertingProcessChanged(object sender, Converting21EventArgs e)
        {
            this.RaiseConvertingProcessChanged(sender, e);
        }

        /// <summary>
        /// レジストリを移動する。
        /// </summary>
        /// <param name="baseVersion">現在のレジストリバージョン</param>
        private void RegistryConvertExecute(string baseVersion)
        {
            if (string.IsNullOrEmpty(baseVersion)
                || baseVersion == ElvevioEnvironment.Version)
            {
                // 引数がない場合はレジストリは移動しない。
                return;
            }

            // convertWord stays empty when baseVersion matches no branch below, so the recursive
            // call returns at once; otherwise it names the version just produced.
            var convertWord = string.Empty;
            if (baseVersion == RegistryAccess.VERSION_15)
            {
                // 15から16へ変換
                var conv = new RegistryConvertTo16 { ConvertUnityContainer = this.ConverterContainer, Logger = this.Logger };
                conv.RegistryConvert();
                convertWord = RegistryAccess.VERSION_16;
            }
            else if (baseVersion == RegistryAccess.VERSION_16)
            {
                // 16から17へ変換
                var conv = new RegistryConvertTo17 { ConvertUnityContainer = this.ConverterContainer, Logger = this.Logger };
                conv.RegistryConvert();
                convertWord = RegistryAccess.VERSION_17;
            }
            else if (baseVersion == RegistryAccess.VERSION_17)
            {
                // 17から18へ変換
                var conv = new RegistryConvertTo18 { ConvertUnityContainer = this.ConverterContainer, Logger = this.Logger };
                conv.RegistryConvert();
                convertWord = RegistryAccess.VERSION_18;
            }
            else if (baseVersion == RegistryAccess.VERSION_18)
            {
                // 18から19へ変換
                var conv = new RegistryConvertTo19 { ConvertUnityContainer = this.ConverterContainer, Logger = this.Logger };
                conv.RegistryConvert();
                convertWord = RegistryAccess.VERSION_19;
            }
            else if (baseVersion == RegistryAccess.VERSION_19)
            {
                // 19から20へ変換
                var conv = new RegistryConvertTo20 { ConvertUnityContainer = this.ConverterContainer, Logger = this.Logger };
                conv.RegistryConvert();
                convertWord = RegistryAccess.VERSION_20;
            }
            else if (baseVersion == RegistryAccess.VERSION_20)
            {
                // 20から21へ変換(20.1から21.0)
                var conv = new RegistryConvertTo21 { ConvertUnityContainer = this.ConverterContainer, Logger = this.Logger };
                conv.RegistryConvert();
                convertWord = RegistryAccess.VERSION_21;
            }
            else if (baseVersion == RegistryAccess.VERSION_21)
            {
                // 21から22へ変換(21.0から22.0)
                var conv = new RegistryConvertTo22 { ConvertUnityContainer = this.ConverterContainer, Logger = this.Logger };
                conv.RegistryConvert();
                convertWord = RegistryAccess.VERSION_22;
            }

            // Each call converts one version: starting from VERSION_19 it runs the 20, 21 and 22
            // converters in three nested calls, stopping when the produced version equals
            // ElvevioEnvironment.Version or matches no branch.
            this.RegistryConvertExecute(convertWord); // 再帰的に呼ぶ
        }

        /// <summary>
        /// レジストリを削除する。
        /// </summary>
        /// <param name="baseVersion">削除するバージョンの最小</param>
        /// <param name="currentVersion">削除するバージョンの最大</param>
        private void DeleteRegistry(string baseVersion, string currentVersion)
        {
            // Resolves a new IRegistryAccess, separate from the one RegistryConvert used.
            var registryAccess = this.ConverterContainer.Resolve<IRegistryAccess>();

            // Only the leading integer of each version is used, so both strings must begin with a
            // number before any dot, or int.Parse throws.
            var minVersionNum = int.Parse(baseVersion.Split('.')[0]);
            var maxVersionNum = int.Parse(currentVersion.Split('.')[0]);

            while (true)
            {
                // Incrementing before the check excludes both ends: base 18 and current 22 check
                // 19.0, 20.0 and 21.0, while base 21 and current 22 check nothing.
                minVersionNum++;

                if (minVersionNum >= maxVersionNum)
                {
                    break;
                }

                string tempWord = minVersionNum + ".0";
                // Keys are named as the major number plus ".0" and deleted only when found, so
                // versions that were never installed are skipped.
                if (registryAccess.IsRootKeyFound(tempWord))
                {
                    registryAccess.DeleteRootKey(tempWord);
                }
            }
        }
        #endregion
    }
}
