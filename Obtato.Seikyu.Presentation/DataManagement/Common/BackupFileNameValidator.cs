/*
 * Checks a proposed backup file name in two steps. The extension-less name must first pass the
 * shared file-name rules. Then the full path in the target folder must be shorter than the limit.
 * Only the length failure shows a dialog here.
 */
using System.IO;
using System.Windows;
using Unity;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.Properties;

namespace Obtato.Seikyu.Presentation.DataManagement.Common
{
    /// <summary>
    /// バックアップファイルの名前の検証。拡張子(.SB22)を除いた名前はデータ名と同じ規則
    /// (<see cref="FileNameCheckCommon"/>: 空・ファイル名に使えない文字・予約名は不可)で調べ、
    /// 保存先と合わせたパスが長すぎれば不可とする。
    /// </summary>
    public class BackupFileNameValidator : IBackupFileNameValidator
    {
        /// <summary>保存先とファイル名を合わせたパスの長さの上限(これ以上は不可)。</summary>
        public const int PATH_TOOLONG_THRESHOLD = 260;

        public bool Validate(string fileName, string directoryName)
        {
            // The backup extension is added before either check, so the length test counts the
            // real stored name.
            var backupFileName = DataFileHelper.GetBackupFileName(fileName);
            if (!FileNameCheckCommon.Validate(Path.GetFileNameWithoutExtension(backupFileName)))
            {
                return false;
            }

            // A null folder counts as empty. For example, a folder of 250 characters plus a
            // separator plus a 9-character name gives 260 and is rejected; the longest accepted
            // path is 259.
            if (Path.Combine(directoryName ?? string.Empty, backupFileName).Length >= PATH_TOOLONG_THRESHOLD)
            {
                // The dialog service is resolved only when needed, so a valid name never touches
                // the container.
                var dialogService = UnitySingleton.Instance.Container.Resolve<IDialogService>();
                dialogService.Show(Resources.Message008_M916, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }

            return true;
        }
    }
}
