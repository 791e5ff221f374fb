using System;

namespace Obtato.Seikyu.BizLogic.Data.ServiceAgent
{
    /// <summary>
    /// 最近使用したデータファイルの履歴の1件。
    /// </summary>
    [Serializable]
    public class FileHistoryItem
    {
        /// <summary> フォルダー </summary>
        public string Folder { get; set; }

        /// <summary> ファイル名 </summary>
        public string FileName { get; set; }

        /// <summary> 今開いているファイルかどうか </summary>
        public bool IsCurrent { get; set; }

        /// <summary> 最後に使用した日時 </summary>
        public DateTime Timestamp { get; set; }
    }
}
