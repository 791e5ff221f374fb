using System;

namespace Obtato.Seikyu.Converter.Seikyu18.Data.DataSource
{
    /// <summary>
    /// 共通格納庫(CommonStorage)の固定 ID
    /// </summary>
    internal static class StorageID
    {
		/// <summary>
		/// 設定ストレージ
		/// </summary>
		public static readonly Guid Setting = new Guid("{1B806D39-9C44-4F0F-BE7E-B2DC4789C173}");
	    	/// <summary>
		/// 最近開かれたファイルストレージ
		/// </summary>
		public static readonly Guid RecentlyCreatedForm = new Guid("{FB7CDAC7-5578-4FC2-A59A-CC0FE6730721}");
		/// <summary>
		/// 各種統計ストレージ
		/// </summary>
		public static readonly Guid Statics = new Guid("{16719ED0-B36F-4DC2-BBCC-0F0FEEE1AC5A}");
		/// <summary>
		/// お気に入りストレージ
		/// </summary>
		public static readonly Guid Favorite = new Guid("{0A05CDBC-37B4-431B-A130-3D7C05C8D25A}");

		/// <summary>
		/// 営業担当者ストレージ
		/// </summary>
		public static readonly Guid SalesPerson = new Guid("{C090A0D6-4D9A-4848-9474-BA81BFDD5FEA}");
		/// <summary>
		/// （見積書の）概要ストレージ
		/// </summary>
		public static readonly Guid Abstract = new Guid("{6315E2F3-5749-4400-AAD8-C2E285508310}");
		/// <summary>
		/// （見積書の）見積件名ストレージ
		/// </summary>
		public static readonly Guid QuoteSubject = new Guid("{5C422FB9-ABD1-4643-9952-1536F74B7784}");
		/// <summary>
		/// （見積書の）納入期限ストレージ
		/// </summary>
		public static readonly Guid QuoteDeliveryDueDate = new Guid("{01E18BAC-3B7D-46E0-812C-F3E8B9785D72}");
		/// <summary>
		/// （見積書の）取引方法ストレージ
		/// </summary>
		public static readonly Guid QuoteDealProcesse = new Guid("{3D53DC52-202F-4B68-B358-C07AE3538F85}");
		/// <summary>
		/// （見積書の）納入場所ストレージ
		/// </summary>
		public static readonly Guid QuoteDeliveryPlace = new Guid("{8A4D9A82-D0C2-4FF1-8D06-27E11290CFE6}");
		/// <summary>
		/// （見積書の）有効期限ストレージ
		/// </summary>
		public static readonly Guid QuoteExpirationDate = new Guid("{4733BE7F-286D-46C6-ADBD-5F477262E8F4}");
		/// <summary>
		/// （見積書の）売上げ担当者ページの印影ストレージ
		/// </summary>
		public static readonly Guid SalesPersonSeal = new Guid("{8221C964-8C1E-4E63-8C4B-FB32A1B48A74}");

	}
}
