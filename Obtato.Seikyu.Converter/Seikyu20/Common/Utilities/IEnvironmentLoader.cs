namespace Obtato.Seikyu.Converter.Seikyu20.Common.Utilities
{
    /// <summary>
    /// 環境値を読み込みます。
    /// </summary>
    public interface IEnvironmentLoader
    {
        /// <summary>
        /// カレントのデータのディレクトリ
        /// </summary>
        string CurrentRootDirectory { get; }

        /// <summary>
        /// 設定で指定された作業ディレクトリ
        /// </summary>
        string SettingWorkDirectory { get; }
    }
}
