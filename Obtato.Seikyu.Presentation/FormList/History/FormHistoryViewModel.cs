/*
 * Backs the form history window. Initialise stores the target form ID and then loads that form's
 * history rows, newest first, into HistoryItemCollection. It also builds a comma-separated list of
 * hidden grid columns from registry flags. When the grid's selected records change, the restore
 * button is enabled only if a row is selected. Changes to column visibility are written back to
 * the same registry keys. Delete asks for confirmation, removes the history row in a transaction
 * and then drops it from the list. Restore and close both raise a close request, restore with true
 * and close with false. A converter then exposes a history row's total to the grid.
 */
namespace Obtato.Seikyu.Presentation.FormList.History
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Collections.Specialized;
	using System.ComponentModel;
	using System.Linq;
	using System.Windows;
	using System.Windows.Data;
	using System.Windows.Input;

	using Unity;

	using Obtato.Seikyu.BizLogic.Data;
	using Obtato.Seikyu.BizLogic.Data.DataSource;
	using Obtato.Seikyu.BizLogic.Data.DataSourceUtlities;
	using Obtato.Seikyu.BizLogic.Data.ServiceAgent;
	using Obtato.Seikyu.BizLogic.DI;
	using Obtato.Seikyu.Model;
	using Obtato.Seikyu.Presentation.Dialog;
	using Obtato.Seikyu.Presentation.ViewModels;
	using Obtato.Seikyu.PresentationCore.Commands;
	using Obtato.Seikyu.PresentationCore.Controls;
	using Obtato.Seikyu.PresentationCore.Dialog;

	/// <summary>
	/// 帳票履歴ウィンドウのViewModelです。
	/// </summary>
	public class FormHistoryViewModel : ViewModelBaseEX
	{
		/// <summary>
		/// レジストリーサービスを DIコンテナから設定します。
		/// </summary>
		[Dependency]
		public IRegistoryService RegistoryService { get; set; }

		/// <summary>
		/// ダイアログサービスを DIコンテナから設定します。
		/// </summary>
		[Dependency]
		public IDialogService DialogService { get; set; }

		/// <summary>
		/// データベースコンテキストを DIコンテナから設定します。
		/// </summary>
		[Dependency]
		public IDaoManager Context { get; set; }

		/// <summary>
		/// 列表示/非表示切り替え時に発行されるコマンド
		/// </summary>
		public ICommand ColumnVisibilityChangedCommand { get; private set; }

		/// <summary>
		/// 帳票基本情報ユーティリティを DIコンテナから設定します。
		/// </summary>
		[Dependency]
		public IFormBaseUtility FormBaseUtility { get; set; }

		/// <summary>
		/// 対象帳票
		/// </summary>
		private Guid specifiedId  = Guid.Empty;

		/// <summary>
		/// 帳票履歴項目リスト
		/// </summary>
		public ObservableCollection<HistoryItemViewModel> HistoryItemCollection
		{
			get 
			{ 
				return _historyItemCollection; 
			}
			
			set
			{
				if (_historyItemCollection != value)
				{
					_historyItemCollection = value;
					this.NotifyPropertyChanged(_historyItemCollectionChangeArgs);
				}
			}
		}

		/// <summary>
		/// 選択中帳票履歴項目
		/// </summary>
		public Infragistics.Windows.DataPresenter.SelectedRecordCollection SelectedRecords
		{
			get
			{
			    return _selectedRecords;
			}

			set
			{
				if (_selectedRecords != value)
				{
					_selectedRecords = value;
					this.NotifyPropertyChanged(_selectedRecordChangeArgs);

					// The handler is the same delegate instance that OnDispose removes. It keeps
					// IsRestoreEnable in step with the grid selection for whichever collection is
					// assigned.
					_selectedRecords.CollectionChanged += _selectedRecords_CollectionChanged;
				}
			}
		}

		/// <summary>
		/// 非表示列名
		/// </summary>
		public String HiddenColumns
		{
			get
			{
				return _hiddenColumns;
			}
			
			set
			{
				if (_hiddenColumns != value)
				{
					_hiddenColumns = value;
					this.NotifyPropertyChanged(_hiddenColumnsChangeArgs);
				}
			}
		}

		/// <summary>
		/// 復元ボタンの操作可否フラグ
		/// </summary>
		public Boolean IsRestoreEnable
		{
			get
			{
				return _isRestoreEnable;
			}
			
			set
			{
				if (_isRestoreEnable != value)
				{
					_isRestoreEnable = value;
					this.NotifyPropertyChanged(_isRestoreEnableChangeArgs);
				}
			}
		}

		/// <summary>
		/// 削除コマンド
		/// </summary>
		public SimpleCommand<Object, Object> DeleteHistoryCommand
		{
			get 
			{ 
				// Each command is created on first read and reused after that, so bindings always
				// receive the same instance.
				if (_deleteHistoryCommand == null)
				{
					_deleteHistoryCommand = new SimpleCommand<Object, Object>(
						x => this.OnDeleteHistoryCommand());
				}
				
				return _deleteHistoryCommand;
			}
		}

		/// <summary>
		/// 復元コマンド
		/// </summary>
		public SimpleCommand<Object, Object> RestoreFormCommand
		{
			get 
			{ 
				if (_restoreFormCommand == null)
				{
					_restoreFormCommand = new SimpleCommand<Object, Object>(
						x => this.OnRestoreFormCommand());
				}
				
				return _restoreFormCommand;
			}
		}

		/// <summary>
		/// 閉じるボタン
		/// </summary>
		public SimpleCommand<Object, Object> CloseWindowCommand
		{
			get 
			{ 
				if (_closeWindowCommand == null)
				{
					_closeWindowCommand = new SimpleCommand<Object, Object>(
						x => this.OnCloseWindowCommand());
				}
				
				return _closeWindowCommand;
			}
		}

		/// <summary>
		/// ヘルプボタンコマンド
		/// </summary>
		public SimpleCommand<Object, Object> ShowHelpCommand
		{
			get
			{
				if (_showHelpCommand == null)
				{
					_showHelpCommand = new SimpleCommand<object, object>(
					    x => { UnityContainerExtensions.Resolve<IHelpService>(UnitySingleton.Instance.Container).ShowHelp(HelpTopic.P24100); }
					    );
				}

				return _showHelpCommand;
			}
		}

		/// <summary>
		/// Created once in the constructor so that the exact same delegate can be unsubscribed in
		/// OnDispose.
		/// </summary>
		private NotifyCollectionChangedEventHandler _selectedRecords_CollectionChanged;
		private ObservableCollection<HistoryItemViewModel> _historyItemCollection;
		/// <summary>
		/// The event args are static and built once from the property expression, so each change
		/// notification avoids a new allocation.
		/// </summary>
		private static PropertyChangedEventArgs _historyItemCollectionChangeArgs = ObservableHelper.CreateArgs<FormHistoryViewModel>(x => x.HistoryItemCollection);
		private Infragistics.Windows.DataPresenter.SelectedRecordCollection _selectedRecords;
		private static PropertyChangedEventArgs _selectedRecordChangeArgs = ObservableHelper.CreateArgs<FormHistoryViewModel>(x => x.SelectedRecords);
		private String _hiddenColumns;
		private static PropertyChangedEventArgs _hiddenColumnsChangeArgs = ObservableHelper.CreateArgs<FormHistoryViewModel>(x => x.HiddenColumns);
		private Boolean _isRestoreEnable;
		private static PropertyChangedEventArgs _isRestoreEnableChangeArgs = ObservableHelper.CreateArgs<FormHistoryViewModel>(x => x.IsRestoreEnable);

		private SimpleCommand<Object, Object> _deleteHistoryCommand;
		private SimpleCommand<Object, Object> _restoreFormCommand;
		private SimpleCommand<Object, Object> _closeWindowCommand;
		private SimpleCommand<Object, Object> _showHelpCommand;



		/// <summary>
		/// 帳票履歴ウィンドウの ViewModelのインスタンスを初期化します。
		/// </summary>
		public FormHistoryViewModel()
			: base()
		{
			this._selectedRecords_CollectionChanged = new NotifyCollectionChangedEventHandler(this.SelectedRecords_CollectionChanged);

			// The command receives the raw grid event wrapped in EventToCommandArgs and handles it
			// in ColumnVisibilityChanged.
			this.ColumnVisibilityChangedCommand = new SimpleCommand<object, EventToCommandArgs>(
				x => this.ColumnVisibilityChanged(x));
		}

		/// <summary>
		/// 初期化処理
		/// </summary>
		/// <param name="id">対象帳票のPK</param>
		public void Initialise(Guid id)
		{
			// The ID must be set before Query runs, because Query filters on it. The collection
			// must exist first because Query calls Clear on it.
			this.specifiedId = id;

			this.HistoryItemCollection = new ObservableCollection<HistoryItemViewModel>();
			this.Query();
			this.SetHiddenColumns();
		}

		/// <summary>
		/// クエリを実行し、帳票履歴を検索します。
		/// </summary>
		public void Query()
		{
			// Query throws if it is called before Initialise has created the collection. Calling
			// it again reloads the list from scratch.
			this.HistoryItemCollection.Clear();

			// The DAO manager is resolved from the global container here, while delete uses the
			// injected Context.
			var daoMgr = UnityContainerExtensions.Resolve<IDaoManager>(UnitySingleton.Instance.Container);
			// Only history rows whose FormID matches the target form are loaded, the most recently
			// saved version first. If none match, the list stays empty.
			List<FormHistoryInfo> list = daoMgr.GetDao<IFormHistoryInfoDao>().GetQuery()
				.Where(x => x.FormID == this.specifiedId).OrderByDescending(x => x.DateUpdated).ToList();

			foreach (var item in list)
			{
				// Each history row gets its own item view model, and the grid binds to Item.
				HistoryItemCollection.Add(new HistoryItemViewModel() { Item = item });
			}
		}

		/// <summary>
		/// 帳票履歴ウィンドウの表示列情報をセットします。
		/// </summary>
		private void SetHiddenColumns()
		{
			// The string is rebuilt from empty, so hidden columns from an earlier call do not
			// carry over.
			this.HiddenColumns = string.Empty;

			bool isValid = true;
			// Only the first name has no leading comma. For example, if the customer and total
			// flags are false, the result is "CustomerName,Total".
			ReadColumnSetting(RegistoryKey.StateFormHistoryShowCustomer, "CustomerName", ref isValid);
			ReadColumnSetting(RegistoryKey.StateFormHistoryShowFormDate, ",FormDate", ref isValid);
			ReadColumnSetting(RegistoryKey.StateFormHistoryShowFormType, ",FormType", ref isValid);
			ReadColumnSetting(RegistoryKey.StateFormHistoryShowFormNo, ",FormNumber", ref isValid);
			ReadColumnSetting(RegistoryKey.StateFormHistoryShowTotal, ",Total", ref isValid);
		}

        /// <summary>
        /// Appends colName when the registry flag is false. If a read fails, it clears the shared
        /// flag, so every later column is treated as shown. Whatever was already appended is kept.
        /// </summary>
        private void ReadColumnSetting(RegistoryKey key, string colName, ref bool result)
        {
            // An earlier failure short-circuits every remaining read.
            if (!result)
            {
                return;
            }
            var isShow = false;
            try
            {
                isShow = RegistoryService.ReadBool(key);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "レジストリーが読み込めませんでした。");
                result = false;
                return;
            }
            if (!isShow)
            {
                this.HiddenColumns += colName;
            }
        }

		/// <summary>
		/// 列表示/非表示切り替え時の処理
		/// </summary>
		/// <param name="e">イベント引数</param>
		private void ColumnVisibilityChanged(EventToCommandArgs e)
		{
			Logger.Info("列表示切り替え");

			// The cast assumes the grid sent field visibility arguments. The switch below reads
			// args without a null check.
			var args = e.EventArgs as FieldVisibilityChangedEventArgs;

			RegistoryKey key = null;
			// A field name not listed here leaves key null, so nothing is persisted for that
			// column.
			switch (args.Field.Name)
			{
				case "CustomerName":
					key = RegistoryKey.StateFormHistoryShowCustomer;
					break;
				case "FormDate":
					key = RegistoryKey.StateFormHistoryShowFormDate;
					break;
				case "FormType":
					key = RegistoryKey.StateFormHistoryShowFormType;
					break;
				case "FormNumber":
					key = RegistoryKey.StateFormHistoryShowFormNo;
					break;
				case "Total":
					key = RegistoryKey.StateFormHistoryShowTotal;
					break;
			}

			if (key != null)
			{
				try
				{
					// Only Visible counts as shown, so both Collapsed and Hidden are stored as
					// false.
					RegistoryService.WriteBool(key, args.NewVisibility == Visibility.Visible);
				}
				catch (Exception ex)
				{
					// A failed write is logged and ignored, so the column change stays on screen
					// but is not saved.
					Logger.Error(ex, "レジストリーが書き込めませんでした。");
				}
			}
		}

		/// <summary>
		/// 帳票履歴項目を取得します
		/// </summary>
		/// <returns>帳票帳票履歴情報</returns>
		public HistoryItemViewModel GetSelectedItem()
		{
			// Returns null when nothing is bound or nothing is selected. Callers use that to
			// disable restore and to skip delete.
			if (this.SelectedRecords == null || this.SelectedRecords.Count < 1)
			{
				return null;
			}

			// With several rows selected, only the first selected record is used.
			return ((Infragistics.Windows.DataPresenter.DataRecord)this.SelectedRecords[0]).DataItem as HistoryItemViewModel;
		}

		/// <summary>
		/// Runs on every change to the selection collection, so the flag follows both adding and
		/// clearing a selection.
		/// </summary>
		private void SelectedRecords_CollectionChanged(object d, NotifyCollectionChangedEventArgs e)
		{
			// 帳票履歴情報が選択されている場合に、復元ボタンを可能にします
			this.IsRestoreEnable = (this.GetSelectedItem() != null);
		}

		/// <summary>
		/// 廃棄処理を行います。
		/// </summary>
		protected override void OnDispose()
		{
			// Detaches from the grid's collection so that it does not keep this view model alive.
			if (this.SelectedRecords != null)
			{
				this.SelectedRecords.CollectionChanged -= this._selectedRecords_CollectionChanged;
			}

			base.OnDispose();
		}

		/// <summary>
		/// 削除を行います。
		/// </summary>
		private void OnDeleteHistoryCommand()
		{
			// The user confirms before a row is checked for, so the prompt appears even when
			// nothing is selected.
			if (DialogService.ShowG901("帳票履歴") != MessageBoxResult.Yes)
			{
				return;
			}
      
			Logger.Info("削除");

			var item = this.GetSelectedItem(); ;
			if (item == null)
			{
				return;
			}

			try
			{
				var daoSub = Context.GetDao<IFormHistoryDao>();
				// Looks up the full history record by the selected row's ID. If the record no
				// longer exists, target is null.
				var target = (from o in daoSub.GetQuery()
							 where o.ID == item.Item.ID
							 select o).AsEnumerable().Take(1).FirstOrDefault();

				// The delete runs inside the context's transaction callback, so the utility works
				// within that transaction.
				Context.Transaction(x =>
				{
					FormBaseUtility.DeleteFormHistory(target, x);
				});
			}
			catch (DataException)
			{
				// When the delete fails with a DataException, the method returns early and the row
				// stays in the list.
				return;
			}
			
			// The row is removed from the list only after the database delete has succeeded.
			this.HistoryItemCollection.Remove(item);
		}

		/// <summary>
		/// 復元を行います。
		/// </summary>
		private void OnRestoreFormCommand()
		{
			var item = this.GetSelectedItem();
			if (item == null)
			{
				return;
			}

			// 通常帳票の場合はそのまま閉じます
			if (item.Item != null)
			{
				// Closes with true, unlike the close command, which passes false.
				RaiseCloseRequest(true);
			}
		}

		/// <summary>
		/// ウィンドウを閉じます。
		/// </summary>
		private void OnCloseWindowCommand()
		{
			RaiseCloseRequest(false);
		}
	}

	#region コンバータ
	/// <summary>
	/// FormHistory から 合計 への変換
	/// </summary>
	[ValueConversion(typeof(FormHistoryInfo), typeof(decimal?))]
	public class IFormToTotalConverter : IValueConverter
	{
		/// <summary>
		/// コンバート処理
		/// </summary>
		/// <param name="value">帳票履歴情報</param>
		/// <param name="targetType">変換先の型</param>
		/// <param name="parameter">パラメータ</param>
		/// <param name="culture">カルチャ</param>
		/// <returns>合計</returns>
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			var item = value as FormHistoryInfo;

			// Returns the boxed total, or null when the value is not a history record or has no
			// total.
			return ((item != null) && (item.Total.HasValue)) ? item.Total.Value : (object)null;
		}

		/// <summary>
		/// コンバートバック処理
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// The binding is one-way; writing a value back throws.
			throw new NotSupportedException();
		}
	}
	#endregion
}
