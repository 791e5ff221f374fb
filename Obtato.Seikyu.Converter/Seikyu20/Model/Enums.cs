/*
 * Declares the enumerations the Seikyu20 model uses for menu entries, number formatting, page
 * layout, payment and print status, CSV columns, text orientation, tax handling and alignment. All
 * members take implicit int values from zero in declaration order, except TaxCounting.Undefined,
 * so inserting or reordering members changes their numeric values.
 */
namespace Obtato.Seikyu.Converter.Seikyu20.Model
{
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
        FormTemplate,
        FormTemplateList,
        FavoriteSearch,
        FavoriteSearchList,
        DataManagementCreate,
        DataManagementBackup,
        DataManagementSelect,
        DataManagementRestore,
        VersionInfo,
        InvokeObtatoDrive,
    }

    /// <summary>
    /// Shares most member names with MenuIconType but not their order: FormTemplateList is 14 here,
    /// and 14 in MenuIconType is DataManagementCreate, so mapping between the two enums has to go
    /// by name, not by cast.
    /// </summary>
    public enum MenuItemType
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

    public enum PageSize
    {
        A4,
        A4Rotated,
        B5Transverse,
        B5JisRotected,
        Custom
    }

    public enum PaidState
    {
        Paid,
        UnPaid,
        NotIntended
    }

    public enum PrintPreviewPageCount
    {
        LowSize,
        HighSize
    }

    public enum PrintState
    {
        Printed,
        UnPrinted
    }

    public enum ProductUnitCsvColumns
    {
        ProductID,
        ProductCode,
        ProductName,
        ProductEach,
        ProductEachWith
    }

    public enum StringOrientation
    {
        Horizontal,
        Vertical
    }

    public enum TaxCounting
    {
        Included,
        Excluded,
        ExcludedDetailed,
        /// <summary>
        /// Undefined is pinned to 999, apart from the 0 to 2 taken by the modes above, so values 3
        /// through 998 match no named member.
        /// </summary>
        Undefined = 999
    }

    public enum VerticalAlignment
    {
        Top,
        Center,
        Bottom,
        Justify
    }
}
