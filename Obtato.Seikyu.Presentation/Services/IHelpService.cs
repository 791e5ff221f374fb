/*
 * Contract for opening help at a given HelpTopic.
 */
using Obtato.Seikyu.PresentationCore.Dialog;

namespace Obtato.Seikyu.Presentation
{
    /// <summary>
    /// ヘルプを表示する。
    /// </summary>
    public interface IHelpService
    {
        void ShowHelp(HelpTopic topic);
    }
}
