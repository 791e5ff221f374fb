namespace Obtato.Seikyu.Model
{
    /// <summary>
    /// 帳票の種類。
    /// </summary>
    public enum FormType
    {
        /// <summary>見積書</summary>
        Quote = 0,
        /// <summary>納品書・請求書</summary>
        DeliveryInvoice = 1,
        /// <summary>請求明細書</summary>
        Detailed = 2,
        /// <summary>領収証</summary>
        Receipt = 3,
        /// <summary>宛名ラベル</summary>
        AddressList6 = 4,
        /// <summary>合計請求書</summary>
        集計表 = 5,
        /// <summary>未設定(帳票編集画面の初期値)</summary>
        None = -1,
    }

    /// <summary>
    /// 明細行の種類。
    /// </summary>
    public enum ItemType
    {
        /// <summary>消費税</summary>
        BillTax = 0,
        /// <summary>小計</summary>
        小計 = 1,
        /// <summary>通常(品目)</summary>
        Product = 2,
        /// <summary>源泉徴収税額</summary>
        BillGensen = 3,
        /// <summary>摘要</summary>
        摘要 = 4,
        /// <summary>入金</summary>
        Deposit = 5,
        /// <summary>税別合計額</summary>
        税抜き合計額 = 6,
        /// <summary>税別消費税額</summary>
        税抜き消費税額 = 7,
        /// <summary>空行</summary>
        Unspecified = 8,
    }

    /// <summary>
    /// 明細フッタ行の種類。
    /// </summary>
    public enum ItemFooterType
    {
        /// <summary>なし</summary>
        None = 0,
        /// <summary>税抜き合計</summary>
        TotalWdTax = 1,
        /// <summary>消費税</summary>
        ConsumptionTax = 2,
        /// <summary>源泉徴収税額</summary>
        TotalTax = 3,
        /// <summary>税率 10% の金額</summary>
        ConsumptionTaxRate3,
        /// <summary>税率 10% の消費税額</summary>
        ConsumptionTaxRate3Text,
        /// <summary>軽減税率 8% の金額</summary>
        ConsumptionTaxRate2a,
        /// <summary>軽減税率 8% の消費税額</summary>
        ConsumptionTaxRate2aText,
        /// <summary>税率 8% の金額</summary>
        ConsumptionTaxRate2,
        /// <summary>税率 8% の消費税額</summary>
        ConsumptionTaxRate2Text,
        /// <summary>税率 5% の金額</summary>
        ConsumptionTaxRate1,
        /// <summary>税率 5% の消費税額</summary>
        ConsumptionTaxRate1Text,
        /// <summary>税率 0% の金額</summary>
        ConsumptionTaxRate0,
    }

    /// <summary>
    /// 消費税の計算方法。
    /// </summary>
    public enum TaxCounting
    {
        /// <summary>内税</summary>
        TaxIncluded = 0,
        /// <summary>外税</summary>
        TaxExcluded = 1,
        /// <summary>外税(請求明細書作成時に計算)</summary>
        DontAlwaysFractionCalculate = 2,
        /// <summary>対象外</summary>
        NotApplicable = 999,
    }

    /// <summary>
    /// 端数処理。
    /// </summary>
    public enum FractionHandling
    {
        /// <summary>切り捨て</summary>
        Truncate = 0,
        /// <summary>切り上げ</summary>
        Ceiling = 1,
        /// <summary>四捨五入</summary>
        Round = 2,
        /// <summary>未指定</summary>
        None = 999,
    }

    /// <summary>
    /// 源泉徴収税額の扱い。
    /// </summary>
    public enum GensenZeigakuType
    {
        /// <summary>しない</summary>
        Non = 0,
        /// <summary>計算する</summary>
        Calc = 1,
        /// <summary>入力する</summary>
        Input = 2,
        /// <summary>明細書(請求明細書は明細行で源泉徴収税額を持つ)</summary>
        Detailed = 3,
    }

    /// <summary>
    /// 入金状態。
    /// </summary>
    public enum PaidState
    {
        /// <summary>入金済</summary>
        Paid,
        /// <summary>未入金</summary>
        NotPaid,
        /// <summary>対象外</summary>
        Unset,
    }

    /// <summary>
    /// 一覧に表示する入金状態。
    /// </summary>
    public enum DisplayPaidState
    {
        Paid,
        UnPaid,
        NotIntended,
        /// <summary>入金状態を持たない帳票(領収証)</summary>
        Hide,
    }

    /// <summary>
    /// 印刷状態。
    /// </summary>
    public enum PrintState
    {
        /// <summary>印刷済</summary>
        PRINTED,
        /// <summary>未印刷</summary>
        NONPRINT,
    }

    /// <summary>
    /// 負の数の表示形式。
    /// </summary>
    public enum NegateFormat
    {
        /// <summary>-1,000</summary>
        Minus,
        /// <summary>(1,000)</summary>
        Bracket,
    }

    /// <summary>
    /// 数値の前に付ける記号。
    /// </summary>
    public enum NumberPrefix
    {
        None,
        /// <summary>\</summary>
        Yen,
    }

    /// <summary>
    /// 数値の後に付ける記号。
    /// </summary>
    public enum NumberSuffix
    {
        None,
        /// <summary>-</summary>
        Hyphen,
        /// <summary>円</summary>
        Yen,
    }

    /// <summary>
    /// 帳票一覧の並び順。
    /// </summary>
    public enum FormOrder
    {
        /// <summary>帳票日付</summary>
        FormDate,
        /// <summary>更新日</summary>
        DateUpdated,
        /// <summary>作成日</summary>
        MonthInserted,
    }

    /// <summary>
    /// 日付の表示に使う暦。
    /// </summary>
    public enum Era
    {
        /// <summary>西暦</summary>
        None,
        /// <summary>和暦</summary>
        Japanese,
    }

    /// <summary>
    /// 新規帳票の日付の初期値。
    /// </summary>
    public enum DefaultFormDate
    {
        /// <summary>今日</summary>
        Today,
        /// <summary>前回作成した帳票の日付</summary>
        LastFormDate,
    }

    /// <summary>
    /// 明細の税の適用区分(標準税率、軽減税率、物品税など標準税率と同じ扱いのもの、その他の税率)。
    /// </summary>
    public enum TaxApplicationClassification
    {
        /// <summary>標準税率</summary>
        Standard,
        /// <summary>軽減税率</summary>
        Reduce,
        /// <summary>標準税率と同じ扱い</summary>
        Excise,
        /// <summary>その他(整数部と小数部で指定する税率)</summary>
        Others,
    }
}
