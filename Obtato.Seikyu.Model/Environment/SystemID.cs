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

        // お気に入り検索の ID は古い版 (請求18・20) と同じ。コンバートしたデータのお気に入り検索とメニューはこの ID のまま引き継がれる。

        /// <summary>お気に入り検索「見積書の一覧」</summary>
        public static readonly Guid FavoriteIDViewQuote = new Guid("862e09eb-5fee-4561-ad68-e40a837a2690");

        /// <summary>お気に入り検索「納品書・請求書の一覧」</summary>
        public static readonly Guid FavoriteIDViewDeliveryInvoice = new Guid("d103cca8-2d1f-4b9d-9bc0-53828e002f8d");

        /// <summary>お気に入り検索「領収証の一覧」</summary>
        public static readonly Guid FavoriteIDViewReciept = new Guid("3d4b181f-6dd3-4379-9fac-04265adda1df");

        /// <summary>画像が読めないときに表示する画像</summary>
        public static readonly Guid ImageIDError = new Guid("{D8132FE6-C9A3-45B3-ADEC-8C91EB3D4255}");
    }
}
