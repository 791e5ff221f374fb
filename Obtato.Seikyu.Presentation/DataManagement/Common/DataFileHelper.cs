/*
 * Recognizes and builds the file names and paths used for data handling by extension. Current data
 * and backup extensions come from the product major-version resource, versions 15 to 21 have fixed
 * extensions, and four fixed extensions mark exchange layout files. Each predicate reads the
 * extension with Path.GetExtension and compares it ignoring case, while the name builders append
 * extensions to base names. The class holds no mutable state: every value is static readonly and
 * set once at type initialization.
 */
using Obtato.Seikyu.Model.Properties;
using System;
using System.IO;
using System.Linq;

namespace Obtato.Seikyu.Presentation.DataManagement.Common
{
    public static class DataFileHelper
    {
        public static readonly string DISPLAY_CURRENT_VERSION = Resources.Product_MajorVersion;
        /// <summary>
        /// Both extensions follow the major-version resource; for example a value of 22 gives .SB22
        /// and .SD22, so the extensions the current build writes change whenever that resource
        /// changes.
        /// </summary>
        public static readonly string BACKUP_EXTENSION = string.Format(".SB{0}", Resources.Product_MajorVersion);
        public static readonly string DATA_EXTENSION = string.Format(".SD{0}", Resources.Product_MajorVersion);
        /// <summary>
        /// Four generations of exchange layout extensions, all accepted by IsExchangeLayoutFile.
        /// </summary>
        public static readonly string EXCHANGE_LAYOUT_FILE_EXTENSION_15ORLESSER = ".YLT1";
        public static readonly string EXCHANGE_LAYOUT_FILE_EXTENSION_17ORLESSER = ".YLT2";
        public static readonly string EXCHANGE_LAYOUT_FILE_EXTENSION_21ORLESSER = ".YLT3";
        public static readonly string EXCHANGE_LAYOUT_FILE_EXTENSION = ".YLT4";

        public static readonly string SEIKYU_15_BACKUP_EXTENSION = ".SB15";
        public static readonly string SEIKYU_15_DATA_EXTENSION = ".SD15";
        public static readonly string SEIKYU_15_MAJOR_VERSION = "15";

        public static readonly string SEIKYU_16_BACKUP_EXTENSION = ".SB16";
        public static readonly string SEIKYU_16_DATA_EXTENSION = ".SD16";
        public static readonly string SEIKYU_16_MAJOR_VERSION = "16";

        public static readonly string SEIKYU_17_BACKUP_EXTENSION = ".SB17";
        public static readonly string SEIKYU_17_DATA_EXTENSION = ".SD17";
        public static readonly string SEIKYU_17_MAJOR_VERSION = "17";

        public static readonly string SEIKYU_18_BACKUP_EXTENSION = ".SB18";
        public static readonly string SEIKYU_18_DATA_EXTENSION = ".SD18";
        public static readonly string SEIKYU_18_MAJOR_VERSION = "18";

        public static readonly string SEIKYU_19_BACKUP_EXTENSION = ".SB19";
        public static readonly string SEIKYU_19_DATA_EXTENSION = ".SD19";
        public static readonly string SEIKYU_19_MAJOR_VERSION = "19";

        public static readonly string SEIKYU_20_DATA_EXTENSION = ".SD20";
        public static readonly string SEIKYU_20_BACKUP_EXTENSION = ".SB20";
        public static readonly string SEIKYU_20_MAJOR_VERSION = "20";

        public static readonly string SEIKYU_21_DATA_EXTENSION = ".SD21";
        public static readonly string SEIKYU_21_BACKUP_EXTENSION = ".SB21";
        public static readonly string SEIKYU_21_MAJOR_VERSION = "21";

        public static readonly string SEIKYU_22_DATA_EXTENSION = ".SD22";

        /// <summary>
        /// Uses the same .SD plus major-version suffix as DATA_EXTENSION, so the template name
        /// always carries the current data extension.
        /// </summary>
        private static readonly string TEMPLATE_FILE_NAME = string.Format("Template.SD{0}", Resources.Product_MajorVersion);

        /// <summary>
        /// Backups of versions 15 to 21 plus the current one; if the current version equals one of
        /// those, the entry appears twice, which does not change the Any checks. Data extensions of
        /// older versions are not listed here.
        /// </summary>
        public static readonly string[] BACKUP_EXTENSIONS = new[] { SEIKYU_21_BACKUP_EXTENSION, SEIKYU_20_BACKUP_EXTENSION, SEIKYU_19_BACKUP_EXTENSION, SEIKYU_18_BACKUP_EXTENSION, SEIKYU_17_BACKUP_EXTENSION, SEIKYU_16_BACKUP_EXTENSION, SEIKYU_15_BACKUP_EXTENSION, BACKUP_EXTENSION };
        public static readonly string[] NOT_SUPPORT_FILE_HISTORY_EXTENSIONS = new string[] { "" };

        public static bool IsBackupFile(string targetPath)
        {
            // Null gives false before Path.GetExtension is reached; for a path with no extension
            // GetExtension returns an empty string, which matches no entry.
            if (targetPath == null) return false;
            var targetExt = Path.GetExtension(targetPath);
            return BACKUP_EXTENSIONS.Any(ext => ext.Equals(targetExt, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// 15形式の作成者集計データかどうかを判断します。
        /// </summary>
        /// <param name="targetPath"></param>
        /// <returns></returns>
        public static bool Is15DataFile(string targetPath)
        {
            // Same pattern as every IsNN check: null gives false, and a path without an extension
            // yields an empty string, so Equals never sees null; for example C:\work\a.sd15 yields
            // .sd15 and returns true.
            if (targetPath == null) return false;
            var targetExt = Path.GetExtension(targetPath);
            return targetExt.Equals(SEIKYU_15_DATA_EXTENSION, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// 15バック 形式の作成者集計データかどうかを判断します。
        /// </summary>
        /// <param name="targetPath"></param>
        /// <returns></returns>
        public static bool Is15BackupFile(string targetPath)
        {
            if (targetPath == null) return false;
            var targetExt = Path.GetExtension(targetPath);
            return targetExt.Equals(SEIKYU_15_BACKUP_EXTENSION, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// 16形式の作成者集計データかどうかを判断します。
        /// </summary>
        /// <param name="targetPath"></param>
        /// <returns></returns>
        public static bool Is16DataFile(string targetPath)
        {
            if (targetPath == null) return false;
            var targetExt = Path.GetExtension(targetPath);
            return targetExt.Equals(SEIKYU_16_DATA_EXTENSION, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// 16バック形式の作成者集計データかどうかを判断します。
        /// </summary>
        /// <param name="targetPath"></param>
        /// <returns></returns>
        public static bool Is16BackupFile(string targetPath)
        {
            if (targetPath == null) return false;
            var targetExt = Path.GetExtension(targetPath);
            return targetExt.Equals(SEIKYU_16_BACKUP_EXTENSION, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// 17形式の作成者集計データかどうかを判断します。
        /// </summary>
        /// <param name="targetPath"></param>
        /// <returns></returns>
        public static bool Is17DataFile(string targetPath)
        {
            if (targetPath == null) return false;
            var targetExt = Path.GetExtension(targetPath);
            return targetExt.Equals(SEIKYU_17_DATA_EXTENSION, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// 17バック形式の作成者集計データかどうかを判断します。
        /// </summary>
        /// <param name="targetPath"></param>
        /// <returns></returns>
        public static bool Is17BackupFile(string targetPath)
        {
            if (targetPath == null) return false;
            var targetExt = Path.GetExtension(targetPath);
            return targetExt.Equals(SEIKYU_17_BACKUP_EXTENSION, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// 18形式の作成者集計データかどうかを判断します。
        /// </summary>
        /// <param name="targetPath"></param>
        /// <returns></returns>
        public static bool Is18DataFile(string targetPath)
        {
            if (targetPath == null) return false;
            var targetExt = Path.GetExtension(targetPath);
            return targetExt.Equals(SEIKYU_18_DATA_EXTENSION, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// 18バック形式の作成者集計データかどうかを判断します。
        /// </summary>
        /// <param name="targetPath"></param>
        /// <returns></returns>
        public static bool Is18BackupFile(string targetPath)
        {
            if (targetPath == null) return false;
            var targetExt = Path.GetExtension(targetPath);
            return targetExt.Equals(SEIKYU_18_BACKUP_EXTENSION, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// 19形式の作成者集計データかどうかを判断します。
        /// </summary>
        /// <param name="targetPath"></param>
        /// <returns></returns>
        public static bool Is19DataFile(string targetPath)
        {
            if (targetPath == null) return false;
            var targetExt = Path.GetExtension(targetPath);
            return targetExt.Equals(SEIKYU_19_DATA_EXTENSION, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// 19バック形式の作成者集計データかどうかを判断します。
        /// </summary>
        /// <param name="targetPath"></param>
        /// <returns></returns>
        public static bool Is19BackupFile(string targetPath)
        {
            if (targetPath == null) return false;
            var targetExt = Path.GetExtension(targetPath);
            return targetExt.Equals(SEIKYU_19_BACKUP_EXTENSION, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// 20形式の作成者集計データかどうかを判断します。
        /// </summary>
        /// <param name="targetPath"></param>
        /// <returns></returns>
        public static bool Is20DataFile(string targetPath)
        {
            if (targetPath == null) return false;
            var targetExt = Path.GetExtension(targetPath);
            return targetExt.Equals(SEIKYU_20_DATA_EXTENSION, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// 20バック形式の作成者集計データかどうかを判断します。
        /// </summary>
        /// <param name="targetPath"></param>
        /// <returns></returns>
        public static bool Is20BackupFile(string targetPath)
        {
            if (targetPath == null) return false;
            var targetExt = Path.GetExtension(targetPath);
            return targetExt.Equals(SEIKYU_20_BACKUP_EXTENSION, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// 21形式の作成者集計データかどうかを判断します。
        /// </summary>
        /// <param name="targetPath">ファイルパス</param>
        public static bool Is21DataFile(string targetPath)
        {
            if (targetPath == null) return false;
            var targetExt = Path.GetExtension(targetPath);
            return targetExt.Equals(SEIKYU_21_DATA_EXTENSION, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// 21バック形式の作成者集計データかどうかを判断します。
        /// </summary>
        /// <param name="targetPath">ファイルパス</param>
        public static bool Is21BackupFile(string targetPath)
        {
            if (targetPath == null) return false;
            var targetExt = Path.GetExtension(targetPath);
            return targetExt.Equals(SEIKYU_21_BACKUP_EXTENSION, StringComparison.InvariantCultureIgnoreCase);
        }

        public static string GetTemplateFilePath(string dir)
        {
            // dir is not checked; with version 22, a dir of C:\Data gives C:\Data\Template.SD22.
            return Path.Combine(dir, TEMPLATE_FILE_NAME);
        }

        public static string GetDataFileName(string dataName)
        {
            if (string.IsNullOrEmpty(dataName)) return string.Empty;
            // Upper-cases only for the comparison, which works because DATA_EXTENSION is already
            // upper case; with version 22, abc.sd22 is returned unchanged in its own casing, while
            // abc becomes abc.SD22.
            return dataName.ToUpper().EndsWith(DATA_EXTENSION) ? dataName : dataName + DATA_EXTENSION;
        }

        public static string GetBackupFileName(string dataName)
        {
            if (string.IsNullOrEmpty(dataName)) return string.Empty;
            // Same rule as GetDataFileName with the backup extension: null or empty gives an empty
            // string rather than a bare extension.
            return dataName.ToUpper().EndsWith(BACKUP_EXTENSION) ? dataName : dataName + BACKUP_EXTENSION;
        }

        public static string AddDataFileExtiontion(string dataName)
        {
            // Unlike GetDataFileName, this appends unconditionally, so a name already ending in
            // the extension gets it twice.
            return dataName + DATA_EXTENSION;
        }

        public static string AddDataFileExtention(string dataName, string ext)
        {
            // Plain concatenation; ext must carry its own leading period.
            return dataName + ext;
        }

        public static string GetDirectoryName(string path)
        {
            var directoryeName = Path.GetDirectoryName(path);
            // Path.GetDirectoryName returns null for a root such as C:\, so the root itself is
            // returned instead; a bare file name still ends up empty because it has no root
            // either.
            if (string.IsNullOrEmpty(directoryeName))  directoryeName = Path.GetPathRoot(path);
            return directoryeName;
        }

        public static bool IsCurrentExtension(string ext)
        {
            // ext must not be null, since ToUpper is called on it, and it must include the leading
            // period as Path.GetExtension returns it.
            return ext.ToUpper() == DATA_EXTENSION.ToUpper();
        }

        public static bool IsObtatoSeikyuFile(string targetPath)
        {
            // Union adds the current data extension and drops duplicates; only the current data
            // extension counts, while backups of every listed version do.
            var exts = BACKUP_EXTENSIONS.Union(new[] { DATA_EXTENSION });
            // There is no null check here: Path.GetExtension returns null for a null path, and
            // Equals against null returns false, so null yields false.
            var targetExt = Path.GetExtension(targetPath);
            return exts.Any(ext => ext.Equals(targetExt, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// さくーる4取込み形式ファイルかどうかを判断します。
        /// </summary>
        /// <param name="targetPath"></param>
        /// <returns></returns>
        public static bool IsExchangeLayoutFile(string targetPath)
        {
            // Accepts all four layout extensions, newest and older alike, ignoring case; a null
            // path gives a null extension and therefore false.
            var targetExt = Path.GetExtension(targetPath);
            //NOTE:世代ごとに作っていたものをひとつにします。
            //Sakuru5では、バージョン違いを吸収するため、どのバージョンのファイルでも取り込めるようにします。
            return
                EXCHANGE_LAYOUT_FILE_EXTENSION.Equals(targetExt, StringComparison.InvariantCultureIgnoreCase) ||
                EXCHANGE_LAYOUT_FILE_EXTENSION_21ORLESSER.Equals(targetExt,StringComparison.InvariantCultureIgnoreCase) ||
                EXCHANGE_LAYOUT_FILE_EXTENSION_17ORLESSER.Equals(targetExt, StringComparison.InvariantCultureIgnoreCase) ||
                EXCHANGE_LAYOUT_FILE_EXTENSION_15ORLESSER.Equals(targetExt, StringComparison.InvariantCultureIgnoreCase);
        }

        public static string GetTempPath()
        {
            // The subfolder sits under the system temporary path; Directory.CreateDirectory does
            // nothing when the folder already exists, so each call both returns the path and
            // ensures the folder is there.
            var tempPath = Path.Combine(Path.GetTempPath(), @"Obtato\Seikyu");
            Directory.CreateDirectory(tempPath);
            return tempPath;
        }

        public static string CombineDBSBackupDirectory(string pathToWorkDirectory)
        {
            // Only builds the path; unlike GetTempPath, it does not create the directory.
            return Path.Combine(pathToWorkDirectory, "DataRelation");
        }
    }
}
