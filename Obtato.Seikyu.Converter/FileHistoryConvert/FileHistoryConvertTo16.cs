/*
 * Carries version 15 file history into the version 16 history file. With no version 15 file
 * nothing happens, and with no version 16 file the old file is copied over and the method stops.
 * Only when both exist are the two version lists compared entry by entry. Any exception is logged,
 * then rethrown as ConverterException.
 */
using System;
using System.IO;
using System.Linq;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.PresentationCore.DataConvert;

namespace Obtato.Seikyu.Converter.FileHistoryConvert
{
    /**
     * <summary>
     * バージョン 16 用履歴データ変換
     * </summary>
     */
    public class FileHistoryConvertTo16 : FileHistoryConvertBase, IFileHistoryConvertTo16
    {
        /// <summary>
        /// バージョン 15 データファイルのパス
        /// </summary>
        private readonly string HISTORY_FILE_PATH_15 = Path.Combine(ElvevioEnvironment.SeikyuWorkDirectory, String.Format(HISTORY_FILE_NAME, 15));

        /// <summary>
        /// バージョン 16 データファイルのパス
        /// </summary>
        private readonly string HISTORY_FILE_PATH_16 = Path.Combine(ElvevioEnvironment.SeikyuWorkDirectory, String.Format(HISTORY_FILE_NAME, 16));

        /// <summary>
        /// 前バージョン
        /// </summary>
        private const int FROM_VERSION = 15;

        /// <summary>
        /// 更新バージョン
        /// </summary>
        private const int TO_VERSION = 16;

        /**
         * <summary>
         * バージョン 16 用履歴データ変換
         * </summary>
         */
        public void ConvertTo16()
        {
            try
            {
                if (!FileSystemService.FileExists(HISTORY_FILE_PATH_15))
                {
                    return;
                }

                if (!FileSystemService.FileExists(HISTORY_FILE_PATH_16))
                {
                    // The copy alone is the conversion here. The comparison below runs only when
                    // both files already existed.
                    FileSystemService.Copy(HISTORY_FILE_PATH_15, HISTORY_FILE_PATH_16);
                    return;
                }

                var fromData = FileHistoryService.GetFileHistoryListWithVersion(FROM_VERSION);
                // toData is read once, before the loop, so entries handled during the loop never
                // join the comparison.
                var toData = FileHistoryService.GetFileHistoryListWithVersion(TO_VERSION);

                foreach (var item in fromData)
                {
                    // Entries match on FileName and Folder together, ignoring case. For example,
                    // C:\Docs\a.xls and c:\docs\A.XLS count as the same entry. A null FileName or
                    // Folder throws here and lands in the catch.
                    if (!toData.Where(x => x.FileName.ToUpperInvariant() == item.FileName.ToUpperInvariant() &&
                                           x.Folder.ToUpperInvariant() == item.Folder.ToUpperInvariant()).Any())
                    {
                        FileHistoryService.UpdateFileHistory(item.Folder, item.FileName, false);
                    }

                    // This runs for every version 15 entry, matched or not.
                    FileHistoryService.UpdateTimestamp(item);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, Properties.Resources.FileHistoryConvertErrorMessage);
                // Only the message is carried into the new exception; the logger has already
                // received the full exception.
                throw new ConverterException(ex.Message);
            }
        }
    }
}
