/*
 * Wraps one FormHistoryInfo record so the history grid can bind to it. Assigning a different
 * record raises a change notification for Item.
 */
namespace Obtato.Seikyu.Presentation.FormList.History
{
	using Obtato.Seikyu.Model;
	using Obtato.Seikyu.Presentation.Dialog;
	using Obtato.Seikyu.Presentation.ViewModels;

	/// <summary>
	/// 帳票履歴ウィンドウの項目のViewModelです。
	/// </summary>
	public class HistoryItemViewModel : ViewModelBaseEX
	{
		/// <summary>
		/// 帳票履歴項目
		/// </summary>
		public FormHistoryInfo Item
		{
			get
			{
				return _item;
			}
			
			set
			{
				// Assigning the record that is already held raises no notification.
				if (_item != value)
				{
					_item = value;
					this.NotifyPropertyChanged(_itemChangeArgs);
				}
			}
		}

		private FormHistoryInfo _item;
		private static System.ComponentModel.PropertyChangedEventArgs _itemChangeArgs = ObservableHelper.CreateArgs<HistoryItemViewModel>(x => x.Item);

		/// <summary>
		/// 帳票履歴項目の ViewModelのインスタンスを初期化します。
		/// </summary>
		public HistoryItemViewModel()
			: base()
		{
		}
	}
}
