using System.Net;

namespace Obtato.CommonApp.CCProxy
{
    /// <summary>
    /// Web ヘルプなどの通信で使うプロキシを設定する。
    /// </summary>
    public class CCProxySetup
    {
        /// <summary>
        /// 以後の通信が OS (Internet オプション) のプロキシ設定を、ログオン中のユーザーの資格情報で使うようにする。
        /// </summary>
        public void Setup()
        {
            var proxy = WebRequest.GetSystemWebProxy();
            proxy.Credentials = CredentialCache.DefaultCredentials;
            WebRequest.DefaultWebProxy = proxy;
        }
    }
}
