namespace Obtato.Seikyu.BizLogic.Data.ServiceAgent
{
    /// <summary>
    /// オンラインサービス(ライセンス認証、アップデート、ユーザー登録、サポートのページ)のサービス。
    /// </summary>
    public interface IOnlineService
    {
        /// <summary> 起動プロキシ(YmStartupProxy)をプログラムのパスで初期化する </summary>
        void InitializeStartupProxy(string exeName);

        /// <summary> ライセンス認証を行う。認証できなければ InvalidLicenseAuthException。 </summary>
        void StartAuthProcess(string commandLine);

        /// <summary> 終了時の自動アップデートを開始する </summary>
        void StartAutoUpdateProcess();

        /// <summary> ユーザーが選んだアップデートを開始する </summary>
        void StartUserUpdateProcess();

        /// <summary> ユーザー登録、登録内容の変更を開く </summary>
        void UserRegistrationAndChange();

        /// <summary> バージョン情報を表示する </summary>
        void LaunchVersionInfo();

        /// <summary> サポートのページを開く </summary>
        void OpenUrl(string url);
    }
}
