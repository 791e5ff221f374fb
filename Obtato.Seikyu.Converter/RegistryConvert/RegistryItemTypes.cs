/*
 * Declares, for each version from 15.0 to 22.0, the registry items the converters copy. Each
 * RegistryItem carries a subkey path relative to the version root, a value name, a
 * RegistryValueKind and a default. RegistryItemType15 holds the full list, and each later class
 * inherits it, redeclaring DataDataSource with new. So RegistryItemType19.DataDataSource defaults
 * to "Seikyu.SD19", while RegistryItemType19.SettingIme is the very field of RegistryItemType15.
 * RegistryItemType18 also adds seven items that later classes inherit. The value-name strings, not
 * the field names, are what is stored, and they differ in places, such as BackupToDBS and
 * IMERoman.
 */
using System.IO;
using Microsoft.Win32;
using Obtato.Seikyu.Model;

namespace Obtato.Seikyu.Converter.RegistryConvert
{
    /// <summary>
    /// 請求15.0 のレジストリ項目(HKEY_CURRENT_USER\Software\Obtato\Seikyu\15.0 からのパス、名前、値の種類、初期値)。
    /// 真偽値は DWord の 1/0 で保存されています。
    /// </summary>
    internal class RegistryItemType15
    {
        /// <summary>IME</summary>
        internal static readonly RegistryItem SettingIme = new RegistryItem(@"Setting", "IME", RegistryValueKind.DWord, 0);
        /// <summary>バックアップ</summary>
        internal static readonly RegistryItem SettingBackup = new RegistryItem(@"Setting", "Backup", RegistryValueKind.DWord, 0);
        /// <summary>バックアップ先フォルダ</summary>
        internal static readonly RegistryItem SettingBackupDirectory = new RegistryItem(@"Setting", "BackupDirectory", RegistryValueKind.String, Path.Combine(ElvevioEnvironment.SeikyuWorkDirectory, "Backup"));
        /// <summary>２帳.NETへのバックアップ</summary>
        internal static readonly RegistryItem SettingBackupToDbs = new RegistryItem(@"Setting", "BackupToDBS", RegistryValueKind.DWord, 0);
        /// <summary>IMEローマ字入力</summary>
        internal static readonly RegistryItem SettingImeRomanMode = new RegistryItem(@"Setting", "IMERoman", RegistryValueKind.DWord, 0);
        /// <summary>
        /// A DWord flag with a default of 1 (on), the same 1/0 convention used by the other State
        /// flags and column flags below.
        /// </summary>
        internal static readonly RegistryItem StateShowProductDetail = new RegistryItem(@"State", "ShowProductDetail", RegistryValueKind.DWord, 1);
        /// <summary>
        /// Same kind and default as the product detail item above; only the value name differs.
        /// </summary>
        internal static readonly RegistryItem StateShowCustomerDetail = new RegistryItem(@"State", "ShowCustomerDetail", RegistryValueKind.DWord, 1);
        /// <summary>帳票一覧の表示形式</summary>
        internal static readonly RegistryItem StateFormListDisplayType = new RegistryItem(@"State", "ShowFormListDisplayType", RegistryValueKind.String, "Contents");
        /// <summary>
        /// The stored value name matches its field here, unlike the display-type item above, which
        /// is stored as ShowFormListDisplayType. Only the string decides which registry value is
        /// read and written.
        /// </summary>
        internal static readonly RegistryItem StateShowFormDetail = new RegistryItem(@"State", "ShowFormDetail", RegistryValueKind.DWord, 1);
        /// <summary>帳票一覧の並び順</summary>
        internal static readonly RegistryItem StateFormOrder = new RegistryItem(@"State", "FormOrder", RegistryValueKind.String, "DateCreated");
        /// <summary>得意先入力候補の並び順</summary>
        internal static readonly RegistryItem StateCustomerOrder = new RegistryItem(@"State", "CustomerOrder", RegistryValueKind.String, "Frecency");
        /// <summary>商品入力候補の並び順</summary>
        internal static readonly RegistryItem StateProductOrder = new RegistryItem(@"State", "ProductOrder", RegistryValueKind.String, "Frecency");
        /// <summary>
        /// Frame option, grid display and grid snapping all default to 1 (on).
        /// </summary>
        internal static readonly RegistryItem StateShowFrameOption = new RegistryItem(@"State", "ShowFrameOption", RegistryValueKind.DWord, 1);
        internal static readonly RegistryItem StateShowGridLine = new RegistryItem(@"State", "ShowGridLine", RegistryValueKind.DWord, 1);
        internal static readonly RegistryItem StateSnapGridLine = new RegistryItem(@"State", "SnapGridLine", RegistryValueKind.DWord, 1);
        /// <summary>
        /// Unlike most flags in this class, the two search-panel items default to 0 (off).
        /// </summary>
        internal static readonly RegistryItem StateShowProductSearch = new RegistryItem(@"State", "ShowProductSearch", RegistryValueKind.DWord, 0);
        internal static readonly RegistryItem StateShowCustomerSearch = new RegistryItem(@"State", "ShowCustomerSearch", RegistryValueKind.DWord, 0);
        /// <summary>CSV、レイアウトファイルの入出力フォルダ</summary>
        internal static readonly RegistryItem StateExchangePath = new RegistryItem(@"State", "ExchangePath", RegistryValueKind.String, Path.Combine(ElvevioEnvironment.SeikyuWorkDirectory, "Exchange"));
        /// <summary>
        /// A DWord flag with a default of 1. It sits directly under State like the items above,
        /// while the column items that follow use deeper subkeys.
        /// </summary>
        internal static readonly RegistryItem StateShowAllLayout = new RegistryItem(@"State", "ShowAllLayout", RegistryValueKind.DWord, 1);
        /// <summary>
        /// Column-visibility items use a nested relative path such as State\FormTemplateColumn. The
        /// verbatim string keeps the backslash as a literal separator, giving two key levels below
        /// the version root.
        /// </summary>
        internal static readonly RegistryItem FormTemplateShowCustomerName = new RegistryItem(@"State\FormTemplateColumn", "ShowCustomerName", RegistryValueKind.DWord, 1);
        internal static readonly RegistryItem FormTemplateShowContactPerson = new RegistryItem(@"State\FormTemplateColumn", "ShowContactPerson", RegistryValueKind.DWord, 1);
        internal static readonly RegistryItem FormTemplateShowFormType = new RegistryItem(@"State\FormTemplateColumn", "ShowFormType", RegistryValueKind.DWord, 1);
        internal static readonly RegistryItem FormTemplateShowTotal = new RegistryItem(@"State\FormTemplateColumn", "ShowTotal", RegistryValueKind.DWord, 1);
        /// <summary>
        /// Value names such as ShowDateUpdated repeat across several subkeys, so an item is
        /// identified by its path and name together, never by the name alone.
        /// </summary>
        internal static readonly RegistryItem FormTemplateShowDateUpdated = new RegistryItem(@"State\FormTemplateColumn", "ShowDateUpdated", RegistryValueKind.DWord, 1);
        internal static readonly RegistryItem FormTemplateShowDateCreated = new RegistryItem(@"State\FormTemplateColumn", "ShowDateCreated", RegistryValueKind.DWord, 1);
        /// <summary>
        /// Three favorite-search column flags under State\FavoriteSearchColumn, all defaulting to
        /// 1.
        /// </summary>
        internal static readonly RegistryItem FavoriteSearchShowSearchCriteria = new RegistryItem(@"State\FavoriteSearchColumn", "ShowSearchCriteria", RegistryValueKind.DWord, 1);
        internal static readonly RegistryItem FavoriteSearchShowDateUpdated = new RegistryItem(@"State\FavoriteSearchColumn", "ShowDateUpdated", RegistryValueKind.DWord, 1);
        internal static readonly RegistryItem FavoriteSearchShowDateCreated = new RegistryItem(@"State\FavoriteSearchColumn", "ShowDateCreated", RegistryValueKind.DWord, 1);
        /// <summary>
        /// Nine product column flags under State\ProductColumn, all DWord with a default of 1.
        /// </summary>
        internal static readonly RegistryItem ProductShowProductNameKana = new RegistryItem(@"State\ProductColumn", "ShowProductNameKana", RegistryValueKind.DWord, 1);
        internal static readonly RegistryItem ProductShowUnit = new RegistryItem(@"State\ProductColumn", "ShowUnit", RegistryValueKind.DWord, 1);
        /// <summary>
        /// The with-tax and without-tax price columns are separate flags, so each can be shown or
        /// hidden on its own.
        /// </summary>
        internal static readonly RegistryItem ProductShowEachWithTax = new RegistryItem(@"State\ProductColumn", "ShowEachWithTax", RegistryValueKind.DWord, 1);
        internal static readonly RegistryItem ProductShowEachWithoutTax = new RegistryItem(@"State\ProductColumn", "ShowEachWithoutTax", RegistryValueKind.DWord, 1);
        internal static readonly RegistryItem ProductShowTaxClass = new RegistryItem(@"State\ProductColumn", "ShowTaxClass", RegistryValueKind.DWord, 1);
        internal static readonly RegistryItem ProductShowRating = new RegistryItem(@"State\ProductColumn", "ShowRating", RegistryValueKind.DWord, 1);
        internal static readonly RegistryItem ProductShowMemo = new RegistryItem(@"State\ProductColumn", "ShowMemo", RegistryValueKind.DWord, 1);
        internal static readonly RegistryItem ProductShowDateUpdated = new RegistryItem(@"State\ProductColumn", "ShowDateUpdated", RegistryValueKind.DWord, 1);
        internal static readonly RegistryItem ProductShowDateCreated = new RegistryItem(@"State\ProductColumn", "ShowDateCreated", RegistryValueKind.DWord, 1);
        /// <summary>
        /// Fourteen customer column flags under State\CustomerColumn. Every one defaults to 1, so a
        /// fresh setting shows all customer columns.
        /// </summary>
        internal static readonly RegistryItem CustomerShowCustomerNameKana = new RegistryItem(@"State\CustomerColumn", "ShowCustomerNameKana", RegistryValueKind.DWord, 1);
        internal static readonly RegistryItem CustomerShowZip = new RegistryItem(@"State\CustomerColumn", "ShowZip", RegistryValueKind.DWord, 1);
        internal static readonly RegistryItem CustomerShowAddress1 = new RegistryItem(@"State\CustomerColumn", "ShowAddress1", RegistryValueKind.DWord, 1);
        internal static readonly RegistryItem CustomerShowAddress2 = new RegistryItem(@"State\CustomerColumn", "ShowAddress2", RegistryValueKind.DWord, 1);
        internal static readonly RegistryItem CustomerShowTel = new RegistryItem(@"State\CustomerColumn", "ShowTel", RegistryValueKind.DWord, 1);
        internal static readonly RegistryItem CustomerShowFax = new RegistryItem(@"State\CustomerColumn", "ShowFax", RegistryValueKind.DWord, 1);
        /// <summary>
        /// Position, department, contact person and title are four independent flags in the same
        /// subkey.
        /// </summary>
        internal static readonly RegistryItem CustomerShowPosition = new RegistryItem(@"State\CustomerColumn", "ShowPosition", RegistryValueKind.DWord, 1);
        internal static readonly RegistryItem CustomerShowDepartment = new RegistryItem(@"State\CustomerColumn", "ShowDepartment", RegistryValueKind.DWord, 1);
        internal static readonly RegistryItem CustomerShowContactPerson = new RegistryItem(@"State\CustomerColumn", "ShowContactPerson", RegistryValueKind.DWord, 1);
        internal static readonly RegistryItem CustomerShowTitle = new RegistryItem(@"State\CustomerColumn", "ShowTitle", RegistryValueKind.DWord, 1);
        internal static readonly RegistryItem CustomerShowRating = new RegistryItem(@"State\CustomerColumn", "ShowRating", RegistryValueKind.DWord, 1);
        internal static readonly RegistryItem CustomerShowMemo = new RegistryItem(@"State\CustomerColumn", "ShowMemo", RegistryValueKind.DWord, 1);
        internal static readonly RegistryItem CustomerShowDateUpdated = new RegistryItem(@"State\CustomerColumn", "ShowDateUpdated", RegistryValueKind.DWord, 1);
        internal static readonly RegistryItem CustomerShowDateCreated = new RegistryItem(@"State\CustomerColumn", "ShowDateCreated", RegistryValueKind.DWord, 1);
        /// <summary>
        /// Unlike its sibling column subkeys, this path is State\FormHistory without a Column
        /// suffix. All five history columns default to 1.
        /// </summary>
        internal static readonly RegistryItem FormHistoryShowCustomer = new RegistryItem(@"State\FormHistory", "ShowCustomer", RegistryValueKind.DWord, 1);
        internal static readonly RegistryItem FormHistoryShowFormDate = new RegistryItem(@"State\FormHistory", "ShowFormDate", RegistryValueKind.DWord, 1);
        internal static readonly RegistryItem FormHistoryShowFormType = new RegistryItem(@"State\FormHistory", "ShowFormType", RegistryValueKind.DWord, 1);
        internal static readonly RegistryItem FormHistoryShowFormNo = new RegistryItem(@"State\FormHistory", "ShowFormNo", RegistryValueKind.DWord, 1);
        internal static readonly RegistryItem FormHistoryShowTotal = new RegistryItem(@"State\FormHistory", "ShowTotal", RegistryValueKind.DWord, 1);
        /// <summary>
        /// Twelve form list column flags under State\FormListColumn, separate from the form
        /// template columns even where the value names match.
        /// </summary>
        internal static readonly RegistryItem FormListShowCustomerName = new RegistryItem(@"State\FormListColumn", "ShowCustomerName", RegistryValueKind.DWord, 1);
        internal static readonly RegistryItem FormListShowContactPerson = new RegistryItem(@"State\FormListColumn", "ShowContactPerson", RegistryValueKind.DWord, 1);
        internal static readonly RegistryItem FormListShowFormDate = new RegistryItem(@"State\FormListColumn", "ShowFormDate", RegistryValueKind.DWord, 1);
        internal static readonly RegistryItem FormListShowFormNo = new RegistryItem(@"State\FormListColumn", "ShowFormNo", RegistryValueKind.DWord, 1);
        internal static readonly RegistryItem FormListShowTotal = new RegistryItem(@"State\FormListColumn", "ShowTotal", RegistryValueKind.DWord, 1);
        internal static readonly RegistryItem FormListShowFormType = new RegistryItem(@"State\FormListColumn", "ShowFormType", RegistryValueKind.DWord, 1);
        internal static readonly RegistryItem FormListShowDateUpdated = new RegistryItem(@"State\FormListColumn", "ShowDateUpdated", RegistryValueKind.DWord, 1);
        internal static readonly RegistryItem FormListShowDateCreated = new RegistryItem(@"State\FormListColumn", "ShowDateCreated", RegistryValueKind.DWord, 1);
        /// <summary>
        /// The printed and paid columns follow the same DWord 1/0 rule as the other columns.
        /// </summary>
        internal static readonly RegistryItem FormListShowPrinted = new RegistryItem(@"State\FormListColumn", "ShowPrinted", RegistryValueKind.DWord, 1);
        internal static readonly RegistryItem FormListShowPaid = new RegistryItem(@"State\FormListColumn", "ShowPaid", RegistryValueKind.DWord, 1);
        internal static readonly RegistryItem FormListShowLayoutName = new RegistryItem(@"State\FormListColumn", "ShowLayoutName", RegistryValueKind.DWord, 1);
        internal static readonly RegistryItem FormListShowMemo = new RegistryItem(@"State\FormListColumn", "ShowMemo", RegistryValueKind.DWord, 1);
        /// <summary>ウィンドウの位置、大きさ(-1 は未保存)</summary>
        internal static readonly RegistryItem GeneralWindowPosX = new RegistryItem(@"Window\General", "WindowPosX", RegistryValueKind.DWord, -1);
        /// <summary>
        /// The vertical position shares the -1 default and the DWord kind with the horizontal
        /// position above.
        /// </summary>
        internal static readonly RegistryItem GeneralWindowPosY = new RegistryItem(@"Window\General", "WindowPosY", RegistryValueKind.DWord, -1);
        /// <summary>
        /// Height and width use the same -1 default as the position, so each geometry value carries
        /// its own unsaved marker.
        /// </summary>
        internal static readonly RegistryItem GeneralWindowHeight = new RegistryItem(@"Window\General", "WindowHeight", RegistryValueKind.DWord, -1);
        internal static readonly RegistryItem GeneralWindowWidth = new RegistryItem(@"Window\General", "WindowWidth", RegistryValueKind.DWord, -1);
        /// <summary>ウィンドウの状態(WindowState の名前)</summary>
        internal static readonly RegistryItem GeneralWindowState = new RegistryItem(@"Window\General", "WindowState", RegistryValueKind.String, "Normal");
        /// <summary>
        /// Data\Kind is a DWord with a default of 0. Two String items follow. The folder default,
        /// like BackupDirectory and ExchangePath, is computed from
        /// ElvevioEnvironment.SeikyuWorkDirectory once, when RegistryItemType15's static fields are
        /// initialized. The file name is the one item each later version redeclares.
        /// </summary>
        internal static readonly RegistryItem DataKind = new RegistryItem(@"Data", "Kind", RegistryValueKind.DWord, 0);
        /// <summary>データフォルダ(作業フォルダ)</summary>
        internal static readonly RegistryItem DataFolder = new RegistryItem(@"Data", "Folder", RegistryValueKind.String, ElvevioEnvironment.SeikyuWorkDirectory);
        /// <summary>データファイル名</summary>
        internal static readonly RegistryItem DataDataSource = new RegistryItem(@"Data", "DataSource", RegistryValueKind.String, "Seikyu.SD15");
    }

    /// <summary>
    /// 請求16.0 のレジストリ項目(HKEY_CURRENT_USER\Software\Obtato\Seikyu\16.0 からのパス、名前、値の種類、初期値)。
    /// 真偽値は DWord の 1/0 で保存されています。
    /// 前の版から変わるのはデータファイル名だけです。
    /// </summary>
    internal class RegistryItemType16 : RegistryItemType15
    {
        /// <summary>データファイル名</summary>
        internal static new readonly RegistryItem DataDataSource = new RegistryItem(@"Data", "DataSource", RegistryValueKind.String, "Seikyu.SD16");
    }

    /// <summary>
    /// 請求17.0 のレジストリ項目(HKEY_CURRENT_USER\Software\Obtato\Seikyu\17.0 からのパス、名前、値の種類、初期値)。
    /// 真偽値は DWord の 1/0 で保存されています。
    /// 前の版から変わるのはデータファイル名だけです。
    /// </summary>
    internal class RegistryItemType17 : RegistryItemType16
    {
        /// <summary>データファイル名</summary>
        internal static new readonly RegistryItem DataDataSource = new RegistryItem(@"Data", "DataSource", RegistryValueKind.String, "Seikyu.SD17");
    }

    /// <summary>
    /// 請求18.0 のレジストリ項目(HKEY_CURRENT_USER\Software\Obtato\Seikyu\18.0 からのパス、名前、値の種類、初期値)。
    /// 真偽値は DWord の 1/0 で保存されています。
    /// 17.0 の項目に詳細パネルの高さと帳票一覧のグループの開閉が加わり、データファイル名が変わります。
    /// </summary>
    internal class RegistryItemType18 : RegistryItemType17
    {
        /// <summary>詳細パネルの高さ(0 は既定の高さ)</summary>
        internal static readonly RegistryItem StateDetailPanelHeightCustomer = new RegistryItem(@"State\DetailPanelHeight", "Customer", RegistryValueKind.DWord, 0);
        /// <summary>
        /// Introduced with 18.0, so RegistryItemType15 to 17 have no such field and a converter
        /// from those versions cannot name it; RegistryItemType19 to 22 inherit it. All three
        /// heights share the subkey State\DetailPanelHeight and differ only in value name.
        /// </summary>
        internal static readonly RegistryItem StateDetailPanelHeightProduct = new RegistryItem(@"State\DetailPanelHeight", "Product", RegistryValueKind.DWord, 0);
        /// <summary>
        /// Form detail panel height, with the same default of 0 as the customer and product
        /// heights.
        /// </summary>
        internal static readonly RegistryItem StateDetailPanelHeightForm = new RegistryItem(@"State\DetailPanelHeight", "Form", RegistryValueKind.DWord, 0);
        /// <summary>
        /// Group open or closed flags under State\FormListGroupExpanded, each a DWord defaulting to
        /// 1, with value names that repeat the GroupExpanded prefix.
        /// </summary>
        internal static readonly RegistryItem FormListExpandedGroupExpandedChohyo = new RegistryItem(@"State\FormListGroupExpanded", "GroupExpandedChohyo", RegistryValueKind.DWord, 1);
        internal static readonly RegistryItem FormListExpandedGroupExpandedPrice = new RegistryItem(@"State\FormListGroupExpanded", "GroupExpandedPrice", RegistryValueKind.DWord, 1);
        internal static readonly RegistryItem FormListExpandedGroupExpandedNote = new RegistryItem(@"State\FormListGroupExpanded", "GroupExpandedNote", RegistryValueKind.DWord, 1);
        /// <summary>
        /// After this item the class hides DataDataSource again. RegistryItemType18.DataDataSource
        /// defaults to "Seikyu.SD18", while code inside RegistryItemType15 that names
        /// DataDataSource still sees "Seikyu.SD15".
        /// </summary>
        internal static readonly RegistryItem FormListExpandedGroupExpandedMeisai = new RegistryItem(@"State\FormListGroupExpanded", "GroupExpandedMeisai", RegistryValueKind.DWord, 1);
        /// <summary>データファイル名</summary>
        internal static new readonly RegistryItem DataDataSource = new RegistryItem(@"Data", "DataSource", RegistryValueKind.String, "Seikyu.SD18");
    }

    /// <summary>
    /// 請求19.0 のレジストリ項目(HKEY_CURRENT_USER\Software\Obtato\Seikyu\19.0 からのパス、名前、値の種類、初期値)。
    /// 真偽値は DWord の 1/0 で保存されています。
    /// 前の版から変わるのはデータファイル名だけです。
    /// </summary>
    internal class RegistryItemType19 : RegistryItemType18
    {
        /// <summary>データファイル名</summary>
        internal static new readonly RegistryItem DataDataSource = new RegistryItem(@"Data", "DataSource", RegistryValueKind.String, "Seikyu.SD19");
    }

    /// <summary>
    /// 請求20.0 のレジストリ項目(HKEY_CURRENT_USER\Software\Obtato\Seikyu\20.0 からのパス、名前、値の種類、初期値)。
    /// 真偽値は DWord の 1/0 で保存されています。
    /// 前の版から変わるのはデータファイル名だけです。
    /// </summary>
    internal class RegistryItemType20 : RegistryItemType19
    {
        /// <summary>データファイル名</summary>
        internal static new readonly RegistryItem DataDataSource = new RegistryItem(@"Data", "DataSource", RegistryValueKind.String, "Seikyu.SD20");
    }

    /// <summary>
    /// 請求21.0 のレジストリ項目(HKEY_CURRENT_USER\Software\Obtato\Seikyu\21.0 からのパス、名前、値の種類、初期値)。
    /// 真偽値は DWord の 1/0 で保存されています。
    /// 前の版から変わるのはデータファイル名だけです。
    /// </summary>
    internal class RegistryItemType21 : RegistryItemType20
    {
        /// <summary>データファイル名</summary>
        internal static new readonly RegistryItem DataDataSource = new RegistryItem(@"Data", "DataSource", RegistryValueKind.String, "Seikyu.SD21");
    }

    /// <summary>
    /// 請求22.0 のレジストリ項目(HKEY_CURRENT_USER\Software\Obtato\Seikyu\22.0 からのパス、名前、値の種類、初期値)。
    /// 真偽値は DWord の 1/0 で保存されています。
    /// 前の版から変わるのはデータファイル名だけです。
    /// </summary>
    internal class RegistryItemType22 : RegistryItemType21
    {
        /// <summary>データファイル名</summary>
        internal static new readonly RegistryItem DataDataSource = new RegistryItem(@"Data", "DataSource", RegistryValueKind.String, "Seikyu.SD22");
    }
}
