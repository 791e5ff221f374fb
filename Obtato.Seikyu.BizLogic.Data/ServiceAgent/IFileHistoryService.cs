using System.Collections.Generic;

namespace Obtato.Seikyu.BizLogic.Data.ServiceAgent
{
    /// <summary>
    /// 最近使用したデータファイルの履歴(作業フォルダーの FileHistory{バージョン}.dat)のサービス。
    /// The update methods work on the current version's history.
    /// </summary>
    public interface IFileHistoryService
    {
        /// <summary> 指定バージョンの履歴を読む(ファイルがなければ空) </summary>
        IEnumerable<FileHistoryItem> GetFileHistoryListWithVersion(int version);

        /// <summary> ファイルを履歴に加える、または更新する(使用日時は現在) </summary>
        void UpdateFileHistory(string folder, string fileName, bool isCurrent);

        /// <summary> 同じファイルの履歴の使用日時を item のものにする </summary>
        void UpdateTimestamp(FileHistoryItem item);

        /// <summary> 今開いているデータファイル(レジストリのデータフォルダー、データファイル名)を閉じた履歴を作る </summary>
        void UpdateCloseCurrentFileHistory();

        /// <summary> ファイル名の変更を履歴に反映する </summary>
        void RenameFileHistory(string folder, string oldFileName, string newFileName);
    }
}
