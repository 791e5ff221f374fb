/*
 * Declares the enums used by the models in this namespace. Stored data keeps only each member's
 * underlying number, which is 0, 1, 2 and so on in declaration order unless set explicitly, so
 * inserting or reordering members changes what existing data means.
 */
namespace Obtato.Seikyu.Converter.Seikyu16.Model
{
    // 請求16の列挙型。データには値(数値)で保存されるため、18版の同名の列挙型と並び順をそろえる。

    public enum FormType
    {
        /// <summary>
        /// Quote is 0, DeliveryInvoice 1, Reciept 2, Detailed 3, Total 4 and AddressLabel 5.
        /// </summary>
        Quote,
        DeliveryInvoice,
        Reciept,
        Detailed,
        Total,
        AddressLabel
    }

    public enum ItemType
    {
        Normal,
        Tax,
        Sum,
        Gensen,
        Note,
        Paid
    }

    public enum TaxCounting
    {
        Included,
        Excluded,
        ExcludedDetailed,
        /// <summary>
        /// Undefined is explicitly 999, so it keeps its value when members are added before it;
        /// Included, Excluded and ExcludedDetailed are 0, 1 and 2.
        /// </summary>
        Undefined = 999
    }

    public enum FractionHandling
    {
        RoundDown,
        RoundUp,
        RoundOff,
        /// <summary>
        /// As in TaxCounting, Undefined is pinned at 999, while the other members are 0 to 2.
        /// </summary>
        Undefined = 999
    }

    public enum GensenZeigakuType
    {
        None,
        Calc,
        Input
    }

    /// <summary>
    /// 帳票日付の既定値(18版へは数値のまま引き継ぐ)
    /// </summary>
    public enum DefaultFormDate
    {
    }

    /// <summary>
    /// 年号の表示(18版へは数値のまま引き継ぐ)
    /// </summary>
    public enum Era
    {
    }

    public enum PrintPreviewPageCount
    {
        LowSize,
        HighSize
    }




    public enum LineType
    {
        None,
        Thin,
        Thick,
        Dot,
        Dash
    }

    public enum HorizontalAlignment
    {
        Left,
        Center,
        Right,
        Justify
    }

    public enum VerticalAlignment
    {
        Top,
        Center,
        Bottom,
        Justify
    }

    public enum StringOrientation
    {
        Horizontal,
        Vertical
    }

    public enum BoxDataType
    {
        DataItem,
        FixedItem
    }

    public enum BoxFormatType
    {
        String,
        Number,
        Date,
        Page
    }

    public enum NegateFormat
    {
        Minus,
        Bracket
    }

    public enum NumberPrefix
    {
        None,
        YenSign
    }

    public enum NumberSuffix
    {
        None,
        Hyphen,
        Yen
    }

    public enum ItemFooterType
    {
        Empty,
        TotalWithoutTax,
        ConsumptionTax,
        Gensenzei
    }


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

    public enum MenuItemType
    {
        /// <summary>
        /// Same-named members have different numbers across the menu enums: FormTemplateList is 14
        /// here, 11 in MenuIconType and 6 in MenuActionType. Converting between these enums
        /// therefore needs a mapping by name, not a cast.
        /// </summary>
        CreateQuote,
        CreateDeliveryInvoice,
        CreateReciept,
        ViewQuote,
        ViewDeliveryInvoice,
        ViewReciept,
        Customers,
        Products,
        Setting,
        CSVImport,

        /// <summary>
        /// The blank-line groups do not restart numbering; DataManagementCreate continues at 10.
        /// </summary>
        DataManagementCreate,
        DataManagementBackup,
        DataManagementSelect,
        DataManagementRestore,
        FormTemplateList,
        FavoriteSearchList,
        Custom,

        VersionInfo,
        InvokeObtatoDrive
    }

    public enum MenuIconType
    {
        CreateQuote,
        CreateDeliveryInvoice,
        CreateReciept,

        ViewQuote,
        ViewDeliveryInvoice,
        ViewReciept,

        Customers,
        Products,
        Setting,
        CSVImport,
        /// <summary>
        /// FormTemplate and FavoriteSearch exist only in this enum, which shifts the number of
        /// every later member relative to MenuItemType.
        /// </summary>
        FormTemplate,
        FormTemplateList,
        FavoriteSearch,
        FavoriteSearchList,
        DataManagementCreate,
        DataManagementBackup,
        DataManagementSelect,
        DataManagementRestore,
        VersionInfo,
        InvokeObtatoDrive
    }

    public enum MenuActionType
    {
        /// <summary>
        /// Creating and viewing forms collapse into FormEdit and FormList, so in this enum
        /// Customers is 2.
        /// </summary>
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
}
