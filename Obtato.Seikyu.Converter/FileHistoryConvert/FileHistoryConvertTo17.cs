/*
 * Carries version 16 file history into the version 17 history file. A missing version 16 file ends
 * the call, and a missing version 17 file is created by copying the version 16 file. When both
 * files exist, every version 16 entry is checked against the version 17 list and then timestamped.
 * Any exception is logged and rethrown as ConverterException.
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
     * バージョン 17 用履歴データ変換
     * </summary>
     */
    public class FileHistoryConvertTo17 : FileHistoryConvertBase, IFileHistoryConvertTo17
    {
        /// <summary>
        /// バージョン 16 データファイルのパス
        /// </summary>
        private readonly string HISTORY_FILE_PATH_16 = Path.Combine(ElvevioEnvironment.SeikyuWorkDirectory, String.Format(HISTORY_FILE_NAME, 16));

        /// <summary>
        /// バージョン 17 データファイルのパス
        /// </summary>
        private readonly string HISTORY_FILE_PATH_17 = Path.Combine(ElvevioEnvironment.SeikyuWorkDirectory, String.Format(HISTORY_FILE_NAME, 17));

        /// <summary>
        /// 前バージョン
        /// </summary>
        private const int FROM_VERSION = 16;

        /// <summary>
        /// 更新バージョン
        /// </summary>
        private const int TO_VERSION = 17;

        /**
         * <summary>
         * バージョン 17 用履歴データ変換
         * </summary>
         */
        public void ConvertTo17()
        {
            try
            {
                if (!FileSystemService.FileExists(HISTORY_FILE_PATH_16))
                {
                    return;
                }

                if (!FileSystemService.FileExists(HISTORY_FILE_PATH_17))
                {
                    // Returning right after the copy means the entry comparison runs only for
                    // files that both existed beforehand.
                    FileSystemService.Copy(HISTORY_FILE_PATH_16, HISTORY_FILE_PATH_17);
                    return;
                }

                // ▼ [DT17-00-293] バージョン16、17ともに履歴データを保持するとき、ファイル名を保存しようとすると例外が発生していた問題の対応

                var fromData = FileHistoryService.GetFileHistoryListWithVersion(FROM_VERSION);
                // Both lists are fetched once up front, so the loop compares against a fixed
                // snapshot of version 17 entries.
                var toData = FileHistoryService.GetFileHistoryListWithVersion(TO_VERSION);

                foreach (var item in fromData)
                {
                    // The comparison is case-insensitive on both FileName and Folder: "Report.XLS"
                    // in "C:\DATA" matches "report.xls" in "c:\data". Entries with no such match
                    // are passed to UpdateFileHistory with false.
                    if (!toData.Where(
                        x => x.FileName.ToUpperInvariant() == item.FileName.ToUpperInvariant() &&
                             x.Folder.ToUpperInvariant() == item.Folder.ToUpperInvariant()).Any())
                    {
                        FileHistoryService.UpdateFileHistory(item.Folder, item.FileName, false);
                    }

                    // The timestamp call is outside the if, so it applies to each version 16 entry
                    // whether or not it matched.
                    FileHistoryService.UpdateTimestamp(item);
                }

                // ▲ [DT17-00-293]
            }
            catch (Exception ex)
            {
                Logger.Error(ex, Properties.Resources.FileHistoryConvertErrorMessage);
                // The new exception carries only the message text; the full exception goes to the
                // logger just before.
                throw new ConverterException(ex.Message);
            }
        }
    }
}
