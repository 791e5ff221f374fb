namespace Obtato.Seikyu.BizLogic.Data.ServiceAgent
{
    /// <summary>
    /// 郵便番号から住所を引くサービス(郵便番号辞書)。
    /// </summary>
    public interface IZipService
    {
        /// <summary> 郵便番号辞書を読み込む(読み込み済みなら何もしない) </summary>
        void Initialize();

        /// <summary> 郵便番号("123-4567"、"1234567")の住所(都道府県+市区町村+町域) </summary>
        bool TryGetAddress(string zip, out string address);
    }
}
