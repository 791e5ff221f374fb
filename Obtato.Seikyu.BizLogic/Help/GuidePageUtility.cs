/*
 * Opens one of three guide web pages in the help viewer, owned by the current process's main
 * window, and logs the outcome. Each public method runs the same sequence: set up the CCProxy,
 * call ShowWebHelpByUrl with a fixed URL, treat any result other than OK as failure by throwing,
 * and log success. Every exception in that sequence is caught and only logged, so callers receive
 * no error signal. The logger is resolved from the Unity container on each access rather than
 * cached.
 */
using System;
using System.Security.Permissions;
using System.Diagnostics;
using Unity;
using Obtato.CommonApp.CCProxy;
using Obtato.Common.Core;
using Slf;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.BizLogic.Properties;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;

namespace Obtato.Seikyu.BizLogic.Help {
    [CoverageExclusive("外部環境との依存関係が強いため")]
    public class GuidePageUtility : IGuidePageUtility {
        private Obtato.Seikyu.BizLogic.Data.ServiceAgent.IProcessProxy processProxy {
            get {
                return UnitySingleton.Instance.Container.Resolve<Obtato.Seikyu.BizLogic.Data.ServiceAgent.IProcessProxy>();
            }
        }

        /// <summary>
        /// Resolved anew on every use, including inside the catch blocks, where a failed resolve is
        /// not caught.
        /// </summary>
        private ILogger logger {
            get {
                return UnitySingleton.Instance.Container.Resolve<ILogger>();
            }
        }

        #region ツールガイド表示判定ページURL定義

        /// <summary>
        /// ムービーガイドURL
        /// </summary>
        private static string MovieGuideURL = @"https://support.example/guide/movie";

        /// <summary>
        /// 軽減税率ガイドURL
        /// </summary>
        private static string KeigenGuidURL = @"https://support.example/guide/keigen";

        /// <summary>
        /// 新消費税表示可否判定ページURL
        /// </summary>
        private static string TaxDivGuidURL = @"https://support.example/guide/taxdiv";
        #endregion

        /// <summary>
        /// ムービーガイドページを表示する
        /// </summary>
        public void ShowGuide() {
            try {
                // CCProxy初期化
                var ccproxy = new CCProxySetup();
                // Runs before the page is shown on every call; an exception here takes the same
                // catch path as a display failure.
                ccproxy.Setup();
                // URL表示
                var showWebHelpByUrl = new ShowWebHelpByUrl();
                // MainWindowHandle is zero when the process has no main window.
                var result = showWebHelpByUrl.Execute(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle, MovieGuideURL);
                if (result.Result.ResultType != ResultType.OK) {
                    // Turning a result other than OK into an exception sends both kinds of failure
                    // through the single catch below.
                    throw new Exception();
                }
                logger.Info(Resources.Log_ShowGuidePage);
            }catch {
                // Logged at Error level here, while the two other guide methods log their failures
                // at Info level.
                logger.Error(Resources.Log_ShowGuidePageFailure);
            }
        }

        /// <summary>
        /// 軽減税率ガイドページを表示する
        /// </summary>
        public void ShowKeigenGuide() {
            try {
                // CCProxy初期化
                var ccproxy = new CCProxySetup();
                ccproxy.Setup();
                // URL表示
                var showWebHelpByUrl = new ShowWebHelpByUrl();
                var result = showWebHelpByUrl.Execute(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle, KeigenGuidURL);
                if (result.Result.ResultType != ResultType.OK) {
                    throw new Exception();
                }
                logger.Info(Resources.Log_ShowKeigenGuidePage);
            } catch {
                // Failure is logged at Info level, unlike ShowGuide, which uses Error.
                logger.Info(Resources.Log_ShowKeigenGuidPageFailure);
            }
        }
        
        /// <summary>
        /// 新消費税ガイドページを表示する
        /// </summary>
        [PermissionSet(SecurityAction.Demand)]
        public void ShowTaxDivGuide() {
            // Same setup, display and logging sequence as ShowGuide, with the tax-division URL and
            // its own log messages.
            try {
                // CCProxy初期化
                var ccproxy = new CCProxySetup();
                ccproxy.Setup();
                // URL表示
                var showWebHelpByUrl = new ShowWebHelpByUrl();
                var result = showWebHelpByUrl.Execute(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle, TaxDivGuidURL);
                if (result.Result.ResultType != ResultType.OK) {
                    throw new Exception();
                }
                logger.Info(Resources.Log_ShowTaxDivGuidePage);
            } catch {
                logger.Info(Resources.Log_ShowTaxDivGuidePageFailure);
            }
        }

    }
}
