/*
 * Pairs a display name with a PrintState value so that the print state can be offered as a
 * selectable item in the view.
 */
namespace Obtato.Seikyu.Presentation.FormList.DetailPanel
{
	using System.Windows;

	using Obtato.Seikyu.Model;
	using Obtato.Seikyu.Presentation.ViewModels;

    /// <summary>
    /// 印刷状態項目
    /// </summary>
    public class PrintStateItem : ViewModelBaseEX
    {
        /// <summary>
        /// 印刷状態を取得します。
        /// </summary>
        public PrintState PrintType { get; private set; }

        /// <summary>
        /// 印刷状態項目のインスタンスを初期化します。.
        /// </summary>
        /// <param name="displayName">表示名称</param>
        /// <param name="printState">印刷状態</param>
        public PrintStateItem(string displayName, PrintState printState)
        {
            // DisplayName comes from ViewModelBaseEX; PrintType can be set only here, so the state
            // stays fixed after construction.
            DisplayName = displayName;
			PrintType = printState;
        }
    }
}
