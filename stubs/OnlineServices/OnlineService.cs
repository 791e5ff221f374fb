// Stand-in for the maker's online services behind IOnlineService (licence authentication, updates,
// user registration and version information through the startup proxy YmStartupProxy.dll and the
// maker's servers), which are not served.
// The licence check stays in force: StartAuthProcess ALWAYS refuses. There is no key, no setting
// and no switch that makes it pass.
using System.Diagnostics;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;
using Slf;
using Unity;

namespace Obtato.Seikyu.OnlineServices
{
    /// <summary>
    /// The online services stand-in: authentication is refused, the server-bound functions throw
    /// NotSupportedException (their callers show their own error), and OpenUrl opens the page in the
    /// browser.
    /// </summary>
    public class OnlineService : IOnlineService
    {
        private const string NOT_AVAILABLE = "オンラインサービスは利用できません。";

        [Dependency]
        public ILogger Logger { get; set; }

        /// <summary> プログラムのパス(起動プロキシの初期化で渡されたもの) </summary>
        public string ExeName { get; private set; }

        public void InitializeStartupProxy(string exeName)
        {
            this.ExeName = exeName;
        }

        /// <summary> Always refuses: the licence cannot be authenticated without the maker's server. </summary>
        public void StartAuthProcess(string commandLine)
        {
            this.Logger.Error("ライセンス認証ができませんでした。");
            throw new InvalidLicenseAuthException("ライセンス認証ができませんでした。");
        }

        public void StartAutoUpdateProcess()
        {
            throw new System.NotSupportedException(NOT_AVAILABLE);
        }

        public void StartUserUpdateProcess()
        {
            throw new System.NotSupportedException(NOT_AVAILABLE);
        }

        public void UserRegistrationAndChange()
        {
            throw new System.NotSupportedException(NOT_AVAILABLE);
        }

        public void LaunchVersionInfo()
        {
            throw new System.NotSupportedException(NOT_AVAILABLE);
        }

        public void OpenUrl(string url)
        {
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }
    }
}
