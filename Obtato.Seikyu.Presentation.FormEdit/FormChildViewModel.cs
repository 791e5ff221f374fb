/*
 * Base for form-edit children that need the parent MainContentViewModel. Setting ParentContent
 * runs the OnParentContentChanged hook and then raises the change notification. InitializeChild
 * hands the current parent down to any child that is itself a FormChildViewModel, and disposal
 * clears the reference.
 */
using System.ComponentModel;
using System.Linq.Expressions;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.FormEdit.Common;

namespace Obtato.Seikyu.Presentation.FormEdit
{
    public class FormChildViewModel : FormEditChildViewModel
    {
        private MainContentViewModel _parentContent; //親のMainContentViewModel
        private static readonly PropertyChangedEventArgs _parentContentChangeArgs = ObservableHelper.CreateArgs<FormChildViewModel>(x => x.ParentContent);

        public MainContentViewModel ParentContent
        {
            get { return _parentContent; }
            set
            {
                if (_parentContent != value)
                {
                    _parentContent = value;
                    // The hook runs before listeners are notified, so subclasses can update their
                    // own state before bindings see the new parent.
                    OnParentContentChanged();
                    NotifyPropertyChanged(_parentContentChangeArgs);
                }
            }
        }

        protected override void InitializeChild(FormEditChildViewModel child)
        {
            base.InitializeChild(child);

            // Children that are not FormChildViewModel get only the base initialization; the value
            // copied is the parent at this moment.
            FormChildViewModel formChild = child as FormChildViewModel;
            if (formChild != null)
            {
                formChild.ParentContent = ParentContent;
            }
        }
        
        protected virtual void OnParentContentChanged()
        {
        }

        protected override void OnDispose()
        {
            base.OnDispose();
            // Runs after base disposal; setting null still goes through the setter, so the hook
            // and the notification fire once more.
            ParentContent = null;
        }
    }
}
