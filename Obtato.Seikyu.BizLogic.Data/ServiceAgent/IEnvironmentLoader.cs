namespace Obtato.Seikyu.BizLogic.Data.ServiceAgent
{
    /// <summary>
    /// 環境値(カレントのデータ、作業フォルダー)を読み込む。
    /// </summary>
    public interface IEnvironmentLoader
    {
        /// <summary> カレントのデータ(データファイル名) </summary>
        string CurrentRootDirectory { get; }

        /// <summary> 設定で指定された作業フォルダー </summary>
        string SettingWorkDirectory { get; }
    }
}
