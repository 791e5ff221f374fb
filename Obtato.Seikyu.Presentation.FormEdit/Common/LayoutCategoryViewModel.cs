/*
 * A view model for one form-type category of layouts. Initialize sets the form type, display name
 * and initial expansion, then loads one LayoutPanelViewModel per non-deleted layout info of that
 * type. SelectLayout marks the panel whose model ID matches and expands the category. Each
 * property setter raises change notification only when its value actually changes, using event
 * args cached once per class.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using Unity;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Model.Helpers;
using Obtato.Seikyu.Presentation.Dialog;
namespace Obtato.Seikyu.Presentation.FormEdit.Common
{
    public class LayoutCategoryViewModel : FormEditChildViewModel
    {
        private FormType _formType;
        /// <summary>
        /// The change args are built once from the property expression and reused for every
        /// notification.
        /// </summary>
        private static readonly PropertyChangedEventArgs _formTypeChangeArgs = ObservableHelper.CreateArgs<LayoutCategoryViewModel>( x => x.FormType );
        private bool _isExpanded;
        private static readonly PropertyChangedEventArgs _isExpandedChangeArgs = ObservableHelper.CreateArgs<LayoutCategoryViewModel>( x => x.IsExpanded );
        private bool _hasError;
        private static readonly PropertyChangedEventArgs _hasErrorChangeArgs = ObservableHelper.CreateArgs<LayoutCategoryViewModel>( x => x.HasError );
        private readonly ObservableCollection<LayoutPanelViewModel> _layoutTemplates = new ObservableCollection<LayoutPanelViewModel>();

        /// <summary>
        /// 帳票種別を取得または設定します。
        /// </summary>
        public FormType FormType
        {
            get { return _formType; }
            set
            {
                // Assigning the current value again raises no PropertyChanged.
                if( _formType != value )
                {
                    _formType = value;
                    NotifyPropertyChanged( _formTypeChangeArgs );
                }
            }
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if( _isExpanded != value )
                {
                    _isExpanded = value;
                    NotifyPropertyChanged( _isExpandedChangeArgs );
                }
            }
        }

        public ObservableCollection<LayoutPanelViewModel> LayoutTemplates
        {
            get { return _layoutTemplates; }
        }

        public bool HasError
        {
            get { return _hasError; }
            set
            {
                if( _hasError != value )
                {
                    _hasError = value;
                    NotifyPropertyChanged( _hasErrorChangeArgs );
                }
            }
        }

        /// <summary>
        /// テンプレートを初期化します。
        /// </summary>

        public void Initialize( FormType formType )
        {
            FormType = formType;
            DisplayName = FormType.ToDisplayString();
            // Only the category whose type equals Founder.FormType starts expanded; all others
            // start collapsed.
            IsExpanded = FormType == Founder.FormType;

            // Panels are appended, and LayoutTemplates is not cleared first, so each call adds
            // another set.
            this.LoadLayoutTemplateInfo( formType );
        }

        public void SelectLayout( LayoutBase layout )
        {
            // Every child is reassigned, so any previously selected panel is deselected. A match
            // expands the category, but nothing here collapses it.
            foreach( var child in LayoutTemplates )
            {
                child.IsSelected = child.Model.ID == layout.ID;
                if( child.IsSelected )
                {
                    this.IsExpanded = true;
                }
            }
        }
        /// <summary>
        /// LayoutTemplateInfoを読み込みます。
        /// </summary>
        /// <param name="formType">帳票種別</param>
        private void LoadLayoutTemplateInfo( FormType formType )
        {
            //レイアウトテンプレートInfo情報取得N+1問題
	    //レイアウトテンプレートInfoよりレイアウトテンプレートを取得
	    var daoManager = UnitySingleton.Instance.Container.Resolve<IDaoManager>();
            var layoutDao = daoManager.GetDao<ILayoutTemplateDao>();
            var layoutInfoDao = daoManager.GetDao<ILayoutTemplateInfoDao>();

	    // Form types are compared as int, and deleted infos are dropped. OrderNo fixes panel
	    // order; for example, OrderNo 3, 1, 2 yields panels in the order 1, 2, 3.
	    var layoutInfos = layoutInfoDao.GetQuery()
		.Where( x => (int)x.FormType == (int)formType && !x.Deleted )
		.OrderBy( x => x.OrderNo )
		.ToList();

            foreach (var layoutInfo in layoutInfos)
            {
                // One template query runs per info, matched by the shared ID. If no template has
                // that ID, FirstOrDefault gives null and the panel's Model is null.
                LayoutBase layoutTemplate = layoutDao.GetQuery()
                                                .Where( x => x.ID == layoutInfo.ID )
                                                .AsEnumerable()
                                                .Take(1)
                                                .FirstOrDefault();

                // Each panel comes from the container and passes through InitializeChild before
                // its Model is set and it is added.
                var vm = UnitySingleton.Instance.Container.Resolve<LayoutPanelViewModel>();
                InitializeChild( vm );
                vm.Model = layoutTemplate;
                this.LayoutTemplates.Add( vm );
            }
        }
    }
}
