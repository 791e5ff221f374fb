/*
 * Checks whether an enterprise name can be used as the base of a data file in a directory. The
 * name string is checked first by FileNameCheckCommon. Then the length of the deepest folder path
 * that the file would need is checked. Unless the caller skips it, the last check looks for an
 * existing data file with the same name. All four Validate overloads lead into the three-argument
 * one, which passes null for a missing directory and false for a missing skip flag. Each failed
 * check shows its own message through the dialog service resolved from the Unity container, and
 * returns false.
 */
using System;
using System.IO;
using System.Windows;
using Unity;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.Properties;

namespace Obtato.Seikyu.Presentation.DataManagement.Common
{
    /// <summary>
    /// 企業名整合性チェック
    /// </summary>
    public class EnterpriseNameValidator
        : IEnterpriseNameValidator
    {
        private const int DIRECTORYNAME_TOOLONG_THRESHOLD = 248; // ディレクトリとバックアップファイルをあわせて260以上で新規作成不可

        /// <summary>
        /// 企業名のディレクトリネーム検証
        /// </summary>
        public bool Validate(
            string enterpriseName)
        {
            // Passing false means the check for an existing file of the same name still runs.
            return Validate(enterpriseName, false);
        }

        /// <summary>
        /// 企業名のディレクトリネーム検証
        /// </summary>
        public bool Validate(
            string enterpriseName,
            bool ignoreSameFilenameValidate)
        {
            // A null directory is later replaced by the work directory inside
            // ValidateSameEnterpriseExistence.
            return Validate(null, enterpriseName, ignoreSameFilenameValidate);
        }

        /// <summary>
        /// 企業名の整合性検証
        /// </summary>
        public bool Validate(
            string directory,
            string enterpriseName)
        {
            return Validate(directory, enterpriseName, false);
        }
        
        /// <summary>
        /// 企業名の整合性検証
        /// </summary>
        public bool Validate(
            string directory,
            string enterpriseName,
            bool ignoreSameFilenameValidate)
        {
            // The string check comes first, so a name it rejects never reaches the file system
            // checks.
            if (!this.ValidateNameString(enterpriseName))
            {
                return false;
            }

            return ValidateSameEnterpriseExistence(directory, enterpriseName, ignoreSameFilenameValidate);
        }
        
        /// <summary>
        /// 同一の企業が存在するかをチェック
        /// </summary>
        private static bool ValidateSameEnterpriseExistence(string directory, string enterpriseName, bool ignoreSameFilenameValidate)
        {
            // The dialog service is resolved before the try block, so the catch handler can use it
            // to report failures as well.
            var dialog = Seikyu.BizLogic.DI.UnitySingleton.Instance.Container.Resolve<IDialogService>();
            var _registryManager = Seikyu.BizLogic.DI.UnitySingleton.Instance.Container.Resolve<Seikyu.BizLogic.Data.ServiceAgent.IRegistoryService>();

            try
            {
                if (directory == null)
                {
                    // Null selects the application's work directory as the place to check.
                    directory = Seikyu.Model.ElvevioEnvironment.SeikyuWorkDirectory;
                }

                // The length check runs before the skip flag is read, so an over-long path is
                // rejected even when the duplicate check is skipped.
                if (!ValidateLength(DataFileHelper.GetDataFileName(enterpriseName), directory))
                {
                    dialog.Show((Window)null, Resources.Message008_M916, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }

                // With the flag set, a name that passes the length check is accepted even if its
                // data file already exists.
                if (ignoreSameFilenameValidate)
                {
                    return true;
                }

                // The data file name built from the enterprise name is combined with the
                // directory, so a match means this enterprise already has a data file there.
                if (File.Exists(Path.Combine(directory, DataFileHelper.GetDataFileName(enterpriseName))))
                {
                    dialog.Show((Window)null, Resources.Message008_M905, MessageBoxButton.OK, MessageBoxImage.Hand);
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Any exception raised by the checks in the try block is reported as a work
                // directory problem, logged, and turned into a false result.
                dialog.ShowG902(Resources.Item_WorkDirectory);

                Seikyu.BizLogic.DI.UnitySingleton.Instance.Container.Resolve<Slf.ILogger>().Error(ex, Resources.Log_RegReadError);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds the deepest path the data file's folder layout needs: the data file name under
        /// the directory, followed by three fixed subfolder names from resources. The full length
        /// must stay strictly below the threshold, so a total of 247 characters passes and 248
        /// fails.
        /// </summary>
        private static bool ValidateLength(string enterpriseName, string directory)
        {
            var path = Path.Combine(directory, enterpriseName);
            path = Path.Combine(path, Resources.Folder_Index);
            path = Path.Combine(path, Resources.Folder_LayoutName);
            path = Path.Combine(path, Resources.Folder_Length50);
            return path.Length < DIRECTORYNAME_TOOLONG_THRESHOLD;
        }
        /// <summary>
        /// 企業名の文字列的な整合性検証
        /// </summary>
        public bool ValidateNameString(
            string enterpriseName)
        {
            // The character-level rules are left to FileNameCheckCommon, and its answer is
            // returned unchanged.
            if (!FileNameCheckCommon.Validate(enterpriseName))
            {
                return false;
            }

            return true;
        }
    }
}
