namespace Obtato.Seikyu.Converter.Seikyu20.Model
{
    /// <summary>
    /// 帳票の種類
    /// </summary>
    public enum FormType
    {
        Quote,
        DeliveryInvoice,
        Reciept,
        Detailed,
        Total,
        AddressLabel
    }

    /// <summary>
    /// 端数処理
    /// </summary>
    public enum FractionHandling
    {
        RoundDown,
        RoundUp,
        RoundOff
    }

    /// <summary>
    /// 明細行の種類
    /// </summary>
    public enum ItemType
    {
        Normal,
        Tax,
        Sum,
        Gensen,
        Note,
        Paid,
        Empty,
        TotalAmountWithTaxRate,
        TotalConsumptionTaxWithTaxRate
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
        None,
        Thin,
        Thick,
        Dot,
        Dash
    }

    /// <summary>
    /// メニューを選んだときの動作
    /// </summary>
    public enum MenuActionType
    {
        FormEdit,
        FormList,
        Customers,
        Products,
        Setting,
        CSVImport,
        FormTemplateList,
        FavoriteSearchList,
        DataManagementCreate,
        DataManagementBackup,
        DataManagementSelect,
        DataManagementRestore,
        VersionInfo,
        InvokeObtatoDrive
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
        Data
    }

    /// <summary>
    /// レイアウトのボックスが表示するデータ項目 (BoxData.Data にこの名前が入ります)
    /// </summary>
    public enum LayoutControlType
    {
        TotalWithoutTax,
        ConsumptionTax,
        GensenZeigaku
    }
}
