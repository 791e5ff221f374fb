/*
 * Starts the support helper executable with no arguments.
 */
namespace Obtato.Seikyu.BizLogic.Data.ServiceAgent
{
    /// <summary>
    /// サポートヘルパー(YmSupportHelper.exe)を起動するサービス。It is not waited for.
    /// </summary>
    public class SupportHelperService : ISupportHelperService
    {
        private const string SUPPORT_HELPER_EXE = "YmSupportHelper.exe";

        public void Start()
        {
            ProgramModule.Run(SUPPORT_HELPER_EXE, string.Empty, false);
        }
    }
}
