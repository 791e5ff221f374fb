namespace Obtato.Seikyu.Model
{
    /// <summary>
    /// 実行環境の値。ElvevioEnvironment が Initialize でコンテナから取り出して使う。
    /// </summary>
    public interface IEnvironmentImpl
    {
        /// <summary>作業ディレクトリ</summary>
        string SeikyuWorkDirectory { get; }

        /// <summary>現在のバージョン(メジャー.マイナー)</summary>
        string Version { get; }
    }
}
