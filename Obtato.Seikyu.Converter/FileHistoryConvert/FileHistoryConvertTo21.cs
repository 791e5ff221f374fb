/*
 * Carries version 20 file history into the version 21 history file. The two early returns handle a
 * missing version 20 file, where nothing is done, and a missing version 21 file, where a plain
 * copy is made. When both files exist, each version 20 entry is compared with the version 21 list.
 * Failures are logged and rethrown as ConverterException.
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
     * バージョン 21 用履歴データ変換
     * </summary>
     */
    public class FileHistoryConvertTo21 : FileHistoryConvertBase, IFileHistoryConvertTo21
    {
        /// <summary>
        /// バージョン 20 データファイルのパス
        /// </summary>
        private readonly string HISTORY_FILE_PATH_20 = Path.Combine(ElvevioEnvironment.SeikyuWorkDirectory, String.Format(HISTORY_FILE_NAME, 20));

        /// <summary>
        /// バージョン 21 データファイルのパス
        /// </summary>
        private readonly string HISTORY_FILE_PATH_21 = Path.Combine(ElvevioEnvironment.SeikyuWorkDirectory, String.Format(HISTORY_FILE_NAME, 21));

        /// <summary>
        /// 前バージョン
        /// </summary>
        private const int FROM_VERSION = 20;

        /// <summary>
        /// 更新バージョン
        /// </summary>
        private const int TO_VERSION = 21;

        /**
         * <summary>
         * バージョン 21 用履歴データ変換
         * </summary>
         */
        public void ConvertTo21()
        {
            try
            {
                // バージョン20のファイルがない場合は処理終了
                if (!FileSystemService.FileExists(HISTORY_FILE_PATH_20))
                {
                    // Nothing is created or copied in this case, so a later step still finds no
                    // version 21 file.
                    return;
                }

                // バージョン21のファイルがまだない場合はバージョン20からコピー
                if (!FileSystemService.FileExists(HISTORY_FILE_PATH_21))
                {
                    FileSystemService.Copy(HISTORY_FILE_PATH_20, HISTORY_FILE_PATH_21);
                    // The freshly copied file needs no per-entry pass, so the method returns
                    // before loading the lists.
                    return;
                }

                // バージョン20、21のリストを作成

                var fromData = FileHistoryService.GetFileHistoryListWithVersion(FROM_VERSION);
                // Both lists are read once; toData is not refreshed while the loop runs.
                var toData = FileHistoryService.GetFileHistoryListWithVersion(TO_VERSION);

                // Inside this loop, entries are matched on FileName and Folder after
                // ToUpperInvariant, so "C:\Docs\q.xls" equals "c:\docs\Q.XLS". A null FileName or
                // Folder throws and is handled by the catch below.
                foreach (var item in fromData)
                {
                    // バージョン20のリストをチェック

                    if (!toData.Where(
                        x => x.FileName.ToUpperInvariant() == item.FileName.ToUpperInvariant() &&
                             x.Folder.ToUpperInvariant() == item.Folder.ToUpperInvariant()).Any())
                    {
                        // バージョン21のリストに一致するファイルがない場合に履歴を追加する
                        FileHistoryService.UpdateFileHistory(item.Folder, item.FileName, false);
                    }

                    // タイムスタンプを更新
                    FileHistoryService.UpdateTimestamp(item);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, Properties.Resources.FileHistoryConvertErrorMessage);
                // Only the message is carried over; the full exception was logged on the line
                // before.
                throw new ConverterException(ex.Message);
            }
        }
    }
}
