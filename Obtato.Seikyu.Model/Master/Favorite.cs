/*
 * Stores a named, saved set of form-list search criteria as a serializable plain object with
 * auto-properties and no change notification. A null nullable enum, an empty string or an
 * Undefined date condition means that field is not filtered on. Each instance is created with its
 * own ID and three non-null date criteria objects.
 */
using System;

namespace Obtato.Seikyu.Model
{
    /// <summary>
    /// お気に入り検索(帳票一覧の検索条件に名前を付けて保存したもの)。
    /// 条件が null または空文字、日付条件が Undefined の項目は絞り込まない。
    /// </summary>
    [Serializable]
    public class Favorite
    {
        public Favorite()
        {
            // Date criteria are created here so filtering code can read FormDateCriteria and the
            // others without null checks; the setters still accept null afterwards.
            ID = Guid.NewGuid();
            FormDateCriteria = new DateCriteria();
            DateUpdatedCriteria = new DateCriteria();
            DateCreatedCriteria = new DateCriteria();
        }

        /// <summary>ID</summary>
        public Guid ID { get; set; }

        /// <summary>お気に入りの名前</summary>
        public string FavoriteName { get; set; }

        /// <summary>メニューなどに表示するかどうか</summary>
        public bool Visibility { get; set; }

        /// <summary>作成日時</summary>
        public DateTime DateCreated { get; set; }

        /// <summary>更新日時</summary>
        public DateTime DateUpdated { get; set; }

        /// <summary>帳票種別の条件</summary>
        public FormType? FormTypeCriteria { get; set; }

        /// <summary>帳票日付の条件</summary>
        public DateCriteria FormDateCriteria { get; set; }

        /// <summary>帳票番号の条件</summary>
        public string FormNoCriteria { get; set; }

        /// <summary>得意先名の条件</summary>
        public string CustomerNameCriteria { get; set; }

        /// <summary>得意先担当者の条件</summary>
        public string ContactPersonCriteria { get; set; }

        /// <summary>商品名の条件</summary>
        public string ProductNameCriteria { get; set; }

        /// <summary>更新日時の条件</summary>
        public DateCriteria DateUpdatedCriteria { get; set; }

        /// <summary>作成日時の条件</summary>
        public DateCriteria DateCreatedCriteria { get; set; }

        /// <summary>印刷状態の条件</summary>
        public PrintState? PrintedCriteria { get; set; }

        /// <summary>入金状態の条件</summary>
        public PaidState? PaidCriteria { get; set; }

        /// <summary>レイアウト名の条件</summary>
        public string LayoutNameCriteria { get; set; }

        /// <summary>メモの条件</summary>
        public string MemoCriteria { get; set; }
    }
}
