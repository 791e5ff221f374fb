/*
 * Holds the fixed Guid keys that tie well-known rows to code. StorageID names the CommonStorage
 * rows, each of which holds one whole serialized model or list. TaxID names the default tax type
 * and tax rate type rows that DataBaseSchema writes into new files. These values are stored as row
 * keys in existing data files, so changing one leaves the old row unreachable under the new key.
 */
using System;

namespace Obtato.Seikyu.BizLogic.Data.DataSource
{
    /// <summary>
    /// 共通格納領域 (CommonStorage) の行の ID。設定や入力候補の一覧は、ひとつの行にまとめて保存します。
    /// </summary>
    internal static class StorageID
    {
        /// <summary>
        /// Only the Setting and Statics rows are inserted directly by DataBaseSchema.InsertStorage
        /// when a new file is created.
        /// </summary>
        public static readonly Guid Setting = new Guid("{1B806D39-9C44-4F0F-BE7E-B2DC4789C173}");
        public static readonly Guid RecentlyCreatedForm = new Guid("{FB7CDAC7-5578-4FC2-A59A-CC0FE6730721}");
        public static readonly Guid Statics = new Guid("{16719ED0-B36F-4DC2-BBCC-0F0FEEE1AC5A}");
        public static readonly Guid Favorite = new Guid("{0A05CDBC-37B4-431B-A130-3D7C05C8D25A}");
        public static readonly Guid SalesPerson = new Guid("{C090A0D6-4D9A-4848-9474-BA81BFDD5FEA}");
        public static readonly Guid Abstract = new Guid("{6315E2F3-5749-4400-AAD8-C2E285508310}");
        public static readonly Guid QuoteSubject = new Guid("{5C422FB9-ABD1-4643-9952-1536F74B7784}");
        public static readonly Guid QuoteDeliveryDueDate = new Guid("{01E18BAC-3B7D-46E0-812C-F3E8B9785D72}");
        public static readonly Guid QuoteDealProcesse = new Guid("{3D53DC52-202F-4B68-B358-C07AE3538F85}");
        public static readonly Guid QuoteDeliveryPlace = new Guid("{8A4D9A82-D0C2-4FF1-8D06-27E11290CFE6}");
        public static readonly Guid QuoteExpirationDate = new Guid("{4733BE7F-286D-46C6-ADBD-5F477262E8F4}");
        public static readonly Guid SalesPersonSeal = new Guid("{8221C964-8C1E-4E63-8C4B-FB32A1B48A74}");
        /// <summary>
        /// Each row is found only by its key, so every value must stay unique among the StorageID
        /// entries.
        /// </summary>
        public static readonly Guid CourierFormSetting = new Guid("{B936D35D-8969-4145-B158-518311F81C04}");
    }

    /// <summary>
    /// 税区分、税率区分の決まった ID
    /// </summary>
    internal static class TaxID
    {
        /// <summary>税区分 課税</summary>
        public static readonly Guid TaxTypeKazei = new Guid("{29563EF3-6807-435E-91A8-705A0A82A826}");
        /// <summary>税区分 課税(軽)</summary>
        public static readonly Guid TaxTypeKeigen = new Guid("{aef0e738-d833-45d7-81d5-28354c6793bb}");
        /// <summary>税区分 非課税</summary>
        public static readonly Guid TaxTypeHikazei = new Guid("{67C2F160-6F0C-4C49-871C-E90EE61E5B68}");

        /// <summary>税率区分 非課税</summary>
        public static readonly Guid TaxRateTypeHikazei = new Guid("{CD681F54-079C-4063-9B6C-D37C716DB42A}");
        /// <summary>税率区分 課税 5%</summary>
        public static readonly Guid TaxRateTypeKazei5 = new Guid("{98A7E4E5-4D66-4510-85D4-44776395E45D}");
        /// <summary>税率区分 課税 8%</summary>
        public static readonly Guid TaxRateTypeKazei8 = new Guid("{43C0090A-A138-4466-AEE1-18888093A2C4}");
        /// <summary>税率区分 課税 10%</summary>
        public static readonly Guid TaxRateTypeKazei10 = new Guid("{86211187-0061-4F26-B228-F7C5A9F30345}");
        /// <summary>税率区分 軽減 8%</summary>
        public static readonly Guid TaxRateTypeKeigen8 = new Guid("{FB634668-E4DB-4785-BEC7-1DDD57B5749B}");
    }
}
