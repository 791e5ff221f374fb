namespace Obtato.Seikyu.Presentation.DataConvert
{
    /// <summary>
    /// 旧バージョンのデータとレジストリの変換を、画面表示付きで行う。
    /// </summary>
    public interface ISeikyuConvert
    {
        /// <summary>データファイルを変換し、変換後のファイルのパスを返す。</summary>
        string DataConvert(string targetpath);

        /// <summary>旧バージョンのレジストリ設定を変換する。</summary>
        void RegistryConvert();
    }
}
