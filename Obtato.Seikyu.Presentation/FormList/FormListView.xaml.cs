/*
 * Hosts the form list workspace. It resolves a search panel view model for the left area and a
 * detail list view model for the top area from the Unity container, and sets itself as Parent of
 * both. Refreshes are routed to the detail list: form add, change and list-update messages from
 * the Mediator re-run QueryData, while remove messages pass their ids to the detail list directly.
 * Setting Favorite hands a copied search condition to the search panel and then requeries. The
 * close command calls WriteRegistry on the detail list before raising CloseWorkSpace.
 */
namespace Obtato.Seikyu.Presentation.FormList
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using Unity;
    using Obtato.Seikyu.BizLogic.DI;
    using Obtato.Seikyu.Presentation.Dialog;
    using Obtato.Seikyu.Presentation.FormList.DetailList;
    using Obtato.Seikyu.Presentation.FormList.SearchPanel;
    using Obtato.Seikyu.Presentation.ViewModels;

    public class FormListViewModel : WorkspaceViewModelBase
    {
        #region フィールド
        #region PropertyChangedEventArgs

        /// <summary>
        /// Built once per class and reused for every change notification of these three properties.
        /// </summary>
        private static readonly PropertyChangedEventArgs _favoriteChangeArgs = ObservableHelper.CreateArgs<FormListViewModel>(x => x.Favorite);
        private static readonly PropertyChangedEventArgs _leftAreaViewModelChengeArgs = ObservableHelper.CreateArgs<FormListViewModel>(x => x.LeftAreaViewModel);
        private static readonly PropertyChangedEventArgs _topAreaViewModelChangeArgs = ObservableHelper.CreateArgs<FormListViewModel>(x => x.TopAreaViewModel);

        #endregion

        #region Binding変数

        // 外部から渡される検索条件と保存時条件
        private Obtato.Seikyu.Model.Favorite _favorite;

        // 左エリア
        private ChildViewModelBase _leftAreaViewModel;

        // 上エリア
        private ChildViewModelBase _topAreaViewModel;

        #endregion

        /// <summary>
        /// Assigned in InitializeViewModel, which the constructor runs, so the getter returns it
        /// from then on.
        /// </summary>
        private Obtato.Seikyu.PresentationCore.Commands.SimpleCommand<object, object> _closeWorkSpaceCommand;

        #endregion
        #region コンストラクタ
        #region Public

        public FormListViewModel()
            : base()
        {
            Logger = UnitySingleton.Instance.Container.Resolve<Slf.ILogger>();
            Logger.Info("帳票一覧画面表示");
            DisplayName = "帳票一覧";
            Topic = Obtato.Seikyu.PresentationCore.Dialog.HelpTopic.SCR_00_024_000;
            DisplayIconUri = new Uri("/Resources/Images/TabIcon/ViewQuoteMenuIcon.ico", UriKind.RelativeOrAbsolute);
            // Runs before the Mediator registrations, so any message handled afterwards finds both
            // child view models already assigned.
            InitializeViewModel();
            
            // Each handler is registered under one of these message names, with the payload type
            // given as the type argument.
            Dialog.Mediator.Instance.RegisterHandler<System.Collections.Generic.List<Obtato.Seikyu.Model.FormBase>>("AddFormMessge", AddFormMessageHandler);
            Dialog.Mediator.Instance.RegisterHandler<System.Collections.Generic.List<System.Guid>>("RemoveFormMessge", RemoveFormMessageHandler);
            Dialog.Mediator.Instance.RegisterHandler<object>("ChangeFormMessge", ChangeFormMessageHandler);
            Dialog.Mediator.Instance.RegisterHandler<System.Collections.Generic.List<System.Guid>>("UpdateFormListMessge", UpdateFormListMessageHandler);
        }

        #endregion

        #region Private

        #endregion
        #endregion

        #region メソッド
        #region Public
        #region Override

        /// <summary>
        /// ViewModelの初期化
        /// </summary>
        private void InitializeViewModel()
        {
            // Resolved through the container and then given this workspace as Parent, so the child
            // can reach back to it.
            LeftAreaViewModel = UnitySingleton.Instance.Container.Resolve<SearchPanelViewModel>();
            LeftAreaViewModel.Parent = this;

            TopAreaViewModel = UnitySingleton.Instance.Container.Resolve<DetailListViewModel>();
            TopAreaViewModel.Parent = this;

            // The can-execute predicate ignores its argument and returns true, so the command is
            // always available.
            _closeWorkSpaceCommand = new Obtato.Seikyu.PresentationCore.Commands.SimpleCommand<object, object>(
                x => true,
                x => ExecuteCloseWorkSpaceCommand(x));
            // MakeWeak also receives a delegate that unsubscribes from CloseWorkSpace; raising
            // CloseWorkSpace from the close command therefore runs OnCloseWorkspace on this
            // instance.
            this.CloseWorkSpace += Obtato.Seikyu.PresentationCore.Commands.EventHandlerUtils.MakeWeak<EventArgs>(this.OnCloseWorkspace, eh => CloseWorkSpace -= eh);
        }

        /// <summary>
        ///  Windowロード時に行うメソッド
        /// </summary>
        protected override void OnWindowLoaded()
        {
            base.OnWindowLoaded();        
        }

        /// <summary>
        /// 見積書作成を行った際に呼び出されるハンドラ
        /// </summary>
        public void AddFormMessageHandler(System.Collections.Generic.List<Obtato.Seikyu.Model.FormBase> form)
        {
            // The payload list is not read; the whole detail list is requeried instead.
            QueryData();
        }

        /// <summary>
        /// 見積書削除時に呼び出されるハンドラ
        /// </summary>
        public void RemoveFormMessageHandler(System.Collections.Generic.List<Guid> id)
        {
            // Unlike the other handlers this one does not requery: it passes the id list to
            // DeleteViewItem on the detail list.
            if (this.TopAreaViewModel != null)
            {
                ((DetailListViewModel)this.TopAreaViewModel).DeleteViewItem(id);
            }
        }

        /// <summary>
        /// 見積書変更を行った際に呼び出されるハンドラ
        /// </summary>
        public void ChangeFormMessageHandler(Object pram)
        {
            // With no detail list there is nothing to refresh, so the message is dropped; the
            // parameter is never read.
            if (this.TopAreaViewModel == null)
            {
                return;
            }
            QueryData();

        }

        /// <summary>
        /// 帳票を複数削除したときを呼び出されるハンドラ
        /// </summary>
        public void UpdateFormListMessageHandler(System.Collections.Generic.List<Guid> id)
        {
            // The ids are not read; after several forms are removed the full list is requeried.
            QueryData();
        }

        #endregion

        /// <summary>
        /// 見積データ取得メソッド
        /// </summary>
        public void QueryData()
        {
            // TopAreaViewModel is typed as ChildViewModelBase, so it is cast to
            // DetailListViewModel; the null check makes a call before the child exists do nothing.
            if (this.TopAreaViewModel != null)
            {
                ((DetailListViewModel)this.TopAreaViewModel).QueryData();
            }
        }

        #endregion

        #region Protected
        #endregion

        #region Private
        #endregion
        #endregion

        #region Properties

        #region Binding Property変数
        /// <summary>
        /// When a different reference is assigned, stores a deep copy, notifies, casts
        /// LeftAreaViewModel to SearchPanelViewModel to pass it the copy as its search condition,
        /// and then requeries the detail list.
        /// </summary>
        public Obtato.Seikyu.Model.Favorite Favorite
        {
            get { return _favorite; }
            set
            {
                // インスタンスが変更された場合
                if (_favorite != value)
                {
                    if (_favorite == null)
                    {
                        _favorite = UnitySingleton.Instance.Container.Resolve<Obtato.Seikyu.Model.Favorite>();
                    }

                    // Do not change the original instance, and create a copy once.
                    _favorite = Obtato.Seikyu.Model.Helpers.DeepCopyHelper.DeepCopy<Obtato.Seikyu.Model.Favorite>(value);

                    // プロパティ変更通知
                    NotifyPropertyChanged(_favoriteChangeArgs);

                    // 検索条件を左エリアにセットする
                    ((SearchPanelViewModel)this.LeftAreaViewModel).SetSearchCondition(_favorite);

                    // 表示の変更が必要になった時、再描画をさせたいのでFavoriteを通った時に動く
                    this.QueryData();
                }
            }
        }

        /// <summary>
        /// Assigning the same instance again raises no notification; the same holds for
        /// TopAreaViewModel.
        /// </summary>
        public ChildViewModelBase LeftAreaViewModel
        {
            get { return _leftAreaViewModel; }
            set
            {
                if (_leftAreaViewModel != value)
                {
                    _leftAreaViewModel = value;
                    NotifyPropertyChanged(_leftAreaViewModelChengeArgs);
                }
            }
        }

        public ChildViewModelBase TopAreaViewModel
        {
            get { return _topAreaViewModel; }
            set
            {
                if (_topAreaViewModel != value)
                {
                    _topAreaViewModel = value;
                    NotifyPropertyChanged(_topAreaViewModelChangeArgs);
                }
            }
        }
        #endregion

        public Obtato.Seikyu.PresentationCore.Commands.SimpleCommand<object, object> CloseWorkSpaceCommand
        {
            get
            {
                return _closeWorkSpaceCommand;
            }
        }

        /// <summary>
        /// WriteRegistry runs before the event is raised, so the detail list state is written
        /// before any subscriber, OnCloseWorkspace included, reacts.
        /// </summary>
        private void ExecuteCloseWorkSpaceCommand(object sender)
        {
            ((DetailListViewModel)this.TopAreaViewModel).WriteRegistry();

            // Copied into a local so that the null check and the call use the same delegate.
            EventHandler<EventArgs> eventHandler = this.CloseWorkSpace;

            if (eventHandler != null)
            {
                eventHandler(this, EventArgs.Empty);
            }
        }

        #endregion

        #region イベント
        /// <summary>
        /// Within this class it is raised only from ExecuteCloseWorkSpaceCommand.
        /// </summary>
        public event EventHandler<EventArgs> CloseWorkSpace;
        #endregion
    }
}
