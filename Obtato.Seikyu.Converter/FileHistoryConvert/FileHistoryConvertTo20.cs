/*
 * Carries version 19 file history into the version 20 history file. If the version 19 file is
 * missing the call ends, and if the version 20 file is missing the version 19 file is copied over
 * and the call ends. Only when both exist are the entries compared one by one. Any exception is
 * logged and then rethrown as ConverterException.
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
     * バージョン 20 用履歴データ変換
     * </summary>
     */
    public class FileHistoryConvertTo20 : FileHistoryConvertBase, IFileHistoryConvertTo20
    {
        /// <summary>
        /// バージョン 19 データファイルのパス
        /// </summary>
        private readonly string HISTORY_FILE_PATH_19 = Path.Combine(ElvevioEnvironment.SeikyuWorkDirectory, String.Format(HISTORY_FILE_NAME, 19));

        /// <summary>
        /// バージョン 20 データファイルのパス
        /// </summary>
        private readonly string HISTORY_FILE_PATH_20 = Path.Combine(ElvevioEnvironment.SeikyuWorkDirectory, String.Format(HISTORY_FILE_NAME, 20));

        /// <summary>
        /// 前バージョン
        /// </summary>
        private const int FROM_VERSION = 19;

        /// <summary>
        /// 更新バージョン
        /// </summary>
        private const int TO_VERSION = 20;

        /**
         * <summary>
         * バージョン 20 用履歴データ変換
         * </summary>
         */
        public void ConvertTo20()
        {
            try
            {
                if (!FileSystemService.FileExists(HISTORY_FILE_PATH_19))
                {
                    return;
                }

                if (!FileSystemService.FileExists(HISTORY_FILE_PATH_20))
                {
                    // After the copy there is nothing left to reconcile, so the method returns
                    // before loading either list.
                    FileSystemService.Copy(HISTORY_FILE_PATH_19, HISTORY_FILE_PATH_20);
                    return;
                }

                var fromData = FileHistoryService.GetFileHistoryListWithVersion(FROM_VERSION);
                // toData is fetched once, so the comparison for each entry uses the version 20
                // list as it was before the loop began.
                var toData = FileHistoryService.GetFileHistoryListWithVersion(TO_VERSION);

                foreach (var item in fromData)
                {
                    // Both FileName and Folder must match with case ignored; for example,
                    // "E:\Docs\inv.pdf" equals "e:\docs\INV.PDF". Entries with no match are passed
                    // to UpdateFileHistory with false. A null field throws into the catch.
                    if (!toData.Where(
                        x => x.FileName.ToUpperInvariant() == item.FileName.ToUpperInvariant() &&
                             x.Folder.ToUpperInvariant() == item.Folder.ToUpperInvariant()).Any())
                    {
                        FileHistoryService.UpdateFileHistory(item.Folder, item.FileName, false);
                    }

                    // This runs for each version 19 entry, matched or not.
                    FileHistoryService.UpdateTimestamp(item);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, Properties.Resources.FileHistoryConvertErrorMessage);
                // Only the message text is kept in the new exception; the logger already holds the
                // full exception.
                throw new ConverterException(ex.Message);
            }
        }
    }
}
