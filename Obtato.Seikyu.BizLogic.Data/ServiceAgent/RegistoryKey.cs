/*
 * Declares, as static definitions, every registry value the application reads or writes, each with
 * its key path, value name and default. The base class keeps the default as a delegate, so
 * defaults such as folders under the work directory are worked out only when Default is read. The
 * generic subclass turns a typed constant or factory into that delegate and casts the result back
 * to T. A registry service joins its own root key with HasPath, Path and Name to reach each value.
 * The definitions are grouped by the hive and service that read them.
 */
using System;
using Obtato.Seikyu.Model;

namespace Obtato.Seikyu.BizLogic.Data.ServiceAgent
{
    /// <summary>
    /// レジストリ値の定義(キーのパス、値の名前、既定値)。
    /// Path is relative to the root key of the registry service that reads it (see
    /// RegistoryService); a key without a path lies directly under that root. The kind of value
    /// stored follows the type of Default: int and bool as DWord (bool as 1/0), byte[] as Binary,
    /// anything else as String.
    /// </summary>
    public class RegistoryKey
    {
        /// <summary>
        /// Called anew on every read of Default, so a factory default follows the environment as it
        /// is at that moment, not as it was at type initialisation.
        /// </summary>
        private readonly Func<object> _default;

        /// <summary>
        /// Protected, so every definition goes through RegistoryKey&lt;T&gt;, which fixes the type
        /// of the default; path may be null or empty for a value directly under the root key.
        /// </summary>
        protected RegistoryKey(string path, string name, Func<object> defaultValue)
        {
            this.Path = path;
            this.Name = name;
            this._default = defaultValue;
        }

        /// <summary> ルートキーからのパス(null はルートキー直下) </summary>
        public string Path { get; private set; }

        /// <summary> 値の名前 </summary>
        public string Name { get; private set; }

        /// <summary> パスを持つかどうか </summary>
        public bool HasPath
        {
            // Null and empty are treated alike, so both place the value directly under the root;
            // SeikyuOldVersionRegistryService appends a backslash and Path only when this is true.
            get { return !string.IsNullOrEmpty(this.Path); }
        }

        /// <summary> 既定値(初期化で書き込む値、読み込みに失敗したときの値) </summary>
        public object Default
        {
            // Runs the delegate on every read; for a constant default the same captured object
            // comes back, so changing a returned array would change the default for every later
            // read.
            get { return this._default(); }
        }

        // The folders under the work directory are read when asked for, because the work
        // directory is known only once the model's environment is set up.
        private static string WorkDirectory(string subFolder)
        {
            // Example: with a work directory of C:\Work and subFolder "Backup", the result is
            // C:\Work\Backup.
            return System.IO.Path.Combine(ElvevioEnvironment.SeikyuWorkDirectory, subFolder);
        }

        #region Setting (HKCU)

        /// <summary>
        /// The Setting flags all default to off, so backups stay disabled and the IME options unset
        /// until the user turns them on.
        /// </summary>
        public static readonly RegistoryKey<bool> SettingIME = new RegistoryKey<bool>("Setting", "IME", false);
        public static readonly RegistoryKey<bool> SettingIMERoman = new RegistoryKey<bool>("Setting", "IMERoman", false);
        public static readonly RegistoryKey<bool> SettingBackup = new RegistoryKey<bool>("Setting", "Backup", false);
        /// <summary>
        /// Defaults to the Backup folder under the work directory, computed each time Default is
        /// read.
        /// </summary>
        public static readonly RegistoryKey<string> SettingBackupDirectory = new RegistoryKey<string>("Setting", "BackupDirectory", () => WorkDirectory("Backup"));
        /// <summary>
        /// Kept apart from SettingBackup; each flag is read and written as its own DWord value.
        /// </summary>
        public static readonly RegistoryKey<bool> SettingBackupToDBS = new RegistoryKey<bool>("Setting", "BackupToDBS", false);

        #endregion

        #region State (HKCU)

        /// <summary>
        /// Panel visibility flags: the detail panels start shown and the search panels start
        /// hidden.
        /// </summary>
        public static readonly RegistoryKey<bool> StateShowProductDetail = new RegistoryKey<bool>("State", "ShowProductDetail", true);
        public static readonly RegistoryKey<bool> StateShowProductSearch = new RegistoryKey<bool>("State", "ShowProductSearch", false);
        public static readonly RegistoryKey<bool> StateShowCustomerSearch = new RegistoryKey<bool>("State", "ShowCustomerSearch", false);
        public static readonly RegistoryKey<bool> StateShowCustomerDetail = new RegistoryKey<bool>("State", "ShowCustomerDetail", true);
        /// <summary> 帳票一覧の表示形式: "Detail"(一覧表)、それ以外は内容表示 </summary>
        public static readonly RegistoryKey<string> StateShowFormListDisplayType = new RegistoryKey<string>("State", "ShowFormListDisplayType", "Contents");
        /// <summary>
        /// Like the other bool definitions, stored as a DWord of 1 or 0.
        /// </summary>
        public static readonly RegistoryKey<bool> StateShowFormDetail = new RegistoryKey<bool>("State", "ShowFormDetail", true);
        /// <summary> 帳票一覧の並び順(FormOrder の名前) </summary>
        public static readonly RegistoryKey<string> StateFormOrder = new RegistoryKey<string>("State", "FormOrder", "DateCreated");
        /// <summary> 得意先入力候補の並び順("Frecency"、"Code"、"Name") </summary>
        public static readonly RegistoryKey<string> StateCustomerOrder = new RegistoryKey<string>("State", "CustomerOrder", "Frecency");
        /// <summary> 商品入力候補の並び順("Frecency"、"Code"、"Name") </summary>
        public static readonly RegistoryKey<string> StateProductOrder = new RegistoryKey<string>("State", "ProductOrder", "Frecency");
        /// <summary>
        /// Display and snapping options; all three default to true.
        /// </summary>
        public static readonly RegistoryKey<bool> StateShowFrameOption = new RegistoryKey<bool>("State", "ShowFrameOption", true);
        public static readonly RegistoryKey<bool> StateShowGridLine = new RegistoryKey<bool>("State", "ShowGridLine", true);
        public static readonly RegistoryKey<bool> StateSnapGridLine = new RegistoryKey<bool>("State", "SnapGridLine", true);
        /// <summary>
        /// An empty string default, unlike StateExchangePath, which falls back to a folder under
        /// the work directory.
        /// </summary>
        public static readonly RegistoryKey<string> StateCsvImportDirectory = new RegistoryKey<string>("State", "CsvImportDirectory", string.Empty);
        /// <summary> CSV、レイアウトファイルの入出力フォルダー </summary>
        public static readonly RegistoryKey<string> StateExchangePath = new RegistoryKey<string>("State", "ExchangePath", () => WorkDirectory("Exchange"));
        /// <summary>
        /// Defaults to true, so every layout is listed until the user changes it.
        /// </summary>
        public static readonly RegistoryKey<bool> StateShowAllLayout = new RegistoryKey<bool>("State", "ShowAllLayout", true);

        /// <summary> 詳細パネルの高さ(0 は既定の高さ) </summary>
        public static readonly RegistoryKey<int> StateDetailPanelHeightCustomer = new RegistoryKey<int>(@"State\DetailPanelHeight", "Customer", 0);
        /// <summary>
        /// Shares the State\DetailPanelHeight subkey with the customer and form heights, one int
        /// value per list, each 0 until saved.
        /// </summary>
        public static readonly RegistoryKey<int> StateDetailPanelHeightProduct = new RegistoryKey<int>(@"State\DetailPanelHeight", "Product", 0);
        public static readonly RegistoryKey<int> StateDetailPanelHeightForm = new RegistoryKey<int>(@"State\DetailPanelHeight", "Form", 0);

        // 帳票テンプレート一覧
        public static readonly RegistoryKey<bool> StateFormTemplateColumnShowCustomerName = new RegistoryKey<bool>(@"State\FormTemplateColumn", "ShowCustomerName", true);
        /// <summary>
        /// Each list's column flags share one subkey under State, and every column starts shown.
        /// </summary>
        public static readonly RegistoryKey<bool> StateFormTemplateColumnShowContactPerson = new RegistoryKey<bool>(@"State\FormTemplateColumn", "ShowContactPerson", true);
        public static readonly RegistoryKey<bool> StateFormTemplateColumnShowFormType = new RegistoryKey<bool>(@"State\FormTemplateColumn", "ShowFormType", true);
        public static readonly RegistoryKey<bool> StateFormTemplateColumnShowTotal = new RegistoryKey<bool>(@"State\FormTemplateColumn", "ShowTotal", true);
        public static readonly RegistoryKey<bool> StateFormTemplateColumnShowDateUpdated = new RegistoryKey<bool>(@"State\FormTemplateColumn", "ShowDateUpdated", true);
        public static readonly RegistoryKey<bool> StateFormTemplateColumnShowDateCreated = new RegistoryKey<bool>(@"State\FormTemplateColumn", "ShowDateCreated", true);

        // お気に入り検索一覧
        public static readonly RegistoryKey<bool> StateFavoriteSearchColumnShowSearchCriteria = new RegistoryKey<bool>(@"State\FavoriteSearchColumn", "ShowSearchCriteria", true);
        /// <summary>
        /// Same Show-prefixed naming as the other column subkeys, so only the subkey tells the
        /// lists apart.
        /// </summary>
        public static readonly RegistoryKey<bool> StateFavoriteSearchColumnShowDateUpdated = new RegistoryKey<bool>(@"State\FavoriteSearchColumn", "ShowDateUpdated", true);
        public static readonly RegistoryKey<bool> StateFavoriteSearchColumnShowDateCreated = new RegistoryKey<bool>(@"State\FavoriteSearchColumn", "ShowDateCreated", true);

        // 商品一覧
        public static readonly RegistoryKey<bool> StateProductColumnShowProductNameKana = new RegistoryKey<bool>(@"State\ProductColumn", "ShowProductNameKana", true);
        /// <summary>
        /// Product list columns, all shown by default; the value names repeat across lists and stay
        /// apart only through their subkey.
        /// </summary>
        public static readonly RegistoryKey<bool> StateProductColumnShowUnit = new RegistoryKey<bool>(@"State\ProductColumn", "ShowUnit", true);
        public static readonly RegistoryKey<bool> StateProductColumnShowEachWithTax = new RegistoryKey<bool>(@"State\ProductColumn", "ShowEachWithTax", true);
        public static readonly RegistoryKey<bool> StateProductColumnShowEachWithoutTax = new RegistoryKey<bool>(@"State\ProductColumn", "ShowEachWithoutTax", true);
        public static readonly RegistoryKey<bool> StateProductColumnShowRating = new RegistoryKey<bool>(@"State\ProductColumn", "ShowRating", true);
        public static readonly RegistoryKey<bool> StateProductColumnShowTaxClass = new RegistoryKey<bool>(@"State\ProductColumn", "ShowTaxClass", true);
        public static readonly RegistoryKey<bool> StateProductColumnShowMemo = new RegistoryKey<bool>(@"State\ProductColumn", "ShowMemo", true);
        public static readonly RegistoryKey<bool> StateProductColumnShowDateUpdated = new RegistoryKey<bool>(@"State\ProductColumn", "ShowDateUpdated", true);
        public static readonly RegistoryKey<bool> StateProductColumnShowDateCreated = new RegistoryKey<bool>(@"State\ProductColumn", "ShowDateCreated", true);

        // 得意先一覧
        public static readonly RegistoryKey<bool> StateCustomerColumnShowCustomerNameKana = new RegistoryKey<bool>(@"State\CustomerColumn", "ShowCustomerNameKana", true);
        /// <summary>
        /// Customer list columns under State\CustomerColumn; all default to true.
        /// </summary>
        public static readonly RegistoryKey<bool> StateCustomerColumnShowZip = new RegistoryKey<bool>(@"State\CustomerColumn", "ShowZip", true);
        public static readonly RegistoryKey<bool> StateCustomerColumnShowAddress1 = new RegistoryKey<bool>(@"State\CustomerColumn", "ShowAddress1", true);
        public static readonly RegistoryKey<bool> StateCustomerColumnShowAddress2 = new RegistoryKey<bool>(@"State\CustomerColumn", "ShowAddress2", true);
        public static readonly RegistoryKey<bool> StateCustomerColumnShowTel = new RegistoryKey<bool>(@"State\CustomerColumn", "ShowTel", true);
        public static readonly RegistoryKey<bool> StateCustomerColumnShowFax = new RegistoryKey<bool>(@"State\CustomerColumn", "ShowFax", true);
        public static readonly RegistoryKey<bool> StateCustomerColumnShowPosition = new RegistoryKey<bool>(@"State\CustomerColumn", "ShowPosition", true);
        public static readonly RegistoryKey<bool> StateCustomerColumnShowDepartment = new RegistoryKey<bool>(@"State\CustomerColumn", "ShowDepartment", true);
        public static readonly RegistoryKey<bool> StateCustomerColumnShowContactPerson = new RegistoryKey<bool>(@"State\CustomerColumn", "ShowContactPerson", true);
        public static readonly RegistoryKey<bool> StateCustomerColumnShowTitle = new RegistoryKey<bool>(@"State\CustomerColumn", "ShowTitle", true);
        public static readonly RegistoryKey<bool> StateCustomerColumnShowRating = new RegistoryKey<bool>(@"State\CustomerColumn", "ShowRating", true);
        public static readonly RegistoryKey<bool> StateCustomerColumnShowMemo = new RegistoryKey<bool>(@"State\CustomerColumn", "ShowMemo", true);
        public static readonly RegistoryKey<bool> StateCustomerColumnShowDateUpdated = new RegistoryKey<bool>(@"State\CustomerColumn", "ShowDateUpdated", true);
        public static readonly RegistoryKey<bool> StateCustomerColumnShowDateCreated = new RegistoryKey<bool>(@"State\CustomerColumn", "ShowDateCreated", true);

        // 履歴情報
        public static readonly RegistoryKey<bool> StateFormHistoryShowCustomer = new RegistoryKey<bool>(@"State\FormHistory", "ShowCustomer", true);
        /// <summary>
        /// History columns under State\FormHistory, all shown by default.
        /// </summary>
        public static readonly RegistoryKey<bool> StateFormHistoryShowFormDate = new RegistoryKey<bool>(@"State\FormHistory", "ShowFormDate", true);
        public static readonly RegistoryKey<bool> StateFormHistoryShowFormType = new RegistoryKey<bool>(@"State\FormHistory", "ShowFormType", true);
        public static readonly RegistoryKey<bool> StateFormHistoryShowFormNo = new RegistoryKey<bool>(@"State\FormHistory", "ShowFormNo", true);
        public static readonly RegistoryKey<bool> StateFormHistoryShowTotal = new RegistoryKey<bool>(@"State\FormHistory", "ShowTotal", true);

        // 帳票一覧
        public static readonly RegistoryKey<bool> StateFormListColumnShowCustomerName = new RegistoryKey<bool>(@"State\FormListColumn", "ShowCustomerName", true);
        /// <summary>
        /// Form list columns under State\FormListColumn; every one starts shown.
        /// </summary>
        public static readonly RegistoryKey<bool> StateFormListColumnShowContactPerson = new RegistoryKey<bool>(@"State\FormListColumn", "ShowContactPerson", true);
        public static readonly RegistoryKey<bool> StateFormListColumnShowFormDate = new RegistoryKey<bool>(@"State\FormListColumn", "ShowFormDate", true);
        public static readonly RegistoryKey<bool> StateFormListColumnShowFormNo = new RegistoryKey<bool>(@"State\FormListColumn", "ShowFormNo", true);
        public static readonly RegistoryKey<bool> StateFormListColumnShowTotal = new RegistoryKey<bool>(@"State\FormListColumn", "ShowTotal", true);
        public static readonly RegistoryKey<bool> StateFormListColumnShowFormType = new RegistoryKey<bool>(@"State\FormListColumn", "ShowFormType", true);
        public static readonly RegistoryKey<bool> StateFormListColumnShowDateUpdated = new RegistoryKey<bool>(@"State\FormListColumn", "ShowDateUpdated", true);
        public static readonly RegistoryKey<bool> StateFormListColumnShowDateCreated = new RegistoryKey<bool>(@"State\FormListColumn", "ShowDateCreated", true);
        public static readonly RegistoryKey<bool> StateFormListColumnShowPrinted = new RegistoryKey<bool>(@"State\FormListColumn", "ShowPrinted", true);
        public static readonly RegistoryKey<bool> StateFormListColumnShowPaid = new RegistoryKey<bool>(@"State\FormListColumn", "ShowPaid", true);
        public static readonly RegistoryKey<bool> StateFormListColumnShowLayoutName = new RegistoryKey<bool>(@"State\FormListColumn", "ShowLayoutName", true);
        public static readonly RegistoryKey<bool> StateFormListColumnShowMemo = new RegistoryKey<bool>(@"State\FormListColumn", "ShowMemo", true);

        // 帳票一覧グループの開閉状態
        public static readonly RegistoryKey<bool> StateFormListGroupExpandedGroupExpandedChohyo = new RegistoryKey<bool>(@"State\FormListGroupExpanded", "GroupExpandedChohyo", true);
        /// <summary>
        /// Group open or closed states under State\FormListGroupExpanded; every group starts
        /// expanded.
        /// </summary>
        public static readonly RegistoryKey<bool> StateFormListGroupExpandedGroupExpandedPrice = new RegistoryKey<bool>(@"State\FormListGroupExpanded", "GroupExpandedPrice", true);
        public static readonly RegistoryKey<bool> StateFormListGroupExpandedGroupExpandedNote = new RegistoryKey<bool>(@"State\FormListGroupExpanded", "GroupExpandedNote", true);
        public static readonly RegistoryKey<bool> StateFormListGroupExpandedGroupExpandedMeisai = new RegistoryKey<bool>(@"State\FormListGroupExpanded", "GroupExpandedMeisai", true);

        #endregion

        #region Window (HKCU)

        // -1 means "not saved": the window takes its own size and position.
        public static readonly RegistoryKey<int> WindowGeneralWindowPosX = new RegistoryKey<int>(@"Window\General", "WindowPosX", -1);
        /// <summary>
        /// Position and size share the Window\General subkey with WindowState, and each defaults to
        /// -1 on its own.
        /// </summary>
        public static readonly RegistoryKey<int> WindowGeneralWindowPosY = new RegistoryKey<int>(@"Window\General", "WindowPosY", -1);
        public static readonly RegistoryKey<int> WindowGeneralWindowHeight = new RegistoryKey<int>(@"Window\General", "WindowHeight", -1);
        public static readonly RegistoryKey<int> WindowGeneralWindowWidth = new RegistoryKey<int>(@"Window\General", "WindowWidth", -1);
        /// <summary> ウィンドウの状態(WindowState の名前で書き込む。既定値は 0 = Normal) </summary>
        public static readonly RegistoryKey<int> WindowGeneralWindowState = new RegistoryKey<int>(@"Window\General", "WindowState", 0);

        #endregion

        #region Data (HKCU)

        /// <summary>
        /// Data location values under the Data subkey; with the defaults, the data file is
        /// Seikyu.SD22 inside the work directory given by DataFolder.
        /// </summary>
        public static readonly RegistoryKey<int> DataKind = new RegistoryKey<int>("Data", "Kind", 0);
        /// <summary> データフォルダー(作業フォルダー) </summary>
        public static readonly RegistoryKey<string> DataFolder = new RegistoryKey<string>("Data", "Folder", () => ElvevioEnvironment.SeikyuWorkDirectory);
        /// <summary> データファイル名(データフォルダー内) </summary>
        public static readonly RegistoryKey<string> DataDataSource = new RegistoryKey<string>("Data", "DataSource", "Seikyu.SD22");

        #endregion

        #region DataRelation (HKCU, "DBS" service)

        /// <summary>
        /// Connection values for the DBS service; each starts as an empty string.
        /// </summary>
        public static readonly RegistoryKey<string> DataRelationObtatoServer = new RegistoryKey<string>("DataRelation", "ObtatoServer", string.Empty);
        public static readonly RegistoryKey<string> DataRelationObtatoProxy = new RegistoryKey<string>("DataRelation", "ObtatoProxy", string.Empty);
        public static readonly RegistoryKey<string> DataRelationObtatoUserId = new RegistoryKey<string>("DataRelation", "ObtatoUserId", string.Empty);
        /// <summary>
        /// Stored as Binary because the default is byte[]; the empty-array default is one instance
        /// returned by every read of Default.
        /// </summary>
        public static readonly RegistoryKey<byte[]> DataRelationDBSPassword = new RegistoryKey<byte[]>("DataRelation", "DBSPassword", new byte[] { });

        #endregion

        #region Installation (HKLM, "HKLM" service; written by the installer)

        /// <summary> テンプレートファイル(Template.SD22)のあるフォルダー </summary>
        public static readonly RegistoryKey<string> TemplatePath = new RegistoryKey<string>(null, "TemplatePath", string.Empty);
        /// <summary> プログラム(exe)のフルパス </summary>
        public static readonly RegistoryKey<string> ExeName = new RegistoryKey<string>(null, "ExeName", string.Empty);

        #endregion

        #region Postcode dictionary (HKLM, "ZipDic" service; written by the dictionary's installer)

        /// <summary> 郵便番号辞書(KEN_ALL.CSV)のあるフォルダー </summary>
        public static readonly RegistoryKey<string> ZipDicDirectory = new RegistoryKey<string>("ZipDic", "Directory", string.Empty);

        #endregion
    }

    /// <summary>
    /// 既定値の型を持つレジストリ値の定義。
    /// </summary>
    public sealed class RegistoryKey<T> : RegistoryKey
    {
        /// <summary>
        /// Wraps a constant in a lambda that returns the captured value; for a reference type every
        /// read gives the same instance.
        /// </summary>
        public RegistoryKey(string path, string name, T defaultValue)
            : base(path, name, () => defaultValue)
        {
        }

        /// <summary>
        /// Wraps a factory, so it runs on every read of Default; for example,
        /// WorkDirectory("Exchange") is worked out each time.
        /// </summary>
        public RegistoryKey(string path, string name, Func<T> defaultValue)
            : base(path, name, () => defaultValue())
        {
        }

        /// <summary> 既定値 </summary>
        public new T Default
        {
            // Hides the object-typed base Default; both constructors only ever produce T, so the
            // cast unboxes or converts without a type mismatch.
            get { return (T)base.Default; }
        }
    }
}
