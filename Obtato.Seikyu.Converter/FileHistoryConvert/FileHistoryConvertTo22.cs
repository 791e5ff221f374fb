/*
 * Carries the version-21 recent-files history into version 22 under the work directory. If there
 * is no 21 file, nothing happens. If there is no 22 file, the 21 file is copied over whole. When
 * both files exist, the 21 entries are merged into 22: any folder and file name pair the 22 list
 * lacks is added, and UpdateTimestamp is called for every 21 entry. Any exception is logged and
 * rethrown as ConverterException.
 */
using System;
using System.Linq;
using Obtato.Seikyu.Converter.Properties;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.PresentationCore.DataConvert;

namespace Obtato.Seikyu.Converter.FileHistoryConvert
{
    /// <summary>
    /// 21 から 22 への最近使用したファイルコンバート
    /// </summary>
    public class FileHistoryConvertTo22 : FileHistoryConvertBase, IFileHistoryConvertTo22
    {
        /// <summary> コンバート元最近使用したファイル名 </summary>
        private readonly string HISTORY_FILE_PATH_21 = System.IO.Path.Combine(ElvevioEnvironment.SeikyuWorkDirectory, string.Format("FileHistory{0}.dat", FROM_VERSION));

        /// <summary> コンバート先最近使用したファイル名 </summary>
        private readonly string HISTORY_FILE_PATH_22 = System.IO.Path.Combine(ElvevioEnvironment.SeikyuWorkDirectory, string.Format("FileHistory{0}.dat", TO_VERSION));

        #region const
        /// <summary> コンバート元のバージョン </summary>
        private const int FROM_VERSION = 21;

        /// <summary> コンバート先のバージョン </summary>
        private const int TO_VERSION = 22;
        #endregion const

        #region メソッド - コンバート最近使用したファイル
        /// <summary>
        /// 最近使用したファイルコンバートを行います。
        /// <remarks>
        /// コンバート元ファイルのファイルパスを
        /// コンバート先ファイルに変換します。
        /// </remarks>
        /// </summary>
        public void ConvertTo22()
        {
            try
            {
                if (!FileSystemService.FileExists(HISTORY_FILE_PATH_21))
                {
                    return;
                }

                // Copying only happens when no 22 file exists, so an existing 22 history is never
                // overwritten by the 21 file.
                if (!FileSystemService.FileExists(HISTORY_FILE_PATH_22))
                {
                    // 22ファイルが存在しない場合は21ファイルをコピーして終了
                    FileSystemService.Copy(HISTORY_FILE_PATH_21, HISTORY_FILE_PATH_22);
                    return;
                }

                var sourceHistories = FileHistoryService.GetFileHistoryListWithVersion(FROM_VERSION);
                var destHistories = FileHistoryService.GetFileHistoryListWithVersion(TO_VERSION);

                // コピー元の各最近使用したファイルに対して、同じコピー先のデータが存在するかを確認していく
                foreach(var item in sourceHistories)
                {
                    // コピー先は存在しないので追加を行う
                    if (!destHistories.Where(x => x.FileName.ToUpperInvariant() == item.FileName.ToUpperInvariant() && x.Folder.ToUpperInvariant() == item.Folder.ToUpperInvariant()).Any())
                    {
                        // Matching ignores case on both parts, so C:\Data with a.dat matches
                        // c:\DATA with A.DAT. destHistories is read once before the loop, so
                        // entries added here are not seen by later checks in the same loop.
                        FileHistoryService.UpdateFileHistory(item.Folder, item.FileName, false);
                    }

                    FileHistoryService.UpdateTimestamp(item);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, Resources.FileHistoryConvertErrorMessage);
                // Only the message is passed on; the original exception and its stack trace appear
                // only in the log entry.
                throw new ConverterException(ex.Message);
            }
        }
        #endregion メソッド - コンバート最近使用したファイル
    }
}
