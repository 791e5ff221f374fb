/*
 * Provides the shared view-model plumbing for list screens whose rows are of type T. It offers
 * lazily built commands for the view to bind, cached property-change notifications, storage of the
 * detail-panel state through the injected registry service, and create/update/delete helpers that
 * route T to the customer or product DAO. Most row commands are gated by IsDisableCommand, and
 * changing that flag makes them requery. Selection changes reach the abstract OnSlectedChanged
 * through SelectedRecords' CollectionChanged, and so does the end of each cell edit. Closing runs
 * CloseWorkSpaceCommand, which asks IsOnClosingExecute, calls WriteRegistry and then raises
 * CloseWorkSpace.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.Specialized;

using Obtato.Seikyu.Presentation.ViewModels;
using Obtato.Seikyu.PresentationCore.Commands;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Infragistics.Windows.DataPresenter;
using Unity;
using DependencyAttribute = Unity.DependencyAttribute;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;
using Obtato.Seikyu.Presentation.DataManagement.Common;

namespace Obtato.Seikyu.Presentation.List
{
    /// <summary>
    /// 一覧画面用のViewModel基底クラスです。
    /// </summary>
    /// <typeparam name="T">Modelの型</typeparam>
    public abstract class ListViewModelBase<T> : WorkspaceViewModelBase
    {
        #region メンバ変数

        /// <summary>
        /// 詳細表示状態変更時のイベント引数
        /// </summary>
        private static readonly PropertyChangedEventArgs _isShowDetailPanelChangedEventArgs =
            ObservableHelper.CreateArgs<ListViewModelBase<T>>(x => x.IsShowDetailPanel);

        /// <summary>
        /// 詳細表示サイズ変更時のイベント引数
        /// </summary>
        private static readonly PropertyChangedEventArgs _detailPanelHeightChangedEventArgs =
            ObservableHelper.CreateArgs<ListViewModelBase<T>>(x => x.DetailPanelHeight);

        /// <summary>
        /// コマンド禁止状態変更時のイベント引数
        /// </summary>
        private static readonly PropertyChangedEventArgs _isDisableCommandChangedEventArgs =
            ObservableHelper.CreateArgs<ListViewModelBase<T>>(x => x.IsDisableCommand);

        /// <summary>
        /// 全チェックボックスの状態変更時のイベント引数
        /// </summary>
        private static readonly PropertyChangedEventArgs _isAllSelectedChangedEventArgs =
            ObservableHelper.CreateArgs<ListViewModelBase<T>>(x => x.IsAllSelected);

        /// <summary>
        /// 詳細表示状態
        /// </summary>
        private bool _isShowDetailPanel;

        /// <summary>
        /// 詳細表示サイズ
        /// </summary>
        private GridLength _detailPanelHeight;

        /// <summary>
        /// 行追加コマンド
        /// </summary>
        private SimpleCommand<object, object> _newRowCommand;

        /// <summary>
        /// 行編集コマンド
        /// </summary>
        private SimpleCommand<object, object> _editRowCommand;

        /// <summary>
        /// 行複写コマンド
        /// </summary>
        private SimpleCommand<object, object> _copyRowCommand;

        /// <summary>
        /// 行削除コマンド
        /// </summary>
        private SimpleCommand<object, object> _deleteRowCommand;

        /// <summary>
        /// 詳細表示/非表示コマンド
        /// </summary>
        private SimpleCommand<object, object> _showDetailPanelCommand;

        /// <summary>
        /// CSVファイル作成コマンド
        /// </summary>
        private SimpleCommand<object, object> _exportCsvCommand;

        /// <summary>
        /// 全選択状態
        /// </summary>
        private bool _isAllSelected;

        /// <summary>
        /// コマンド禁止状態
        /// </summary>
        private bool _isDisableCommand;

        /// <summary>
        /// Loadedイベントで実行するコマンド
        /// </summary>
        private SimpleCommand<object, object> _loadedCommand;

        /// <summary>
        /// 表示列表示切替コマンド
        /// </summary>
        private SimpleCommand<object, EventToCommandArgs> _columnVisibilityChangedCommand;

        /// <summary>
        /// 編集終了時コマンド
        /// </summary>
        private SimpleCommand<object, EventToCommandArgs> _cellEditModeEndedCommand;

        /// <summary>
        /// 評価ランク切替コマンド
        /// </summary>
        private SimpleCommand<object, object> _changeRatingCommand;

        /// <summary>
        /// 編集中状態
        /// </summary>
        private bool _isEditing;

        /// <summary>
        /// 編集中状態変更時のイベント引数
        /// </summary>
        private static readonly PropertyChangedEventArgs _isEditingChangeArgs =
            ObservableHelper.CreateArgs<ListViewModelBase<T>>(x => x.IsEditing);

        /// <summary>
        /// 非表示列
        /// </summary>
        private string _hiddenColumns;

        /// <summary>
        /// 非表示列変更時のイベント引数
        /// </summary>
        private static readonly PropertyChangedEventArgs _hiddenColumnsChangeArgs =
            ObservableHelper.CreateArgs<ListViewModelBase<T>>(x => x.HiddenColumns);

        /// <summary>
        /// 選択された行
        /// </summary>
        private SelectedRecordCollection _selectedRecords;

        /// <summary>
        /// 選択された行変更時のイベント引数
        /// </summary>
        private static readonly PropertyChangedEventArgs _selectedRecordsChangeArgs =
            ObservableHelper.CreateArgs<ListViewModelBase<T>>(x => x.SelectedRecords);

        /// <summary>
        /// 選択された行クリアフラグ
        /// </summary>
        private bool _isSelectedRecordClear;

        /// <summary>
        /// 選択された行クリアフラグ変更時のイベント引数
        /// </summary>
        private static readonly PropertyChangedEventArgs _isSelectedRecordClearChangedEventArgs =
            ObservableHelper.CreateArgs<ListViewModelBase<T>>(x => x.IsSelectedRecordClear);

        /// <summary>
        /// 再表示フラグ
        /// </summary>
        private bool _isReSort;

        /// <summary>
        /// 再表示フラグ変更時のイベント引数
        /// </summary>
        private static readonly PropertyChangedEventArgs _isReSortChangedEventArgs =
            ObservableHelper.CreateArgs<ListViewModelBase<T>>(x => x.IsReSort);

        /// <summary>
        /// ワークスペースを閉じるコマンド
        /// </summary>
        private SimpleCommand<object, object> _closeWorkSpaceCommand;


        #endregion

        #region DI
        /// <summary>
        /// 非表示列登録情報を持つサービスのアクセサ
        /// </summary>
        [Dependency]
        public IRegistoryService RegistoryService { get; set; }

        /// <summary>
        /// データアクセスマネージャのアクセサ
        /// </summary>
        [Dependency]
        public IDaoManager DaoManager { get; set; }

        /// <summary>
        /// ダイアログサービスのアクセサ
        /// </summary>
        [Dependency]
        public IDialogService DialogService { get; set; }
        #endregion

        #region 抽象メソッド

        /// <summary>
        /// 基本一覧から保存要求が来たときに呼び出すメソッド
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント引数</param>
        protected abstract void SaveCommandFromList(object sender, EventArgs e);

        /// <summary>
        /// 行追加コマンドの機能の実装です。
        /// </summary>
        /// <param name="sender">コマンドのソース</param>
        protected abstract void NewRowCommandExecute(object sender);

        /// <summary>
        /// 行編集コマンドの機能の実装です。
        /// </summary>
        /// <param name="sender">コマンドのソース</param>
        protected abstract void EditRowCommandExecute(object sender);

        /// <summary>
        /// 行複写コマンドの機能の実装です。
        /// </summary>
        /// <param name="sender">コマンドのソース</param>
        protected abstract void CopyRowCommandExecute(object sender);

        /// <summary>
        /// 行削除コマンドの機能の実装です。
        /// </summary>
        /// <param name="sender">コマンドのソース</param>
        protected abstract void DeleteRowCommandExecute(object sender);

        /// <summary>
        /// 評価ランク切替コマンドの機能の実装です。
        /// </summary>
        /// <param name="parameter">コマンドパラメータ</param>
        protected abstract void ChangeRatingCommandExecute(object parameter);

        /// <summary>
        /// 詳細表示/非表示コマンドの処理の実装です。
        /// </summary>
        /// <param name="sender">コマンドのソース</param>
        protected abstract void ShowDetailCommandExecute(object sender);

        /// <summary>
        /// CSVファイル作成コマンドの処理の実装です。
        /// </summary>
        /// <param name="sender">コマンドパラメータ</param>
        protected abstract void ExportCsvCommandExecute(object sender);

        /// <summary>
        /// 選択処理を行った場合の更新処理を実装します。
        /// </summary>
        /// <param name="records">選択されたコレクション</param>
        protected abstract void OnSlectedChanged(SelectedRecordCollection records);

        /// <summary>
        /// 表示列切り替え時の処理が入ります。
        /// </summary>
        /// <param name="e">イベント引数</param>
        protected abstract void OnColumnVisibilityChangedCommand(EventToCommandArgs e);

        /// <summary>
        /// Loadedイベント発生のタイミングで実行する処理
        /// </summary>
        /// <param name="param">イベント引数</param>
        protected abstract void OnLoadedCommand(object param);

        /// <summary>
        /// 画面終了時の処理
        /// </summary>
        protected abstract bool IsOnClosingExecute();

        #endregion

        #region プロパティ
        /// <summary>
        /// 一覧画面を閉じた際に、詳細表示状態を記録するレジストリキーです。
        /// </summary>
        protected RegistoryKey StateShowCustomerDetailKey { get; set; }

        /// <summary>
        /// 一覧画面が読み込まれているかを取得、もしくは設定します。
        /// </summary>
        protected bool IsLoaded { get; set; }

        /// <summary>
        /// カーソル管理クラスを取得、もしくは設定します。
        /// </summary>
        [Dependency]
        public ICursorManager CursorManager { get; set; }

        /// <summary>
        /// 全選択状態を取得、もしくは設定します。
        /// </summary>
        public bool IsAllSelected
        {
            get
            {
                return _isAllSelected;
            }
            set
            {
                // Assigning the value it already holds returns early, so bindings only hear about
                // real changes of the select-all checkbox state.
                if (_isAllSelected == value)
                {
                    return;
                }
                _isAllSelected = value;
                NotifyPropertyChanged(_isAllSelectedChangedEventArgs);
            }
        }

        /// <summary>
        /// コマンド禁止状態を取得、もしくは設定します。
        /// </summary>
        protected bool IsDisableCommand
        {
            get
            {
                return _isDisableCommand;
            }
            // There is no equality guard here. Every assignment, even of the same value, notifies
            // the view and makes all seven gated commands re-evaluate.
            set
            {
                _isDisableCommand = value;
                NotifyPropertyChanged(_isDisableCommandChangedEventArgs);

                // Reading each command property creates the command if it does not exist yet, so
                // this block never meets a null command. Each CanExecute predicate reads
                // IsDisableCommand, so these calls make bound buttons enable or disable at once.
                // LoadedCommand, ColumnVisibilityChangedCommand, CellEditModeEndedCommand and
                // CloseWorkSpaceCommand are not gated by the flag and are not raised here.
                this.NewRowCommand.RaiseCanExecuteChanged();
                this.EditRowCommand.RaiseCanExecuteChanged();
                this.CopyRowCommand.RaiseCanExecuteChanged();
                this.DeleteRowCommand.RaiseCanExecuteChanged();
                this.ShowDetailPanelCommand.RaiseCanExecuteChanged();
                this.ChangeRatingCommand.RaiseCanExecuteChanged();
                this.ExportCsvCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// 削除中かどうかを取得、もしくは設定します。
        /// </summary>
        protected bool IsDeleting { get; set; }

        /// <summary>
        /// Loading中に閉じられたかを取得、もしくは設定します。
        /// </summary>
        protected bool IsClosingWhenLoading { get; set; }

        /// <summary>
        /// Loadedイベントで実行するコマンドを取得します。
        /// </summary>
        public SimpleCommand<object, object> LoadedCommand
        {
            get
            {
                // The command is built on first read and the same instance is returned afterwards,
                // so bindings and RaiseCanExecuteChanged calls all reach one object. This one is
                // built with only an execute delegate, which forwards to the abstract
                // OnLoadedCommand.
                if (_loadedCommand != null)
                {
                    return _loadedCommand;
                }

                _loadedCommand = new SimpleCommand<object, object>(
                    OnLoadedCommand
                );
                return _loadedCommand;
            }
        }

        /// <summary>
        /// 行追加コマンドを取得します。
        /// </summary>
        public SimpleCommand<object, object> NewRowCommand
        {
            get
            {
                if (_newRowCommand != null)
                {
                    return _newRowCommand;
                }

                // The predicate ignores its parameter and reads IsDisableCommand each time it is
                // asked. While the flag is true, row addition is refused until the
                // IsDisableCommand setter is run again with false.
                _newRowCommand = new SimpleCommand<object, object>(
                    x => !IsDisableCommand,
                    NewRowCommandExecute);
                return _newRowCommand;
            }
        }

        /// <summary>
        /// 行編集コマンドを取得します。
        /// </summary>
        public SimpleCommand<object, object> EditRowCommand
        {
            get
            {
                if (_editRowCommand != null)
                {
                    return _editRowCommand;
                }

                // Same lazy pattern and the same IsDisableCommand gate as NewRowCommand. Execution
                // goes to the derived class through EditRowCommandExecute.
                _editRowCommand = new SimpleCommand<object, object>(
                    x => !IsDisableCommand,
                    EditRowCommandExecute);
                return _editRowCommand;
            }
        }

        /// <summary>
        /// 行複写コマンドを取得します。
        /// </summary>
        public SimpleCommand<object, object> CopyRowCommand
        {
            get
            {
                if (_copyRowCommand != null)
                {
                    return _copyRowCommand;
                }

                _copyRowCommand = new SimpleCommand<object, object>(
                    x => !IsDisableCommand,
                    CopyRowCommandExecute);
                return _copyRowCommand;
            }
        }

        /// <summary>
        /// 行削除コマンドを取得します。
        /// </summary>
        public SimpleCommand<object, object> DeleteRowCommand
        {
            get
            {
                if (_deleteRowCommand != null)
                {
                    return _deleteRowCommand;
                }

                // Deletion is gated by the same flag. IsDeleting is separate state that this class
                // never reads, so it does not block this command.
                _deleteRowCommand = new SimpleCommand<object, object>(
                    x => !IsDisableCommand,
                    DeleteRowCommandExecute);
                return _deleteRowCommand;
            }
        }

        /// <summary>
        /// 詳細表示/非表示コマンドを取得します。
        /// </summary>
        public SimpleCommand<object, object> ShowDetailPanelCommand
        {
            get
            {
                if (_showDetailPanelCommand != null)
                {
                    return _showDetailPanelCommand;
                }

                _showDetailPanelCommand = new SimpleCommand<object, object>(
                    x => !IsDisableCommand,
                    ShowDetailCommandExecute);
                return _showDetailPanelCommand;
            }
        }

        /// <summary>
        /// 表示列表示切替コマンドを取得します。
        /// </summary>
        public SimpleCommand<object, EventToCommandArgs> ColumnVisibilityChangedCommand
        {
            get
            {
                if (_columnVisibilityChangedCommand != null)
                {
                    return _columnVisibilityChangedCommand;
                }

                // Not gated by IsDisableCommand. Each column visibility change from the view is
                // handed, with its EventToCommandArgs, to the abstract
                // OnColumnVisibilityChangedCommand.
                _columnVisibilityChangedCommand = new SimpleCommand<object, EventToCommandArgs>(
                    OnColumnVisibilityChangedCommand);
                return _columnVisibilityChangedCommand;
            }
        }

        /// <summary>
        /// 編集終了時イベント時のコマンドを取得します。
        /// </summary>
        public SimpleCommand<object, EventToCommandArgs> CellEditModeEndedCommand
        {
            get
            {
                if (_cellEditModeEndedCommand != null)
                {
                    return _cellEditModeEndedCommand;
                }

                // Not gated. The handler OnCellEditModeEndedCommand ignores its argument and
                // re-runs the selection update on the current SelectedRecords.
                _cellEditModeEndedCommand = new SimpleCommand<object, EventToCommandArgs>(
                    OnCellEditModeEndedCommand);
                return _cellEditModeEndedCommand;
            }
        }

        /// <summary>
        /// 評価ランク切替コマンド／変更要求を取得します。
        /// </summary>
        public SimpleCommand<object, object> ChangeRatingCommand
        {
            get
            {
                if (_changeRatingCommand != null)
                {
                    return _changeRatingCommand;
                }

                // Gated by IsDisableCommand like the other row commands. The command parameter is
                // passed unchanged to ChangeRatingCommandExecute.
                _changeRatingCommand = new SimpleCommand<object, object>(
                    x => !IsDisableCommand,
                    ChangeRatingCommandExecute);
                return _changeRatingCommand;
            }
        }

        /// <summary>
        /// CSVファイル作成コマンドを取得します。
        /// </summary>
        public SimpleCommand<object, object> ExportCsvCommand
        {
            get
            {
                if (_exportCsvCommand != null)
                {
                    return _exportCsvCommand;
                }

                _exportCsvCommand = new SimpleCommand<object, object>(
                    x => !IsDisableCommand,
                    ExportCsvCommandExecute);
                return _exportCsvCommand;
            }
        }

        /// <summary>
        /// 詳細表示状態を取得、もしくは設定します。
        /// </summary>
        public bool IsShowDetailPanel
        {
            get
            {
                return _isShowDetailPanel;
            }
            set
            {
                // The early return matters here because a real change has side effects: the hook
                // runs and the registry is written. Assigning the current value skips both.
                if (_isShowDetailPanel == value)
                {
                    return;
                }
                _isShowDetailPanel = value;
                // The order is notify, then the derived hook, then persist. Because
                // WriteShowDetailRegistry dereferences RegistoryService, assigning this property
                // before injection has set that service would fail.
                NotifyPropertyChanged(_isShowDetailPanelChangedEventArgs);
                PostSetIsShowDetailPanel();
                this.WriteShowDetailRegistry();
            }
        }

        /// <summary>
        /// IsShowDetailPanelプロパティをセットした後の処理です。
        /// 派生クラスで実装する場合はオーバーライドしてください。
        /// </summary>
        protected virtual void PostSetIsShowDetailPanel() { }

        /// <summary>
        /// 詳細表示サイズを取得、もしくは設定します。
        /// </summary>
        public GridLength DetailPanelHeight
        {
            get
            {
                return _detailPanelHeight;
            }
            set
            {
                // GridLength equality compares both the number and the unit type. For example, 200
                // pixels and 200 star count as different values, and the assignment goes through.
                if (_detailPanelHeight == value)
                {
                    return;
                }
                _detailPanelHeight = value;
                NotifyPropertyChanged(_detailPanelHeightChangedEventArgs);
                PostSetDetailPanelHeight();
            }
        }

        /// <summary>
        /// DetailPanelHeightプロパティをセットした後の処理です。
        /// 派生クラスで実装する場合はオーバーライドしてください。
        /// </summary>
        protected virtual void PostSetDetailPanelHeight() { }

        /// <summary>
        /// 編集状態を取得、もしくは設定します。
        /// </summary>
        public bool IsEditing
        {
            get
            {
                return _isEditing;
            }
            set
            {
                // Notifies only on a real change. No command or other state in this class depends
                // on IsEditing.
                if (_isEditing != value)
                {
                    _isEditing = value;
                    NotifyPropertyChanged(_isEditingChangeArgs);
                }
            }
        }

        /// <summary>
        /// レジストリからの非表示列を取得、もしくは設定します。
        /// </summary>
        public string HiddenColumns
        {
            get
            {
                return _hiddenColumns;
            }
            set
            {
                // This is string comparison by value, so assigning an equal string held in another
                // instance raises nothing. Null and the empty string count as different values.
                if (_hiddenColumns != value)
                {
                    _hiddenColumns = value;
                    NotifyPropertyChanged(_hiddenColumnsChangeArgs);
                }
            }
        }

        /// <summary>
        /// 常時表示フィールドを取得、もしくは設定します。
        /// </summary>
        public string AlwaysShowFields { get; protected set; }

        /// <summary>
        /// 選択された行を取得、もしくは設定します。
        /// 
        /// WPFのバグがあるので、判断しにくいかもしれません。
        /// プロパティをクリアした際は、変更通知だけ上げて置き換えのみ行います。
        /// 
        /// http://social.msdn.microsoft.com/forums/en-US/wpf/thread/0025d859-0b35-480c-8e03-c09c67fff4a9/
        /// </summary>
        public SelectedRecordCollection SelectedRecords
        {
            get
            {
                return _selectedRecords;
            }
            set
            {
                // Reassigning the same collection instance returns before the handler is attached
                // again, so the same collection does not get duplicate handlers.
                if (_selectedRecords == value)
                    return;
                _selectedRecords = value;
                NotifyPropertyChanged(_selectedRecordsChangeArgs);

                // After a null assignment the view is still notified, but no handler is attached.
                // Only a non-null collection wires its CollectionChanged into OnSlectedChanged.
                if (_selectedRecords != null)
                {
                    _selectedRecords.CollectionChanged += new NotifyCollectionChangedEventHandler(SelectedRecords_CollectionChanged);
                }
            }
        }

        /// <summary>
        /// 行が選択されているとき、既に選択されていた行が解除された場合に発生するイベントです。
        /// </summary>
        /// <param name="sender">イベントソース</param>
        /// <param name="e">イベント引数</param>
        void SelectedRecords_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Passes the collection that raised the event, not the current field. If sender is not
            // a SelectedRecordCollection, the cast gives null and OnSlectedChanged receives null.
            this.OnSlectedChanged(sender as SelectedRecordCollection);
        }

        /// <summary>
        /// 選択された行クリアフラグを取得、もしくは設定します。
        /// </summary>
        public bool IsSelectedRecordClear
        {
            get
            {
                return _isSelectedRecordClear;
            }
            set
            {
                // There is no equality guard, so setting true twice notifies twice. The view can
                // therefore react to each request to clear the selection, even when the value does
                // not change.
                _isSelectedRecordClear = value;
                NotifyPropertyChanged(_isSelectedRecordClearChangedEventArgs);
            }
        }

        /// <summary>
        /// 再表示フラグを取得、もしくは設定します。
        /// </summary>
        public bool IsReSort
        {
            get
            {
                return _isReSort;
            }
            set
            {
                // The value is true only while listeners handle the notification, and then it is
                // reset without a second notification. Setting true acts as a one-shot trigger,
                // and the getter reads false once the setter returns.
                _isReSort = value;
                NotifyPropertyChanged(_isReSortChangedEventArgs);
                _isReSort = false;
            }
        }

        #endregion

        #region コンストラクタ
        /// <summary>
        /// ListViewModelBaseクラスの新しいインスタンスを初期化します。
        /// </summary>
        public ListViewModelBase()
        {
            // Built eagerly with a CanExecute that always returns true, so closing is never
            // blocked by IsDisableCommand. Whether the close really happens is decided inside
            // ExecuteCloseWorkSpaceCommand.
            this._closeWorkSpaceCommand = new SimpleCommand<object, object>(
                x => true,
                x => this.ExecuteCloseWorkSpaceCommand(x));

            // Subscribes OnCloseWorkspace to this instance's own CloseWorkSpace event through
            // EventHandlerUtils.MakeWeak, passing a lambda that removes the wrapped handler.
            // OnCloseWorkspace therefore runs as one of the listeners when
            // ExecuteCloseWorkSpaceCommand raises the event.
            this.CloseWorkSpace += EventHandlerUtils.MakeWeak<EventArgs>(
                this.OnCloseWorkspace,
                eh => this.CloseWorkSpace -= eh);
        }
        #endregion

        #region メソッド

        /// <summary>
        /// 詳細表示状態をlocalレジストリへ保存します。
        /// </summary>
        protected void WriteShowDetailRegistry()
        {
            // Stores the current detail-panel flag under StateShowCustomerDetailKey. The result of
            // TryWriteBool is ignored, so a failed write goes unnoticed here.
            this.RegistoryService.TryWriteBool(
                this.StateShowCustomerDetailKey,
                this.IsShowDetailPanel);
        }

        /// <summary>
        /// 詳細表示状態をlocalレジストリから取得します。
        /// </summary>
        protected void ReadShowDetailRegistry()
        {
            bool readData;
            // The value left in readData is applied whatever TryReadBool returns. Going through
            // the IsShowDetailPanel setter means a changed value also fires the hook and writes
            // the same value back to the registry.
            RegistoryService.TryReadBool(this.StateShowCustomerDetailKey, out readData);
            this.IsShowDetailPanel = readData;
        }

        /// <summary>
        /// 一覧の行を追加します。
        /// </summary>
        /// <param name="target">行追加対象データ</param>
        /// <returns>行追加の結果(追加できた場合true)</returns>
        protected bool AddModelToFile(T target)
        {
            try
            {
                // T is a type argument, so only Customer and Product are handled. Because the type
                // has already been checked, the as cast can only give null when target itself is
                // null.
                if (typeof(T) == typeof(Obtato.Seikyu.Model.Customer))
                {
                    this.DaoManager.GetDao<ICustomerDao>().Create(target as Obtato.Seikyu.Model.Customer);
                }
                else if (typeof(T) == typeof(Obtato.Seikyu.Model.Product))
                {
                    this.DaoManager.GetDao<IProductDao>().Create(target as Obtato.Seikyu.Model.Product);
                }
                else
                {
                    // This exception is caught by the handler below, so an unsupported T makes the
                    // method return false instead of throwing.
                    throw new NotSupportedException();
                }
            }
            catch (Exception)
            {
                // Every exception, including DAO failures and the unsupported-type case, becomes
                // false with no dialog and no detail. Callers cannot tell the causes apart.
                return false;
            }
            return true;
        }

        /// <summary>
        /// DBにデータを保存する
        /// </summary>
        /// <param name="target">対象データ</param>
        /// <param name="dataTypeName">データ種類｛※顧客マスタ、※商品マスタ。｝</param>
        /// <returns>データがOKかどうか</returns>
        protected bool SaveChanged(T target, string dataTypeName)
        {
            try
            {
                // Same Customer/Product dispatch as AddModelToFile, but this path calls
                // UpdateWithoutFrecency. dataTypeName is used only in the error dialog.
                if (typeof(T) == typeof(Obtato.Seikyu.Model.Customer))
                {
                    DaoManager.GetDao<ICustomerDao>().UpdateWithoutFrecency(target as Obtato.Seikyu.Model.Customer);
                }
                else if (typeof(T) == typeof(Obtato.Seikyu.Model.Product))
                {
                    DaoManager.GetDao<IProductDao>().UpdateWithoutFrecency(target as Obtato.Seikyu.Model.Product);
                }
                else
                {
                    // Unlike in AddModelToFile, this exception falls into the general catch below.
                    // An unsupported T therefore shows the G903 dialog before returning false.
                    throw new NotSupportedException();
                }
                return true;
            }
            catch (DataAccessException)
            {
                // A DataAccessException returns false silently. Only other exception types reach
                // the dialog below, so this catch must stay ahead of the general one.
                return false;
            }
            catch (Exception e)
            {
                // エラーダイアログを表示する
                DialogService.ShowG903(dataTypeName, e.Message);
                // The dialog shows the data kind name given by the caller together with the
                // exception message, and the method then reports failure.
                return false;
            }
        }

        /// <summary>
        /// 行削除処理を実行します。（DB）
        /// </summary>
        /// <param name="target">削除対象</param>
        /// <param name="dataTypeName">データ種類名</param>
        /// <returns>行削除の結果(削除できた場合true)</returns>
        protected bool DeleteListData(T target, string dataTypeName)
        {
            try
            {
                // Routes the delete to the Customer or Product DAO by T. No dialog is shown on any
                // path, so the dataTypeName parameter has no effect here.
                if (typeof(T) == typeof(Obtato.Seikyu.Model.Customer))
                {
                    this.DaoManager.GetDao<ICustomerDao>().Delete(target as Obtato.Seikyu.Model.Customer);
                }
                else if (typeof(T) == typeof(Obtato.Seikyu.Model.Product))
                {
                    this.DaoManager.GetDao<IProductDao>().Delete(target as Obtato.Seikyu.Model.Product);
                }
                else
                {
                    throw new NotSupportedException();
                }
            }
            catch (Exception)
            {
                // Any failure, including an unsupported T, is reported only as false.
                return false;
            }
            return true;
        }

        /// <summary>
        /// 編集終了時イベント発火時の処理です。
        /// </summary>
        /// <param name="e">イベント引数</param>
        protected void OnCellEditModeEndedCommand(EventToCommandArgs e)
        {
            // Refreshes the derived class's selection-dependent state after a cell edit, so values
            // edited in the grid are reflected just as a selection change would be. When
            // SelectedRecords is null, the null is passed through.
            this.OnSlectedChanged(this.SelectedRecords);
        }

        /// <summary>
        /// クラスの終了処理をします。
        /// </summary>
        protected override void OnDispose()
        {
            // Detaches the handler only from the collection held now, which keeps the grid's
            // collection from calling into a disposed view model. Base disposal runs after this
            // step.
            if (SelectedRecords != null)
            {
                SelectedRecords.CollectionChanged -= new NotifyCollectionChangedEventHandler(SelectedRecords_CollectionChanged);
            }
            base.OnDispose();
        }

        /// <summary>
        /// 非同期内でcoreアプリケーションのDispatcher経由でメソッドを呼び出します。
        /// </summary>
        /// <param name="action">呼び出しを行いたいメソッド</param>
        protected void BeginInvoke(Action action)
        {
            // When there is a current WPF Application, the action is queued on its dispatcher and
            // this method returns before the action runs.
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.BeginInvoke(action);
            }
            else
            {
                // With no Application.Current, the action runs synchronously on the calling thread
                // before this method returns.
                action();
            }
        }

        /// <summary>
        /// Synchronous counterpart of BeginInvoke. With an Application, it blocks until the
        /// dispatcher has run the action; without one, it calls the action directly.
        /// </summary>
        protected void Invoke(Action action)
        {
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.Invoke(action);
            }
            else
            {
                action();
            }
        }

        /// <summary>
        /// 詳細パネルのサイズを、int型からGridLength型に変換してセットします。
        /// </summary>
        /// <param name="nHeight">int型の高さ</param>
        protected void SetDetailPanelHeight(int nHeight)
        {
            // Parsing the int's decimal text as a double succeeds for any int value. The fallback
            // to 0 is only a guard.
            double dWork = 0;

            if (!Double.TryParse(nHeight.ToString(), out dWork))
            {
                dWork = 0;
            }

            // Zero is taken to mean no stored size and gives GridLength.Auto. For example, 0
            // becomes Auto, and GetDetailPanelHeight then reads Auto back as 0.
            if (dWork == 0)
            {
                this.DetailPanelHeight = GridLength.Auto;
                return;
            }

            // A positive value becomes a pixel length, for example 250 gives 250 pixels. A
            // negative value reaches the GridLength constructor, which rejects negative numbers.
            this.DetailPanelHeight = new GridLength(dWork);
        }

        /// <summary>
        /// 詳細パネルのサイズをint型にして返します。
        /// </summary>
        /// <returns>int型の高さ</returns>
        protected int GetDetailPanelHeight()
        {
            int nWork = 0;
            double dWork = 0;

            // Only pixel lengths give a number. Auto and star sizes return 0, which
            // SetDetailPanelHeight maps back to Auto.
            if (this.DetailPanelHeight.GridUnitType == GridUnitType.Pixel)
            {
                dWork = Math.Truncate(this.DetailPanelHeight.Value);
                // The fraction is dropped first, for example 250.7 becomes 250. A height too large
                // for int, such as 3000000000, fails int.TryParse and falls back to 0.
                if (!int.TryParse(dWork.ToString(), out nWork))
                {
                    nWork = 0;
                }
            }

            // The result is 0 for non-pixel sizes, for overflow, and for a real zero height alike.
            return nWork;
        }

        /// <summary>
        /// 画面クローズ時の必要なレジストリ書き込み処理を記述する場合は、
        /// 派生先でオーバーライドします。
        /// </summary>
        protected virtual void WriteRegistry(){}
        #endregion

        #region CloseWorkSpaceイベントの実装
        /// <summary>
        /// CloseWorkSpaceCommandを取得します。
        /// </summary>
        public SimpleCommand<object, object> CloseWorkSpaceCommand
        {
            get
            {
                return this._closeWorkSpaceCommand;
            }
        }

        /// <summary>
        /// ウィンドウの破壊を伝搬するためのメカニズムです。
        /// 
        /// このイベントのリスナーはウィンドウの破壊が選択された場合に呼ばれる
        /// CloseWorkSpaceCommandが実行された後に呼び出されます。
        /// </summary>
        public event EventHandler<EventArgs> CloseWorkSpace;

        /// <summary>
        /// ワークスペースを終了させるコマンドの実装です。
        /// <para>終了可能な場合、レジストリ書き込み処理を行った後に
        /// CloseWorkSpaceイベントで上位ビューモデルへ通知します。</para>
        /// </summary>
        /// <param name="sender">コマンドを実行するオブジェクト</param>
        private void ExecuteCloseWorkSpaceCommand(object sender)
        {
            // Lets the derived class veto closing. On false, nothing is written and no listener is
            // told.
            if (!this.IsOnClosingExecute())
            {
                return;
            }
            // Registry writes happen only after the veto check and before listeners are told, so
            // state is stored before the workspace goes away.
            WriteRegistry();

            // The handler list is copied to a local before the null check, so the delegate tested
            // and the delegate invoked are the same even if handlers change in between.
            var closeRequested = this.CloseWorkSpace;
            if (closeRequested != null)
            {
                closeRequested(this, EventArgs.Empty);
            }
        }
        #endregion
    }
}
