/*
 * Checks a proposed name before it is used as a file name. It shows an error dialog through the
 * dialog service resolved from the Unity container and returns false at the first failed rule.
 * TrimEndPeriod separately strips trailing periods.
 */
using System.Linq;
using System.Collections.Generic;
using System.IO;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.BizLogic.DI;
using Unity;
using Obtato.Seikyu.Presentation.Properties;

namespace Obtato.Seikyu.Presentation.DataManagement.Common
{
    public static class FileNameCheckCommon
    {
        /// <summary>
        /// ファイル名に使用できない文字かどうかチェックを行います。
        /// </summary>
        /// <param name="enterpriseName">チェック対象</param>
        /// <returns>true: 有効です / false: 無効です</returns>
        public static bool Validate(string enterpriseName)
        {
            // Resolved on every call before any check, so IDialogService must be registered even
            // for names that pass.
            var dialogService = UnitySingleton.Instance.Container.Resolve<IDialogService>();

            if (string.IsNullOrEmpty(enterpriseName))
            {
                dialogService.Show(Resources.Message008_M904,
                                   System.Windows.MessageBoxButton.OK,
                                   System.Windows.MessageBoxImage.Hand);
                return false;
            }

            // Rules run in the order empty, invalid character, reserved name; only the first
            // failure shows a message, and empty and reserved names share the same message.
            foreach (char invalidFileNameChar in Path.GetInvalidFileNameChars())
            {
                if (enterpriseName.Contains(invalidFileNameChar))
                {
                    dialogService.Show(Resources.Message008_M907,
                                       System.Windows.MessageBoxButton.OK,
                                       System.Windows.MessageBoxImage.Hand);
                    return false;
                }
            }

            List<string> reserveList = GetReserveCollection();

            foreach (string reserve in reserveList)
            {
                // Only an exact whole-name match ignoring case counts, so a name that merely
                // contains a reserved word passes.
                if (enterpriseName.Equals(reserve, System.StringComparison.InvariantCultureIgnoreCase))
                {
                    dialogService.Show(Resources.Message008_M904,
                                       System.Windows.MessageBoxButton.OK,
                                       System.Windows.MessageBoxImage.Hand);
                    return false;
                }
            }

            return true;
        }

        private static List<string> GetReserveCollection()
        {
            // An empty separator array splits on white space, and RemoveEmptyEntries drops the
            // blanks left by runs of spaces or line breaks; the list is rebuilt on each call.
            List<string> reserveList = new List<string>(Resources.ReserveForEnterpriseName.Split(new char[]{}, System.StringSplitOptions.RemoveEmptyEntries));

            return reserveList;
        }

        /// <summary>
        /// ファイル名の末尾がピリオドの場合はピリオドを削除します。
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string TrimEndPeriod(string name)
        {
            // Removes every trailing period, so abc.. becomes abc and a name made only of periods
            // becomes empty; name must not be null.
            return name.TrimEnd(new char[] { '.' });
        }
    }
}
