/*
 * Backs a pane that lists saved favorite searches. On the first Loaded event it loads the
 * favorites whose Visibility is true through the favorite DAO, and it builds a comma-separated
 * list of hidden columns from three registry flags, which column toggles later write back. Renames
 * are saved when cell editing ends, and removals are deleted in one DAO transaction. Every
 * instance registers add, remove and refresh handlers with the shared Mediator, so each open list
 * reacts to changes that any list broadcasts. IsReSort is pulsed to ask the view to re-sort after
 * rows change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using Unity;
using Obtato.Seikyu.BizLogic;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.FormList;
using Obtato.Seikyu.Presentation.MainWindow.Arguments;
using Obtato.Seikyu.Presentation.ViewModels;
using Obtato.Seikyu.PresentationCore.Commands;
using Obtato.Seikyu.PresentationCore.Controls;
using Obtato.Seikyu.PresentationCore.Dialog;

namespace Obtato.Seikyu.Presentation.FavoriteSearch
{
    /// <summary>
    /// お気に入り検索一覧ペインのViewModel
    /// </summary>
    public class FavoriteSearchListViewModel : WorkspaceViewModelBase
    {

        #region fields

        // お気に入り検索リスト
        private ObservableCollection<FavoriteViewModel> _favoriteList;
        /// <summary>
        /// Each property's change-event args are built once as a static shared by all instances and
        /// passed to NotifyPropertyChanged, so a setter does not allocate new args on every change.
        /// </summary>
        private static PropertyChangedEventArgs _favoriteListChangeArgs
            = ObservableHelper.CreateArgs<FavoriteSearchListViewModel>(x => x.FavoriteList);
        // 選択中のレコードリスト
        private SelectedRecordCollection _selectedRecords;
        private static PropertyChangedEventArgs _selectedRecordsChangeArgs
            = ObservableHelper.CreateArgs<FavoriteSearchListViewModel>(x => x.SelectedRecords);
        // 非表示列を管理するフィールド
        private string _hiddenFields;
        private static PropertyChangedEventArgs _hiddenFieldsChangeArgs
            = ObservableHelper.CreateArgs<FavoriteSearchListViewModel>(x => x.HiddenFields);
        // 編集中(にしている)かどうかを管理するフィールド
        private bool _isEditing;
        private static PropertyChangedEventArgs _isEditingChangeArgs
            = ObservableHelper.CreateArgs<FavoriteSearchListViewModel>(x => x.IsEditing);
        // 再ソートしたいときにオンにする
        private bool _isReSort;
        private static PropertyChangedEventArgs _isReSortChangedEventArgs
            = ObservableHelper.CreateArgs<FavoriteSearchListViewModel>(x => x.IsReSort);

        #endregion


        #region constructor

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FavoriteSearchListViewModel()
        {
            // 表示名とアイコンの設定
            this.DisplayName = "お気に入り検索";
            // RelativeOrAbsolute lets the leading-slash resource path be accepted as a relative
            // URI instead of failing to parse as an absolute one.
            this.DisplayIconUri = new Uri("/Resources/Images/TabIcon/ContentsViewFavoriteSearchList.ico", UriKind.RelativeOrAbsolute);
            // ヘルプファイル参照
            this.Topic = HelpTopic.HD050010;

            InitializeCommandFunction();

            // The handlers are registered on the process-wide Mediator, so every live instance,
            // including the sender, receives each add, remove and refresh message.
            Mediator.Instance.RegisterHandler<Favorite>("AddFavoriteMessage", AddFavoriteViewModel);
            Mediator.Instance.RegisterHandler<List<FavoriteViewModel>>("RemoveFavoriteMessage", RemoveFavoriteViewModel);
            Mediator.Instance.RegisterHandler<object>("RefreshFavoriteMessage", RefreshFavoriteViewModel);
        }

        #endregion


        #region method

        #region event

        // イベントを受け取ったときに実行する処理

        /// <summary>
        /// Loadedイベントに対する処理
        /// </summary>
        /// <param name="args">イベント引数</param>
        void OnLoaded(EventToCommandArgs args)
        {
            // Returns as soon as IsLoaded is true, so a repeated Loaded event does not query the
            // database again or reset the hidden columns.
            if (this.IsLoaded) return;
            Logger.Info("お気に入り検索一覧の表示");
            // Bizロジックへの問い合わせを行う。
            try
            {
                 // リストを初期化
                InitializeFavoriteList();
            }
            catch (DataAccessException)
            {
                 // 特別に何かを行わない
            }
            // 表示列の設定を行う。
            InitializeHiddenColumns();

            // WindowのLoadedイベントに対する処理
            base.OnWindowLoaded();
        }

        /// <summary>
        /// FieldVisibilityChangedイベントに対する処理
        /// </summary>
        /// <param name="args">イベント引数</param>
        void FieldVisibilityChanged(EventToCommandArgs args)
        {
            Logger.Info("お気に入り検索一覧の列の表示切り替え");
            // The switch below reads Field.Name from these args, so the handler expects the grid's
            // FieldVisibilityChangedEventArgs.
            FieldVisibilityChangedEventArgs eventArgs = (args.EventArgs as FieldVisibilityChangedEventArgs);

            IRegistoryService registory = UnitySingleton.Instance.Container.Resolve<IRegistoryService>();

            // Only these three columns are persisted. Other columns are never saved, and
            // InitializeHiddenColumns never hides them on load.
            switch (eventArgs.Field.Name)
            {
            case "SearchTerms":
                // Stores true only for Visible, so both Collapsed and Hidden are saved as false
                // and come back as hidden.
                registory.TryWriteBool(RegistoryKey.StateFavoriteSearchColumnShowSearchCriteria, (eventArgs.NewVisibility == Visibility.Visible));
                break;
            case "DateCreated":
                registory.TryWriteBool(RegistoryKey.StateFavoriteSearchColumnShowDateCreated, (eventArgs.NewVisibility == Visibility.Visible));
                break;
            case "DateUpdated":
                registory.TryWriteBool(RegistoryKey.StateFavoriteSearchColumnShowDateUpdated, (eventArgs.NewVisibility == Visibility.Visible));
                break;
            default:
                break;
            }
        }

        /// <summary>
        /// EditModeEndingイベントに対する処理
        /// </summary>
        /// <param name="args">イベント引数</param>
        void EditModeEnding(EventToCommandArgs args)
        {
            Logger.Info("お気に入り検索名の編集");
            try
            {
                EditModeEventArgs eventArgs = args.EventArgs as EditModeEventArgs;
                // 変更されていないお気に入り検索はスキップ
                FavoriteViewModel viewModel = (eventArgs.Cell.Record.DataItem as FavoriteViewModel);
                // Returns when BackFavoriteName already equals the model's FavoriteName, so an
                // unchanged name causes no DateUpdated change, DB write or refresh broadcast.
                if (viewModel.BackFavoriteName == viewModel.Model.FavoriteName) return;

                // 更新日時を更新する
                viewModel.Model.DateUpdated = DateTime.Now;

                // DBに問い合わせる
                var manager = UnitySingleton.Instance.Container.Resolve<IDaoManager>();
                // A single Update call writes the renamed model, outside any transaction, unlike
                // the batch delete in RemoveFavoriteList.
                manager.GetDao<IFavoriteDao>().Update(viewModel.Model);

                // 他のお気に入り検索一覧を更新する
                Mediator.Instance.NotifyColleagues("RefreshFavoriteMessage", this);
            }
            catch (DataAccessException)
            {
                // On a failed write the same event args are treated as EditModeEndingEventArgs and
                // cancelled, so the grid does not leave edit mode with an unsaved name.
                EditModeEndingEventArgs eventArgs = args.EventArgs as EditModeEndingEventArgs;
                eventArgs.Cancel = true;
            }
        }



        #endregion


        // コマンドを初期化するメソッド
        private void InitializeCommandFunction()
        {
            // Each event command forwards the view's EventToCommandArgs to the matching private
            // handler above.
            this.LoadedCommand = new SimpleCommand<object, EventToCommandArgs>(x => this.OnLoaded(x));
            this.FieldVisibilityChangedCommand = new SimpleCommand<object, EventToCommandArgs>(x => this.FieldVisibilityChanged(x));
            this.EditModeEndingCommand = new SimpleCommand<object, EventToCommandArgs>(x => this.EditModeEnding(x));

            // お気に入り検索一覧にお気に入り検索名の編集モードに移るコマンド(ReadyToUseInputEditCommand)が発行された時に発行されるコマンド
            this.BeginEditCommand = new SimpleCommand<object, object>(x => this.IsEditing = true);

            // お気に入り解除ボタンが押された時に実行されるコマンド
            this.RemoveFavoriteCommand = new SimpleCommand<object, object>(x =>
            {
                // 何も選択されていなかったら処理を終わる
                if (SelectedRecords == null || SelectedRecords.Count < 1) return;
                // ユーザーに確認をとる
                var dialog = UnitySingleton.Instance.Container.Resolve<IDialogService>();
                // Deletion goes ahead only when the confirmation dialog returns Yes. Any other
                // result leaves the selection untouched.
                if (dialog.ShowG901("お気に入り検索") == MessageBoxResult.Yes)
                {
                    // お気に入り解除を行う
                    var list = new List<FavoriteViewModel>();
                    foreach (DataRecord record in SelectedRecords)
                    {
                        // Each selected DataRecord's DataItem is cast to FavoriteViewModel. The
                        // same list is used for the delete and for the broadcast.
                        list.Add((FavoriteViewModel)record.DataItem);
                    }
                    // 削除に失敗したらViewModelは生成しない
                    if (this.RemoveFavoriteList(list))
                    {
                        // お気に入り検索一覧を開いているワークスペース全てにお気に入り検索の解除を通知する
                        Mediator.Instance.NotifyColleagues("RemoveFavoriteMessage", list);
                    }
                }
            });

            // 「帳票一覧を開く」ボタンが押された時に実行されるコマンド
            this.OpenFavoriteCommand = new SimpleCommand<object, object>(x =>
            {
                PerformanceLogger.StartTime("帳票一覧表示");
                // 選択が1件でなければ処理を終わる
                if (SelectedRecords == null || SelectedRecords.Count != 1) return;
                var viewModel = UnitySingleton.Instance.Container.Resolve<FormListViewModel>();
                viewModel.Favorite = ((FavoriteViewModel)((DataRecord)SelectedRecords[0]).DataItem).Model;
                // InsertWorkspaceMessage carries this pane as the source and a new
                // FormListViewModel whose Favorite is the selected model. The command reaches this
                // point only when exactly one record is selected.
                Mediator.Instance.NotifyColleagues("InsertWorkspaceMessage", new InsertWorkspaceArgs(this, viewModel));
            });
        }

        /// <summary>
        /// ViewModelにお気に入りを追加する
        /// </summary>
        /// <param name="favorite"></param>
        private void AddFavoriteViewModel(Favorite favorite)
        {
            // FavoriteList stays null until this pane has loaded. An add message that arrives
            // earlier is dropped, and the later load reads the new row from the database. Unlike
            // the load, the added favorite is not filtered on Visibility.
            if (FavoriteList == null) return;
            FavoriteViewModel favoriteViewModel = UnitySingleton.Instance.Container.Resolve<FavoriteViewModel>();
            favoriteViewModel.Model = favorite;
            this.FavoriteList.Add(favoriteViewModel);
            this.IsReSort = true;
        }

        /// <summary>
        /// ViewModelからお気に入りを削除する
        /// </summary>
        /// <param name="list"></param>
        private void RemoveFavoriteViewModel(List<FavoriteViewModel> list)
        {
            if (FavoriteList == null) return;
            foreach (var favorite in list)
            {
                // Rows are matched by Model.ID rather than by reference, because the list can come
                // from another pane whose FavoriteViewModel objects are different instances.
                IEnumerable<FavoriteViewModel> target = from p in FavoriteList
                                                        where p.Model.ID == favorite.Model.ID
                                                        select p;
                // 削除条件に該当したものを削除
                foreach (var temp in target.ToList())
                {
                    // The matches are copied with ToList first, because removing items from
                    // FavoriteList while the deferred query still enumerates it would throw.
                    FavoriteList.Remove(temp);
                }
            }
        }

        /// <summary>
        /// ViewModelを再取得・更新する。
        /// </summary>
        /// <param name="args"></param>
        private void RefreshFavoriteViewModel(object args)
        {
            // Compares references, so the pane that sent the refresh after a rename keeps its own
            // rows, and every other pane reloads.
            if (args == this) return;
            // Reloading assigns a whole new collection, so the FavoriteList setter raises a change
            // and the view rebinds to fresh rows.
            this.InitializeFavoriteList();
            this.IsReSort = true;
        }

        // リストを初期化する。
        private void InitializeFavoriteList()
        {
            // The new empty collection is assigned before the query runs. If the query throws
            // DataAccessException, OnLoaded swallows it and the pane shows an empty list rather
            // than null.
            FavoriteList = new ObservableCollection<FavoriteViewModel>();
            // Favorites whose Visibility is false are left out of the pane.
            List<Favorite> models = UnitySingleton.Instance.Container.Resolve<IDaoManager>().GetDao<IFavoriteDao>().GetQuery().Where(x => x.Visibility).ToList<Favorite>();
            foreach (Favorite model in models)
            {
                FavoriteViewModel favoriteViewModel = UnitySingleton.Instance.Container.Resolve<FavoriteViewModel>();
                favoriteViewModel.Model = model;
                FavoriteList.Add(favoriteViewModel);
            }
        }

        /// <summary>
        /// 表示列の設定を行う。
        /// </summary>
        private void InitializeHiddenColumns()
        {
            // The same local variable receives each of the three flags in turn. A column is added
            // to the hidden list whenever its flag reads false.
            bool registoryVisible;
            List<string> hiddenFileds = new List<string>();

            var registory = UnitySingleton.Instance.Container.Resolve<IRegistoryService>();

            registory.TryReadBool(RegistoryKey.StateFavoriteSearchColumnShowSearchCriteria, out registoryVisible);
            if (!registoryVisible)
            {
                hiddenFileds.Add("SearchTerms");
            }

            registory.TryReadBool(RegistoryKey.StateFavoriteSearchColumnShowDateCreated, out registoryVisible);
            if (!registoryVisible)
            {
                hiddenFileds.Add("DateCreated");
            }

            registory.TryReadBool(RegistoryKey.StateFavoriteSearchColumnShowDateUpdated, out registoryVisible);
            if (!registoryVisible)
            {
                hiddenFileds.Add("DateUpdated");
            }

            var sb = new StringBuilder();
            foreach (var item in hiddenFileds)
            {
                // Each name is added with a leading comma. For example, if SearchTerms and
                // DateUpdated are hidden, the builder holds ",SearchTerms,DateUpdated".
                sb.Append("," + item);
            }
            // Dropping the first character turns the example into "SearchTerms,DateUpdated". When
            // no column is hidden the builder is empty, nothing is removed, and HiddenFields
            // becomes an empty string.
            if (sb.Length > 0) { sb.Remove(0, 1); }
            this.HiddenFields = sb.ToString();
        }



        /// <summary>
        /// お気に入りを削除する(トランザクション)
        /// </summary>
        /// <param name="list">削除するお気に入り</param>
        /// <returns>削除が成功だったらtrue，失敗ならfalse</returns>
        private bool RemoveFavoriteList(List<FavoriteViewModel> list)
        {
            Logger.Info("お気に入り検索一覧のデータの削除");
            // Bizロジックへの問合せ
            try
            {
                IDaoManager manager = UnitySingleton.Instance.Container.Resolve<IDaoManager>();
                // All deletes run inside one Transaction call that receives its own DAO factory.
                manager.Transaction((IDaoFactory factory) =>
                {
                    var dao = factory.GetDao<IFavoriteDao>();
                    foreach (var favorite in list)
                    {
                        dao.Delete(favorite.Model);
                    }
                });
                // The method returns true only if the Transaction call ends without a
                // DataAccessException. On that exception it returns false, and the caller then
                // skips the remove broadcast, so the rows stay on screen. Other exception types
                // are not caught here.
                return true;
            }
            catch (DataAccessException)
            {
                // 特別に何かを行わない
                return false;
            }
        }


        #endregion


        #region property

        // 登録されているお気に入りリスト
        public ObservableCollection<FavoriteViewModel> FavoriteList
        {
            get { return _favoriteList; }
            set
            {
                // Compares references, so assigning the same collection again raises no change.
                // InitializeFavoriteList always assigns a new collection, which always raises one.
                if (_favoriteList != value)
                {
                    _favoriteList = value;
                    this.NotifyPropertyChanged(_favoriteListChangeArgs);
                }
            }
        }


        // 選択中のレコードを管理するプロパティ
        public SelectedRecordCollection SelectedRecords
        {
            get { return _selectedRecords; }
            set
            {
                // The grid's selection collection is stored as given. The commands read Count and
                // DataItem from it at the moment they run.
                if (_selectedRecords != value)
                {
                    _selectedRecords = value;
                    this.NotifyPropertyChanged(_selectedRecordsChangeArgs);
                }
            }
        }


        // 非表示列を管理してるプロパティ
        public string HiddenFields
        {
            get { return _hiddenFields; }
            set
            {
                // Strings compare by value, so rebuilding an identical hidden-column list does not
                // notify the view.
                if (_hiddenFields != value)
                {
                    _hiddenFields = value;
                    this.NotifyPropertyChanged(_hiddenFieldsChangeArgs);
                }
            }
        }


        // 編集中かどうかを管理してるプロパティ
        public bool IsEditing
        {
            get { return _isEditing; }
            set
            {
                // BeginEditCommand only ever sets this to true.
                if (_isEditing != value)
                {
                    _isEditing = value;
                    this.NotifyPropertyChanged(_isEditingChangeArgs);
                }
            }
        }

        /// <summary>
        /// リストを再ソートしたいときにオンにするフィールド
        /// </summary>
        public bool IsReSort
        {
            get { return _isReSort; }
            set
            {
                // Works as a pulse: the change is raised while the field holds the assigned value,
                // and the field is then reset to false without a second notification. Every
                // assignment notifies, even a repeated true, and the getter returns false once the
                // assignment has finished.
                _isReSort = value;
                this.NotifyPropertyChanged(_isReSortChangedEventArgs);
                _isReSort = false;
            }
        }

        #endregion

        #region command

        /// <summary>
        /// The command properties have private setters and raise no change notification. They are
        /// assigned once by InitializeCommandFunction in the constructor, before any view can bind
        /// to them.
        /// </summary>
        public ICommand LoadedCommand { get; private set; }

        public ICommand FieldVisibilityChangedCommand { get; private set; }

        public ICommand EditModeEndingCommand { get; private set; }

        /// <summary>
        /// Bound to the grid's request to begin editing a favorite name. Its only effect is setting
        /// IsEditing to true.
        /// </summary>
        public ICommand BeginEditCommand { get; private set; }

        /// <summary>
        /// Does nothing when nothing is selected. Otherwise it asks for confirmation, deletes the
        /// favorites in one transaction, and broadcasts the removed rows.
        /// </summary>
        public ICommand RemoveFavoriteCommand { get; private set; }

        /// <summary>
        /// Starts the performance timer before the selection check, then opens a form list
        /// workspace only when exactly one row is selected.
        /// </summary>
        public ICommand OpenFavoriteCommand { get; private set; }
        #endregion
    }
}
