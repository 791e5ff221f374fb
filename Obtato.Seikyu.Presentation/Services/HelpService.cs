/*
 * Opens the help file named in the resources, taken from the program's base directory, at the page
 * named by the topic's ToString() text plus ".htm", with no owner window.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Obtato.Seikyu.PresentationCore.Dialog;

namespace Obtato.Seikyu.Presentation
{
    /// <summary>
    /// プログラムのフォルダにあるヘルプファイルを、トピックの名前のページで開く。
    /// </summary>
    public class HelpService : IHelpService
    {
        public void ShowHelp(HelpTopic topic)
        {
            var helpFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Properties.Resources.HelpFile);
            Help.ShowHelp(null, helpFile, HelpNavigator.Topic, topic.ToString() + ".htm");
        }
    }
}
