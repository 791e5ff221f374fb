/*
 * Turns a parent list view model's flat list of form items into collapsible groups, one per year
 * and month of a date picked by the sort order, and keeps those groups in step as items are
 * removed, selected or edited. ContentsListViewModel reads its items and shared commands from
 * Parent cast to DetailListViewModel, so Parent must be set before Initialize or
 * BuildDataViewModel runs. BuildDataViewModel walks the items in their given order and starts a
 * new ContentsGroupViewModel whenever the month changes between neighbours. Each group tracks open
 * state, an arrow glyph, a title with its item count, and a check box that selects all of its
 * items. A converter narrows a bound width by 9.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using Obtato.Seikyu.BizLogic;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.FormList.Common;
using Obtato.Seikyu.Presentation.ViewModels;
using Obtato.Seikyu.PresentationCore.Commands;
using System.Linq;
using System.Windows.Data;
using System.Windows.Controls;


namespace Obtato.Seikyu.Presentation.FormList.DetailList
{
	/// <summary>
	/// One month group: its header text joins DisplayName with the item count, and its check box
	/// pushes selection down to every item in ContentsItemCollection.
	/// </summary>
	public class ContentsGroupViewModel : ChildViewModelBase
	{
		#region  Field

		private Boolean _isOpen;
		private readonly static PropertyChangedEventArgs _isOpenChangeArgs = ObservableHelper.
			CreateArgs<ContentsGroupViewModel>( x => x.IsOpen );

		private Boolean _isChecked;
		private PropertyChangedEventArgs _isCheckedChangeArgs = ObservableHelper.
			CreateArgs<ContentsGroupViewModel>( x => x.IsChecked );

		private String _arrowMark;
		private readonly static PropertyChangedEventArgs _arrowMarkChangeArgs = ObservableHelper.
			CreateArgs<ContentsGroupViewModel>( x => x.ArrowMark );

		private String _groupName;
		private readonly static PropertyChangedEventArgs _groupNameChangeArgs = ObservableHelper.
			CreateArgs<ContentsGroupViewModel>( x => x.GroupName );

		private ObservableCollection<FormListItemViewModel> _contentsItemCollection;
		private readonly static PropertyChangedEventArgs _contrntsItemCollectionChangeArgs = ObservableHelper.
			CreateArgs<ContentsGroupViewModel>( x => x.ContentsItemCollection );

		/// <summary>
		/// Created on the first read of EndEditModeCommand and cached after that.
		/// </summary>
		private SimpleCommand<object, object> _endEditModeCommand;
		#endregion

		#region  Public Method

		public ContentsGroupViewModel()
		{
			// _isOpen starts false, so this counts as a change: the setter raises the notification
			// and calls SetArrow, so ArrowMark begins as "▲" instead of null.
			IsOpen = true;
		}
		#endregion

		void SetArrow()
		{
			// "▲" while open, "▼" while closed.
			ArrowMark = this.IsOpen ? "▲" : "▼";
		}

		public void SetGroupName()
		{
			// For example, a DisplayName of "日付なし" with 3 items gives "日付なし（3）"; with no
			// collection the bare DisplayName is used.
			String name = this.DisplayName;
			if( this.ContentsItemCollection != null )
			{
				// The count is taken only when this runs, so callers that remove items afterwards
				// must call SetGroupName again, as DeleteItem and DeleteInvalidItem do.
				name += String.Format( "（{0}）", this.ContentsItemCollection.Count );
			}
			this.GroupName = name;
		}

		#region  Property

		/// <summary> 開いているか </summary>
		public Boolean IsOpen
		{
			get
			{
				return _isOpen;
			}
			set
			{
				if( _isOpen != value )
				{
					_isOpen = value;
					NotifyPropertyChanged( _isOpenChangeArgs );
					// The arrow is refreshed only on a real change of state.
					SetArrow();
				}
			}
		}

		/// <summary> チェックされているか </summary>
		public Boolean IsChecked
		{
			get
			{
				return _isChecked;
			}
			set
			{
				if( _isChecked != value )
				{
					_isChecked = value;
					// Assumes ContentsItemCollection is set; every item's IsSelected is
					// overwritten with the new check state, replacing any individual selections,
					// before the notification is raised.
					foreach( var item in this.ContentsItemCollection )
					{
						item.IsSelected = _isChecked;
					}
					NotifyPropertyChanged( _isCheckedChangeArgs );
				}
			}
		}

		/// <summary> 開く矢印マーク </summary>
		public String ArrowMark
		{
			get
			{
				return _arrowMark;
			}
			set
			{
				if( _arrowMark != value )
				{
					_arrowMark = value;
					NotifyPropertyChanged( _arrowMarkChangeArgs );
				}
			}
		}

		/// <summary> グループ名 </summary>
		public String GroupName
		{
			get
			{
				return _groupName;
			}
			set
			{
				if( _groupName != value )
				{
					_groupName = value;
					NotifyPropertyChanged( _groupNameChangeArgs );
				}
			}
		}

		public ObservableCollection<FormListItemViewModel> ContentsItemCollection
		{
			get
			{
				return _contentsItemCollection;
			}
			set
			{
				if( _contentsItemCollection != value )
				{
					_contentsItemCollection = value;
					NotifyPropertyChanged( _contrntsItemCollectionChangeArgs );
					// Recomputes the title so the count matches the new collection; DisplayName
					// must already be set for the title to be right.
					this.SetGroupName();
				}
			}
		}

		public SimpleCommand<object, object> EndEditModeCommand
		{
			get
			{
				if( _endEditModeCommand == null )
				{
					_endEditModeCommand = new SimpleCommand<object, object>( this.OnEndEditModeCommand );
				}
				return _endEditModeCommand;
			}
		}

		#endregion

		#region  Event Handler
		/// <summary>
		/// 編集終了時: Lostfocus時にコマンドが設定されていない為何もしない
		/// </summary>
		/// <param name="sender"></param>
		private void OnEndEditModeCommand( Object sender )
		{
		}

		#endregion
	}

	/// <summary>
	/// Groups the parent's form items by month, and offers selection, removal and edit-reset
	/// operations across all groups.
	/// </summary>
	public class ContentsListViewModel : ChildViewModelBase
	{
		#region  Field

		private ObservableCollection<ContentsGroupViewModel> _groupCollection;
		private readonly static PropertyChangedEventArgs _groupCollectionChangeArgs = ObservableHelper.
			CreateArgs<ContentsListViewModel>( x => x.GroupCollection );

		private Boolean _isShowCopyCommand;
		private PropertyChangedEventArgs _isShowCopyCommandChangeArgs = ObservableHelper.
			CreateArgs<ContentsListViewModel>( x => x.IsShowCopyCommand );

		private Boolean _isInvoiceFamily;
		private readonly static PropertyChangedEventArgs _isInvoiceFamilyChangeArgs = ObservableHelper.
			CreateArgs<GridListViewModel>( x => x.IsInvoiceFamily );

		#endregion

		#region  Public Method

		/// <summary>
		/// Starts with an empty collection so ClearItem and the loops over groups never meet null.
		/// </summary>
		public ContentsListViewModel()
		{
			this.GroupCollection = new ObservableCollection<ContentsGroupViewModel>();
		}

		public void Initialize()
		{
			// Throws InvalidCastException if Parent is not a DetailListViewModel.
			var vm = (DetailListViewModel)this.Parent;

			// コマンド初期化
			OpenFormCommand = vm.OpenFormCommand;
			// The commands are read from the parent once, here, so item templates bound to this
			// view model invoke the parent's command objects.
			CopyFormCommand = vm.CopyFormCommand;
			CopyQuoteFormCommand = vm.CopyQuoteFormCommand;
			CopyDeliveryInvoiceFormCommand = vm.CopyDeliveryInvoiceFormCommand;
			DeleteFormCommand = vm.DeleteFormCommand;
			PrintFormCommand = vm.PrintFormCommand;
			AddDetailedFormCommand = vm.AddDetailedFormCommand;
			AddRecieptFormCommand = vm.AddRecieptFormCommand;
			ShowFormHistoryCommand = vm.ShowFormHistoryCommand;
			AddFormTemplateCommand = vm.AddFormTemplateCommand;
			InvoiceOutputCommand = vm.InvoiceOutputCommand;

			// Rebuilds without keeping selection, then ResetSelected clears any IsSelected left on
			// the items from earlier use.
			this.BuildDataViewModel( false );
			this.ResetSelected();
		}

		/// <summary>
		/// グルーピングに使用する日付を取得する
		/// </summary>
		/// <returns>グルーピング用の日付</returns>
		private DateTime? GetCompareDate( FormListItemViewModel item, FormOrder order )
		{
			// Any order other than the three handled cases leaves this null, so the item lands in
			// the "日付なし" group.
			DateTime? compareDate = null;

			switch( order )
			{
				// 作成順
				case FormOrder.FormDate:
					compareDate = item.Item.FormDateForGrouping;
					break;

				// 変更順
				case FormOrder.DateUpdated:
					compareDate = item.Item.ModifyDateForGrouping;
					break;

				// 発行順
				case FormOrder.MonthInserted:
					compareDate = item.Item.CreateDateForGrouping;
					break;
			}

			return compareDate;
		}

		/// <summary>
		/// 日付が同じ月かどうか判定する
		/// </summary>
		/// <param name="date1">比較日付1</param>
		/// <param name="date2">比較日付2</param>
		/// <returns>同じ月か</returns>
		private Boolean IsSameMonth( DateTime? date1, DateTime? date2 )
		{
			// どちらも値が入っていたら
			if( date1.HasValue && date2.HasValue )
			{
				// 同月か判定
				if( date1.Value.Year == date2.Value.Year &&
					date1.Value.Month == date2.Value.Month )
				{
					// Dates match only when both year and month agree; the day and time are
					// ignored.
					return true;
				}

				return false;
			}
			// どちらもnullだったら
			else if( !date1.HasValue && !date2.HasValue )
			{
				// Two missing dates count as the same month, so neighbouring undated items share
				// one group, while one dated and one undated item always split.
				return true;
			}

			return false;
		}

		/// <summary>
		/// グループ化した伝票のガイドタイトルを取得する
		/// </summary>
		/// <param name="date">基準日</param>
		/// <returns>ガイドタイトル(yyyy年MM月)</returns>
		private String GetHeaderTitle( DateTime? date )
		{
			if( date.HasValue )
			{
				// The invariant culture fixes the Gregorian calendar and the digits, whatever the
				// user's locale.
				return String.Format( CultureInfo.InvariantCulture, "{0:yyyy年MM月}", date );
			}
			else
			{
				// Title for items that have no grouping date.
				return "日付なし";
			}
		}

		/// <summary>
		/// DisplayName is set before ContentsItemCollection because that setter calls SetGroupName,
		/// which reads DisplayName to build the title with the count.
		/// </summary>
		private void AddGroup( ObservableCollection<FormListItemViewModel> list, DateTime? date )
		{
			var groupVm = new ContentsGroupViewModel();
			groupVm.DisplayName = this.GetHeaderTitle( date );
			groupVm.ContentsItemCollection = list;
			this.GroupCollection.Add( groupVm );
		}

		/// <summary>
		/// ビュー用データを作成する
		/// </summary>
		public void BuildDataViewModel( Boolean keepSelected )
		{
			var vm = (DetailListViewModel)this.Parent;
			ObservableCollection<FormListItemViewModel> contentsList = vm.ListItemCollection;

			// 再作成の場合、選択中のIDをバックアップ
			List<Guid> idlist = keepSelected ? GetSelectedIdList() : null;

			// アイテム削除
			this.ClearItem();

			// The selected IDs are taken before ClearItem because clearing removes the groups
			// GetSelectedIdList reads; if there were no groups the result is null and no restore
			// runs. On an empty or missing source list the groups stay cleared.
			if( contentsList == null || contentsList.Count == 0 ) { return; }

			// 対象月
			FormOrder order = vm.ListFormOrder;
			// Seeded from the first item so the first pass of the loop matches and never adds an
			// empty group.
			var compareDate = this.GetCompareDate( contentsList.AsEnumerable().FirstOrDefault(), order );

			// 作成リスト
			var tempList = new ObservableCollection<FormListItemViewModel>();

			// 作成開始
			foreach( var item in contentsList )
			{
				// Trace with months A, A, B: the first two items go into tempList; at B the months
				// differ, so a group titled A with two items is added and a fresh list starts with
				// B. Items of one month that are not adjacent end up in separate groups.
				DateTime? tempCompareDate = this.GetCompareDate( item, order );

				// 新規リスト判定
				if( !this.IsSameMonth( tempCompareDate, compareDate ) )
				{
					// 前回期間でグループ追加
					this.AddGroup( tempList, compareDate );

					// 作成リスト作り直し
					tempList = new ObservableCollection<FormListItemViewModel>();
				}

				// Each item is pointed at this view model as Parent before its SetCommand call.
				item.Parent = this;
				item.SetCommand();

				// リストに追加
				tempList.Add( item );
				// Tracks the previous item's date, so the final AddGroup is titled with the last
				// item's month.
				compareDate = tempCompareDate;
			}

			// 最終確認のため
			this.AddGroup( tempList, compareDate );

			if( idlist != null )
			{
				// Restored only after every group exists, so selections are found in any group.
				RestoreSelection( ref idlist );
			}
		}

		private void ClearItem()
		{
			foreach( var group in this.GroupCollection )
			{
				// Empties the per-group lists built by BuildDataViewModel; the parent's
				// ListItemCollection is a separate collection and is not cleared here.
				group.ContentsItemCollection.Clear();
			}
			this.GroupCollection.Clear();
		}

		/// <summary>
		/// Removes each listed ID from the first group that holds it, deselecting it first and
		/// refreshing that group's title. Groups left empty are removed only after the loops,
		/// because removing from GroupCollection inside its foreach would break the enumeration. An
		/// ID found nowhere, or listed twice, is skipped.
		/// </summary>
		public void DeleteItem( List<Guid> list )
		{
			// group削除リスト
			var removeGroupList = new List<ContentsGroupViewModel>();
			FormListItemViewModel findItem;
			foreach( Guid id in list )
			{
				foreach( var group in this.GroupCollection )
				{
					ObservableCollection<FormListItemViewModel> groupList = group.ContentsItemCollection;
					findItem = groupList.AsEnumerable().Where( x => x.Item.ID == id ).FirstOrDefault();
					if( findItem != null )
					{
						findItem.IsSelected = false;
						// 一覧から削除
						group.ContentsItemCollection.Remove( findItem );

						group.SetGroupName();

						// なくなったgroupを保持
						if( group.ContentsItemCollection.Count == 0 )
						{
							removeGroupList.Add( group );
						}
						// An ID lives in one group, so the search stops at the first match.
						break;
					}
				}
			}

			// groupでアイテムがなくなった場合
			foreach( var group in removeGroupList )
			{
				this.GroupCollection.Remove( group );
			}

		}

		/// <summary>
		/// Each pass removes at most one item with IsInvalid set, the first one in the first group
		/// that has any, so invalidCount passes remove up to that many items, and extra passes find
		/// nothing and do no harm.
		/// </summary>
		public void DeleteInvalidItem( Int32 invalidCount )
		{
			// group削除リスト
			var removeGroupList = new List<ContentsGroupViewModel>();
			FormListItemViewModel findItem;

			// 削除回数分回る
			for( int loop = 0; loop < invalidCount; loop++ )
			{
				// 削除最初にやる
				removeGroupList.Clear();

				foreach( var group in this.GroupCollection )
				{
					// 見つからない場合-1
					int invalidIndex = -1;
					foreach( var item in group.ContentsItemCollection )
					{
						// 見つかった場合
						if( item.IsInvalid )
						{
							// IndexOf is taken and the loop left before anything is removed, so
							// the item collection is not changed while it is being enumerated.
							invalidIndex = group.ContentsItemCollection.IndexOf( item );
							break;
						}
					}

					// 見つからなかった場合終了
					if( invalidIndex < 0 ) { continue; }

					// 見つかった
					findItem = group.ContentsItemCollection[ invalidIndex ];                    //無効なアイテムを見つける
					findItem.IsSelected = false;
					group.ContentsItemCollection.Remove( findItem );            // リストから削除

					// groupに要素がなくなったら削除予定groupに追加
					if( group.ContentsItemCollection.Count == 0 )
					{
						removeGroupList.Add( group );
						// An emptied group is not renamed because it is about to be removed; the
						// break ends this pass.
						break;
					}

					group.SetGroupName();
					// Stops after one removal so each pass removes exactly one item.
					break;
				}

				// groupでアイテムがなくなった場合
				foreach( var group in removeGroupList )
				{
					// Removed outside the foreach over GroupCollection so that enumeration stays
					// valid.
					this.GroupCollection.Remove( group );
				}
			}
		}

		/// <summary>
		/// 選択中の伝票リストを取得する
		/// </summary>
		/// <returns>選択中伝票リスト</returns>
		public ObservableCollection<FormListItemViewModel> GetSelectedItemList()
		{
			// Selected items in group order, then item order within each group.
			var list = new ObservableCollection<FormListItemViewModel>();

			foreach( var group in this.GroupCollection )
			{
				foreach( var item in group.ContentsItemCollection )
				{
					if( item.IsSelected )
					{
						list.Add( item );
					}
				}
			}

			return list;
		}

		/// <summary>
		/// 選択中のIDリストを取得する（グループがなければnull)
		/// </summary>
		/// <returns></returns>
		public List<Guid> GetSelectedIdList()
		{
			// Null means there are no groups at all, which BuildDataViewModel reads as "nothing to
			// restore"; an empty list means groups exist but none is selected.
			if( this.GroupCollection.Count == 0 ) { return null; }

			var list = new List<Guid>();

			foreach( var group in this.GroupCollection )
			{
				foreach( var item in group.ContentsItemCollection )
				{
					if( item.IsSelected )
					{
						list.Add( item.Item.ID );
					}
				}
			}
			return list;
		}

		/// <summary>
		/// 選択中IDリストをリストアする
		/// </summary>
		/// <param name="idlist"></param>
		public void RestoreSelection( ref List<Guid> idlist )
		{
			// Find returns Guid.Empty when there is no match, so an item whose own ID is
			// Guid.Empty is never reselected. Items whose IDs are not listed keep their current
			// state, and matched IDs are dropped so each one is used once.
			var findId = Guid.Empty;
			foreach( var group in this.GroupCollection )
			{
				foreach( var item in group.ContentsItemCollection )
				{
					findId = idlist.Find( x => x == item.Item.ID );
					if( findId != Guid.Empty )
					{
						item.IsSelected = true;
						// 使用したIDは削除
						idlist.Remove( findId );
					}
				}
			}

			// 復元しなかったIDはもういらない
			idlist.Clear();
		}

		public void ResetSelected()
		{
			foreach( var group in this.GroupCollection )
			{
				foreach( var item in group.ContentsItemCollection )
				{
					// Only selected items are written, so unselected items raise no change.
					if( item.IsSelected )
					{
						item.IsSelected = false;
					}
				}
			}
		}

		public void ResetEditMode()
		{
			foreach( var group in this.GroupCollection )
			{
				foreach( var item in group.ContentsItemCollection )
				{
					if( item.IsMemoEdit )
					{
						// 編集解除
						item.IsMemoEdit = false;
						// Only the first item found in memo edit mode is reset; the method returns
						// right after it.
						return;
					}
				}
			}
		}

		public void SetCancelEditMemo()
		{
			if( this.Parent == null ) { return; }
			var vm = (DetailListViewModel)this.Parent;
			// Raises the parent's cancel flag; does nothing when Parent is null.
			vm.CancelEditMemo = true;
		}

		#endregion

		#region  Property

		public ObservableCollection<ContentsGroupViewModel> GroupCollection
		{
			get
			{
				return _groupCollection;
			}
			set
			{
				if( _groupCollection != value )
				{
					_groupCollection = value;
					NotifyPropertyChanged( _groupCollectionChangeArgs );
				}
			}
		}

		public Boolean IsShowCopyCommand
		{
			get
			{
				return _isShowCopyCommand;
			}
			set
			{
				if( _isShowCopyCommand != value )
				{
					_isShowCopyCommand = value;
					NotifyPropertyChanged( _isShowCopyCommandChangeArgs );
				}
			}
		}

		public Boolean IsInvoiceFamily
		{
			get
			{
				return _isInvoiceFamily;
			}
			set
			{
				if( _isInvoiceFamily != value )
				{
					_isInvoiceFamily = value;
					NotifyPropertyChanged( _isInvoiceFamilyChangeArgs );
				}
			}
		}

		#endregion

		#region  Command

		public SimpleCommand<Object, Object> OpenFormCommand
		{
			get;
			private set;
		}

		public SimpleCommand<Object, Object> CopyFormCommand
		{
			get;
			private set;
		}

		public SimpleCommand<Object, Object> CopyQuoteFormCommand
		{
			get;
			private set;
		}

		public SimpleCommand<Object, Object> CopyDeliveryInvoiceFormCommand
		{
			get;
			private set;
		}

		public SimpleCommand<Object, Object> DeleteFormCommand
		{
			get;
			private set;
		}

		public SimpleCommand<Object, Object> PrintFormCommand
		{
			get;
			private set;
		}

		public SimpleCommand<Object, Object> AddDetailedFormCommand
		{
			get;
			private set;
		}

		public SimpleCommand<Object, Object> AddRecieptFormCommand
		{
			get;
			private set;
		}


		public SimpleCommand<Object, Object> ShowFormHistoryCommand
		{
			get;
			private set;
		}

		public SimpleCommand<Object, Object> AddFormTemplateCommand
		{
			get;
			private set;
		}

		public SimpleCommand<Object, Object> InvoiceOutputCommand
		{
			get;
			private set;
		}

		#endregion

	}

	/// <summary>
	/// Binds a width minus 9, for example 300 becomes 291; null gives 0, and a value that is not a
	/// boxed Double throws on the cast.
	/// </summary>
	[ValueConversion( typeof( Double ), typeof( Double ) )]
	public class ContentsItemWidthConverter : IValueConverter
	{
		public Object Convert( Object value, Type targetType, Object parameter, CultureInfo culture )
		{
			if( value == null ) { return 0d; }
			var width = (Double)value;

			return width - 9;
		}

		public Object ConvertBack( Object value, Type targetType, Object parameter, CultureInfo culture )
		{
			// One-way only: converting back always throws.
			throw new NotSupportedException();
		}
	}

}
