/*
 * Base for view models nested inside another view model. Parent holds the owner and raises a
 * change notification. GetWorkspaceViewModel climbs the Parent chain to reach the outermost owner.
 */
using System.ComponentModel;
using Obtato.Seikyu.PresentationCore.ViewModels;
using Obtato.Seikyu.Presentation.Dialog;
namespace Obtato.Seikyu.Presentation.ViewModels
{
    public class ChildViewModelBase : ViewModelBaseEX
    {
        #region Field
        private ViewModelBaseEX _parent;
        private static PropertyChangedEventArgs _parentChangeArgs =
            ObservableHelper.CreateArgs<ChildViewModelBase>(x => x.Parent);
        #endregion Field

        #region Constructor
        public ChildViewModelBase()
        {
            // 処理無し。
        }
        #endregion Constructor

        #region Property
        /// <summary>
        /// 親の参照
        /// </summary>
        public ViewModelBaseEX Parent
        {
            get
            {
                return _parent;
            }

            set
            {
                if (this._parent != value)
                {
                    this._parent = value;
                    NotifyPropertyChanged(_parentChangeArgs);
                }
            }
        }
        #endregion Property


        public IWorkspace GetWorkspaceViewModel()
        {
            ChildViewModelBase viewModel = this;
            // Climbs while the parent is itself a child. For page → popup → workspace, the loop
            // stops at the popup and returns its Parent. A null top Parent gives null, and a
            // non-IWorkspace top Parent makes the cast throw.
            while (viewModel.Parent is ChildViewModelBase)
            {
                viewModel = (ChildViewModelBase)viewModel.Parent;
            }
            return (IWorkspace)viewModel.Parent;
        }
    }
}
