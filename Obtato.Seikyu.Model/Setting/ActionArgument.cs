using System;

namespace Obtato.Seikyu.Model
{
    /// <summary>
    /// メニュー項目の処理の引数。引数のない処理は Empty を使う。
    /// </summary>
    [Serializable]
    public class ActionArgument
    {
        /// <summary>引数なし</summary>
        public static readonly ActionArgument Empty = new ActionArgument();
    }

    /// <summary>
    /// 帳票を作成する処理の引数。FormTemplateID があればその帳票テンプレートから、なければ FormType の新規帳票を作る。
    /// </summary>
    [Serializable]
    public class FormEditActionArgument : ActionArgument
    {
        /// <summary>データの種類</summary>
        public DataSourceType? DataSourceType { get; set; }

        /// <summary>帳票の種類</summary>
        public FormType? FormType { get; set; }

        /// <summary>帳票テンプレートの ID</summary>
        public Guid? FormTemplateID { get; set; }
    }

    /// <summary>
    /// 帳票一覧を開く処理の引数
    /// </summary>
    [Serializable]
    public class FormListActionArgument : ActionArgument
    {
        /// <summary>お気に入り検索の ID</summary>
        public Guid FavoriteID { get; set; }
    }
}
