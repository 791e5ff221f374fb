/*
 * Enums for the layout, menu and form model. Several keep explicit numbers that differ from their
 * declaration order, so their stored values depend on the numbers rather than the order.
 */
namespace Obtato.Seikyu.Converter.Seikyu20.Model
{
    /// <summary>
    /// 帳票の種類
    /// </summary>
    public enum FormType
    {
        // 数値は請求21以降の帳票の種類と同じ (変換で数値を引き継ぐ)
        Quote = 0,
        /// <summary>
        /// A member added after AddressLabel without a value would get 5 and clash with Total.
        /// </summary>
        DeliveryInvoice = 1,
        Reciept = 3,
        Detailed = 2,
        Total = 5,
        AddressLabel = 4
    }

    /// <summary>
    /// 端数処理
    /// </summary>
    public enum FractionHandling
    {
        /// <summary>
        /// No explicit values, so an unset field is RoundDown (0).
        /// </summary>
        RoundDown,
        RoundUp,
        RoundOff
    }

    /// <summary>
    /// 明細行の種類
    /// </summary>
    public enum ItemType
    {
        // 数値は請求21以降の明細行の種類と同じ (変換で数値を引き継ぐ)
        Normal = 2,
        /// <summary>
        /// Tax is 0, so an unset ItemType is Tax, not Normal; a new member after
        /// TotalConsumptionTaxWithTaxRate would get 8, the same as Empty.
        /// </summary>
        Tax = 0,
        Sum = 1,
        Gensen = 3,
        Note = 4,
        Paid = 5,
        Empty = 8,
        TotalAmountWithTaxRate = 6,
        TotalConsumptionTaxWithTaxRate = 7
    }

    /// <summary>
    /// 明細表のフッター行の種類
    /// </summary>
    public enum ItemFooterType
    {
        Empty,
        TotalWithoutTax,
        ConsumptionTax,
        Gensenzei
    }

    /// <summary>
    /// 源泉税額の扱い
    /// </summary>
    public enum GensenZeigakuType
    {
        None,
        Calc,
        Input
    }

    /// <summary>
    /// ボックスに表示するデータの種類
    /// </summary>
    public enum BoxDataType
    {
        DataItem,
        FixedItem
    }

    /// <summary>
    /// ボックスの表示形式
    /// </summary>
    public enum BoxFormatType
    {
        String,
        Number,
        Date,
        Page
    }

    public enum HorizontalAlignment
    {
        Left,
        Center,
        Right,
        Justify
    }

    /// <summary>
    /// 線の種類
    /// </summary>
    public enum LineType
    {
        // 数値は請求21以降の線の種類と同じ (変換で数値を引き継ぐ)
        None = 1,
        /// <summary>
        /// An unset LineType is Thin (0), not None.
        /// </summary>
        Thin = 0,
        Thick = 4,
        Dot = 2,
        Dash = 3
    }

    /// <summary>
    /// メニューを選んだときの動作
    /// </summary>
    public enum MenuActionType
    {
        /// <summary>
        /// The first six take 0–5 by position, so inserting a member among them shifts every later
        /// implicit value.
        /// </summary>
        FormEdit,
        FormList,
        Customers,
        Products,
        Setting,
        CSVImport,
        // 以下の数値は請求21以降のメニューの動作と同じ (変換で数値を引き継ぐ)
        FormTemplateList = 10,
        FavoriteSearchList = 11,
        DataManagementCreate = 6,
        DataManagementBackup = 7,
        DataManagementSelect = 8,
        DataManagementRestore = 9,
        VersionInfo = 12,
        InvokeObtatoDrive = 13
    }

    /// <summary>
    /// メニューの分類
    /// </summary>
    public enum MenuCategoryType
    {
        Normal,
        Control,
        FormTemplate,
        FavoriteSearch,
        DataManagement,
        SupportAndService,
        Custom
    }

    /// <summary>
    /// 帳票を作成するときのデータの取得元
    /// </summary>
    public enum DataSourceType
    {
        /// <summary>
        /// The only member, so any DataSourceType value is Data unless an out-of-range number is
        /// cast in.
        /// </summary>
        Data
    }

    /// <summary>
    /// レイアウトのボックスが表示するデータ項目 (BoxData.Data にこの名前が入ります)
    /// </summary>
    public enum LayoutControlType
    {
        /// <summary>
        /// These names are stored as text in BoxData.Data, so renaming a member changes the text
        /// that is written and matched.
        /// </summary>
        TotalWithoutTax,
        ConsumptionTax,
        GensenZeigaku
    }
}
