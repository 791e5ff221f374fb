namespace Obtato.Seikyu.Model
{
    /// <summary>
    /// 帳票一覧の検索パネルの帳票種別(名前がそのまま選択肢の表示になる)
    /// </summary>
    public enum SearchFormType
    {
        指定しない,
        見積書,
        請求書,
        請求明細書,
        領収証,
    }

    /// <summary>
    /// 帳票一覧の検索パネルの入金状態
    /// </summary>
    public enum SearchMoneyReceiving
    {
        指定しない,
        入金済,
        未入金,
        対象外,
    }

    /// <summary>
    /// 帳票一覧の検索パネルの印刷状態
    /// </summary>
    public enum SearchPrintState
    {
        指定しない,
        印刷済,
        未印刷,
    }

    /// <summary>
    /// 帳票一覧の検索パネルの日付の指定方法
    /// </summary>
    public enum SearchDateMethod
    {
        指定しない,
        絶対指定,
        相対指定,
    }

    /// <summary>
    /// 帳票一覧の検索パネルの相対指定の単位
    /// </summary>
    public enum SearchDateUnit
    {
        日,
        か月,
        年,
    }
}
