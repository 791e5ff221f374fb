/*
 * Starts the shared settings program with the /PrefUI switch, the quoted help file and the help
 * topic number, formatted in invariant culture.
 */
using System.Globalization;

namespace Obtato.Seikyu.BizLogic.Data.ServiceAgent
{
    /// <summary>
    /// 製品共通の設定画面(YmCenter.exe)を起動するサービス。
    /// </summary>
    public class CenterService : ICenterService
    {
        private const string CENTER_EXE = "YmCenter.exe";

        public void LaunchPrefUI(string helpFile, int helpTopicId)
        {
            ProgramModule.Run(CENTER_EXE, "/PrefUI " + ProgramModule.Quote(helpFile) + " " + helpTopicId.ToString(CultureInfo.InvariantCulture), true);
        }
    }
}
