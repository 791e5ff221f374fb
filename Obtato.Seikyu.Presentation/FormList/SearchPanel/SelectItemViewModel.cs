/*
 * Gives a search item a radio-style choice over the names of an enum. SelectItemCollection builds
 * one SelectItemViewModel per enum name, and when an item becomes checked its parsed enum value
 * goes into SelectedValue. That setter then unchecks every other item and writes the chosen name
 * into the parent SearchItemViewModel, whose SelectedItemName setter rebuilds its Title.
 * SearchItemViewModel makes itself the Parent of the ConditionViewModel it receives, which links a
 * collection to its header. Initialize must run before SelectedValue is set, because the setter
 * walks the item collection and parses names against EnumType.
 */
namespace Obtato.Seikyu.Presentation.FormList.SearchPanel
{
    using Obtato.Seikyu.Presentation.ViewModels;

    using Obtato.Seikyu.Presentation.Dialog;
    using System.Collections.ObjectModel;

    public class SelectItemViewModel : ChildViewModelBase
    {
        private bool _isChecked;
        /// <summary>
        /// Built once and shared by all instances, so each change notice reuses the same args.
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs _isCheckedChangeArgs = ObservableHelper.CreateArgs<SelectItemViewModel>(x => x.IsChecked);

        public SelectItemViewModel()
        {
        }

	    public bool IsChecked
	    {
		    get
            { 
		    return _isChecked; 
            }
		    set
		    {
			    // Notifying only on a real change keeps the collection's handler from reacting to
			    // repeated sets and ends the round trip between items and SelectedValue.
			    if (_isChecked != value)
			    {
				    _isChecked = value;
				    NotifyPropertyChanged( _isCheckedChangeArgs );
			    }
		    }
	    }
    }

    public class SelectItemCollection : ChildViewModelBase
    {
        private int _selectedValue;
        private static System.ComponentModel.PropertyChangedEventArgs _selectedValueChangeArgs = ObservableHelper.CreateArgs<SelectItemCollection>(x => x.SelectedValue);
        private ObservableCollection<SelectItemViewModel> _chohyoSelectViewModel;
        private static System.ComponentModel.PropertyChangedEventArgs _chohyoSelectViewModelChangeArgs = ObservableHelper.CreateArgs<SelectItemCollection>(x => x.ChohyoSelectViewModel);

        public SelectItemCollection()
        {
        }

        /// <summary>
        /// If the first name's value equals the current SelectedValue, which is 0 on a fresh
        /// instance, checking it at the end is not a change, so the parent name and the other items
        /// are left as they are.
        /// </summary>
        public void Initialize(System.Type enumType)
        {
            // A new collection on each call, so calling Initialize again replaces the earlier
            // items.
            ChohyoSelectViewModel = new ObservableCollection<SelectItemViewModel>();
            EnumType = enumType;

            var enumNames = System.Enum.GetNames(enumType);
            foreach (var enumName in enumNames)
            {
                var _selectItem = new SelectItemViewModel();
                _selectItem.DisplayName = enumName;
                // Fires for any property of the item, including DisplayName, but acts only while
                // the sender is checked; unchecked notices are ignored.
                _selectItem.PropertyChanged += (sender, e) =>
                {
                    var p = sender as SelectItemViewModel;
                    if (p.IsChecked)
                    {
                        // When SelectedValue is set from outside, the matching item gets checked
                        // and this handler sets the same value again, which the setter's guard
                        // ignores.
                        SelectedValue = (int)System.Enum.Parse(enumType, p.DisplayName);
                    }
                };
                ChohyoSelectViewModel.Add(_selectItem);
            }
            // Throws for an enum with no members, because the collection is then empty.
            var _vm = ChohyoSelectViewModel[0];
            _vm.IsChecked = true;
        }

        private void ChengeSelectedValue(int selectedValue)
        {
            if (Parent != null)
            {
                // The name is looked up from the value, so a value with no enum member yields null
                // here.
                string _selectedName = System.Enum.GetName(EnumType, selectedValue);
                // The "指定しない" member maps to an empty name, so the parent's title ends right after
                // the colon.
                if (_selectedName == "指定しない")
                {
                    _selectedName = string.Empty;
                }
                ((SearchItemViewModel)(object)this.Parent).SelectedItemName = _selectedName;
            }

            foreach (var vm in _chohyoSelectViewModel)
            {
                // Only the item whose parsed value matches stays checked; with members X=0, Y=1
                // and Z=2, selecting 2 leaves only Z checked.
                vm.IsChecked = (int)System.Enum.Parse(EnumType, vm.DisplayName) == selectedValue;
            }
        }

        /// <summary>
        /// Write-only from outside; read by the handler and by ChengeSelectedValue.
        /// </summary>
        public System.Type EnumType { private get; set; }

        public int SelectedValue
        {
            get
            { 
                return _selectedValue;
            }
            set
            {
                if (_selectedValue != value)
                {
                    _selectedValue = value;
                    // Items and parent are updated before the notice, so listeners see a
                    // consistent state.
                    ChengeSelectedValue(_selectedValue);
                    NotifyPropertyChanged( _selectedValueChangeArgs );
                }
            }
        }

        public ObservableCollection<SelectItemViewModel> ChohyoSelectViewModel
        {
            get
            { 
                return _chohyoSelectViewModel;
            }
            set
            {
                if (_chohyoSelectViewModel != value)
                {
                    _chohyoSelectViewModel = value;
                    NotifyPropertyChanged( _chohyoSelectViewModelChangeArgs );
                }
            }
        }
    }

    public class SearchItemViewModel : ChildViewModelBase
    {
        private bool _isOpen;
        private static System.ComponentModel.PropertyChangedEventArgs _isOpenChengeArgs = ObservableHelper.CreateArgs<SearchItemViewModel>(x => x.IsOpen);


        private string _title;
        private static System.ComponentModel.PropertyChangedEventArgs _titleChengeArgs = ObservableHelper.CreateArgs<SearchItemViewModel>(x => x.Title);
        

        private string _selectedItemName;
        private static System.ComponentModel.PropertyChangedEventArgs _selectedItemNameChangeArgs = ObservableHelper.CreateArgs<SearchItemViewModel>(x => x.SelectedItemName);


        private ChildViewModelBase _conditionViewModel;
        private static System.ComponentModel.PropertyChangedEventArgs _conditionViewModelChengeArgs = ObservableHelper.CreateArgs<SearchItemViewModel>(x => x.ConditionViewModel);

        public SearchItemViewModel()
        {
        }

        /// <summary>
        /// With DisplayName "Status" and selected name "Open", Title becomes "Status：Open", using a
        /// full-width colon; an empty name gives "Status：".
        /// </summary>
        public void SetTitle()
        {
            this.Title = this.DisplayName + "：" + this._selectedItemName;
        }

	    public bool IsOpen
	    {
		    get
            { 
		    return _isOpen; 
            }
		    set
		    {
			    if (_isOpen == value)
                {
                    return;
                }

                _isOpen = value;
                NotifyPropertyChanged( _isOpenChengeArgs );
		    }
	    }

        
	    public string Title
	    {
		    get
            { 
		    return _title; 
            }
		    set
		    {
			    if (_title != value)
			    {
				    _title = value;
				    NotifyPropertyChanged( _titleChengeArgs );
			    }
		    }
	    }

        
	    public string SelectedItemName
	    {
		    get
            { 
		    return _selectedItemName; 
            }
		    set
		    {
			    if (_selectedItemName != value)
			    {
				    _selectedItemName = value;
				    NotifyPropertyChanged( _selectedItemNameChangeArgs );
                    // Title is rebuilt after the name notice, so the header follows every name
                    // change.
                    SetTitle();   
			    }
		    }
	    }


	    public ChildViewModelBase ConditionViewModel
	    {
		    get
            { 
		    return _conditionViewModel; 
            }
		    set
		    {
			    if (_conditionViewModel != value)
			    {
				    _conditionViewModel = value;
				    NotifyPropertyChanged( _conditionViewModelChengeArgs );
                    // Parent is set on the new value after the notice, so the value must not be
                    // null.
                    _conditionViewModel.Parent = this;
			    }
		    }
	    }
    }
}
