using System;

namespace Obtato.Seikyu.Model
{
    /// <summary>
    /// システムで用意するデータの ID(データ作成時に同じ ID で登録しておく)
    /// </summary>
    public static class SystemID
    {
        /// <summary>データのバージョンの行</summary>
        public static readonly Guid SeikyuVersionID = new Guid("{18613474-A860-494D-B417-473EFA22DA58}");

        /// <summary>お気に入り検索「見積書の一覧」</summary>
        public static readonly Guid FavoriteIDViewQuote = new Guid("{BA1CC35C-B568-42A2-8885-F013917E21A6}");

        /// <summary>お気に入り検索「納品書・請求書の一覧」</summary>
        public static readonly Guid FavoriteIDViewDeliveryInvoice = new Guid("{AE84DEBE-72D9-4B24-9FDE-AB88B4B19299}");

        /// <summary>お気に入り検索「領収証の一覧」</summary>
        public static readonly Guid FavoriteIDViewReciept = new Guid("{393A0F73-7BE6-4BF7-90AB-5F4AF80FA11B}");

        /// <summary>画像が読めないときに表示する画像</summary>
        public static readonly Guid ImageIDError = new Guid("{D8132FE6-C9A3-45B3-ADEC-8C91EB3D4255}");
    }
}
