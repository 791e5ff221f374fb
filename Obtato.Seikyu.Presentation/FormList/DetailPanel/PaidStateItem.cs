/*
 * Pairs a display name with a PaidState value so that the payment state can be offered as a
 * selectable item in the view.
 */
namespace Obtato.Seikyu.Presentation.FormList.DetailPanel
{
	using System.Windows;

	using Obtato.Seikyu.Model;
	using Obtato.Seikyu.Presentation.ViewModels;

    /// <summary>
    /// 入金状態項目
    /// </summary>
    public class PaidStateItem : ViewModelBaseEX
    {
        /// <summary>
        /// 入金状態を取得します。
        /// </summary>
        public PaidState PaidType { get; private set; }

        /// <summary>
        /// 入金状態項目のインスタンスを初期化します。.
        /// </summary>
        /// <param name="displayName">表示名称</param>
        /// <param name="paidState">入金状態</param>
        public PaidStateItem(string displayName, PaidState paidState)
        {
            // DisplayName comes from ViewModelBaseEX; PaidType can be set only here, so the state
            // stays fixed after construction.
            DisplayName = displayName;
			PaidType = paidState;
        }
    }
}
