/*
 * Keeps a count for detail views and turns it into a label. DisplayText formats SelectedCount with
 * the plain-count pattern when IsAllCount is true and with the selected-count pattern otherwise.
 * DisplayText has no backing field, so changes to the count or the flag raise a notice for
 * DisplayText instead of for themselves. IsCountView is a separate flag with its own notice.
 */
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.ViewModels;

namespace Obtato.Seikyu.Presentation.List
{
	/// <summary>
	/// 詳細表示ビューに対応するビューモデル基底クラス
	/// </summary>
    public abstract class DetailViewModelBase : ViewModelBaseEX
    {
		#region 定数

		/// <summary>
		/// 選択一覧の件数表示テキスト
		/// </summary>
		private const string SELECTED_COUNT_TEXT = "{0}個の項目を選択";

		/// <summary>
		/// 一覧の件数表示テキスト
		/// </summary>
		private const string COUNT_TEXT = "{0}個の項目";

		#endregion

		#region フィールド

		/// <summary>
		/// 選択一覧の件数
		/// </summary>
		private int _selectedCount;

		/// <summary>
		/// 全件数フラグ
		/// </summary>
		private bool _isAllCount;

		/// <summary>
		/// 件数表示の有効フラグ
		/// </summary>
		private bool _isCountView;

		#endregion

		#region プロパティ

		/// <summary>
		/// 選択一覧の件数
		/// </summary>
		public int SelectedCount
		{
			get { return _selectedCount; }

			set
			{
				// Comparing through the getter means that setting the same count again raises no
				// notice.
				if (SelectedCount == value)
				{
					return;
				}

				_selectedCount = value;
				// Only DisplayText is announced; a binding to SelectedCount itself receives no
				// notice.
				NotifyPropertyChanged(_displayTextChangedEventArgs);
			}
		}

		/// <summary>
		/// 選択一覧の件数表示テキスト
		/// </summary>
		public string DisplayText
		{
			// With SelectedCount 3, IsAllCount true gives "3個の項目" and false gives "3個の項目を選択".
			get 
			{
				if (this.IsAllCount)
				{
					return string.Format(COUNT_TEXT, this.SelectedCount);
				}
				else
				{
					return string.Format(SELECTED_COUNT_TEXT, this.SelectedCount);
				}
			}
		}

		/// <summary>
		/// 全件数フラグ
		/// </summary>
		public bool IsAllCount
		{
			get { return _isAllCount; }

			set 
			{
				if (IsAllCount == value)
				{
					return;
				}

				_isAllCount = value;
				// The flag only changes which pattern is used, so DisplayText is the property
				// announced.
				NotifyPropertyChanged(_displayTextChangedEventArgs);
			}
		}

		/// <summary>
		/// 件数表示の有効フラグ
		/// </summary>
		public bool IsCountView
		{
			get { return _isCountView; }

			set
			{
				if (IsCountView == value)
				{
					return;
				}

				_isCountView = value;
				// Unlike the count and flag, this property announces itself.
				NotifyPropertyChanged(_isCountViewChangedEventArgs);
			}
		}

		#endregion

		#region フィールド

		/// <summary>
		/// 表示件数の変更の通知に用いるイベント引数
		/// </summary>
		private static System.ComponentModel.PropertyChangedEventArgs _displayTextChangedEventArgs
			= ObservableHelper.CreateArgs<DetailViewModelBase>(x => x.DisplayText);

		/// <summary>
		/// 件数表示の有効設定の変更の通知に用いるイベント引数
		/// </summary>
		private static System.ComponentModel.PropertyChangedEventArgs _isCountViewChangedEventArgs
			= ObservableHelper.CreateArgs<DetailViewModelBase>(x => x.IsCountView);

		#endregion

	}
}
