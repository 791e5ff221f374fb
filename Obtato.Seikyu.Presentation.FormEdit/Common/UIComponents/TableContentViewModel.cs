/*
 * Base view model for content shown inside a table and tied to a parent TableViewModel.
 * TableLayout, LineArgs and TableBorder hold no state of their own and read and write straight
 * through to Table, so Table must be set before any of them is touched. Assigning Table copies
 * those settings and sets the column, row, footer and line options together. Assigning Model
 * triggers the Load hook. Nested table content children receive the same Table, and disposal drops
 * both references.
 */
using System.ComponentModel;
using Obtato.Seikyu.BizLogic.Undo;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Model;

namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    public class TableContentViewModel : FormChildViewModel,
	    ISelectable,
        ITableLayout,
        ITableBorder,
        ILineStyle
	{
        /// <summary>
        /// Protected so subclasses can read the component in Load and Save; setting it through
        /// Model also runs Load.
        /// </summary>
        protected ITableComponent _model;
        private static readonly PropertyChangedEventArgs _modelChangeArgs = ObservableHelper.CreateArgs<TableContentViewModel>(x => x.Model);
        public ITableComponent Model
        {
            get { return _model; }
            set
            {
                // The field is set before Load so overrides see the new component, and the notice
                // follows once loading is done.
                if (_model != value)
                {
                    _model = value;
                    Load();
                    NotifyPropertyChanged(_modelChangeArgs);
                }
            }
        }

        private TableViewModel _table;
        private static readonly PropertyChangedEventArgs _tableChangeArgs = ObservableHelper.CreateArgs<TableContentViewModel>(x => x.Table);
        public TableViewModel Table
        {
            get { return _table; }
            set
            {
                if (_table != value)
                {
                    // Stored before OnTableChanged, which reads Table to copy its settings and
                    // flags.
                    _table = value;
                    OnTableChanged();
                    NotifyPropertyChanged(_tableChangeArgs);
                }
            }
        }

        private bool _isSelected;
        private static readonly PropertyChangedEventArgs _isSelectedChangeArgs = ObservableHelper.CreateArgs<TableContentViewModel>(x => x.IsSelected);
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    NotifyPropertyChanged(_isSelectedChangeArgs);
                }
            }
        }

		/// <summary>
		/// Starts true while the other use flags start false, until OnTableChanged sets all four
		/// together.
		/// </summary>
		private bool _isUseLine = true;

        private static readonly PropertyChangedEventArgs _tableLayoutChangeArgs= ObservableHelper.CreateArgs<TableContentViewModel>(x => x.TableLayout);
	    public TableLayoutArgsViewModel TableLayout
        {
            // Throws NullReferenceException if Table has not been assigned yet.
            get { return Table.TableLayout; }
            set
            {
                // Writes to the parent table only when the value differs from what it already
                // holds, and only then raises the notice on this object.
                if (Table.TableLayout != value)
                {
                    Table.TableLayout = value;
                    NotifyPropertyChanged(_tableLayoutChangeArgs);
                }
            }

        }

        private static readonly PropertyChangedEventArgs _isUseLineChangeArgs = ObservableHelper.CreateArgs<TableContentViewModel>(x => x.IsUseLine);
        public bool IsUseLine
        {
            get { return _isUseLine; }
            set
            {
                if (_isUseLine != value)
                {
                    _isUseLine = value;
                    NotifyPropertyChanged(_isUseLineChangeArgs);
                }
            }
        }

		private static readonly PropertyChangedEventArgs _lineArgsChangeArgs = ObservableHelper.CreateArgs<TableViewModel>(x => x.LineArgs);
		[Hierarchy(StatusType = TargetType.Share)]
	    public LineArgsViewModel LineArgs
	    {
		    get { return Table.LineArgs; }
		    set
		    {
			    if (Table.LineArgs != value)
			    {
				    Table.LineArgs = value;
				    NotifyPropertyChanged(_lineArgsChangeArgs);
			    }
		    }
	    }

	    private static readonly PropertyChangedEventArgs _tableBorderChangeArgs= ObservableHelper.CreateArgs<TableContentViewModel>(x => x.TableBorder);
	    [Hierarchy(StatusType = TargetType.Share)]
	    public TableBorderArgsViewModel TableBorder
        {
            get { return Table.TableBorder; }
            set
            {
                if (Table.TableBorder != value)
                {
                    Table.TableBorder = value;
                    NotifyPropertyChanged(_tableBorderChangeArgs);
                }
            }
        }

        private bool _isUseTableColumn;
        private static readonly PropertyChangedEventArgs _isUseTableColumnChangeArgs = ObservableHelper.CreateArgs<TableContentViewModel>(x => x.IsUseTableColumn);
        public bool IsUseTableColumn
        {
            get { return _isUseTableColumn; }
            set
            {
                if (_isUseTableColumn != value)
                {
                    _isUseTableColumn = value;
                    NotifyPropertyChanged(_isUseTableColumnChangeArgs);
                }
            }
        }

        private bool _isUseTableRow;
        private static readonly PropertyChangedEventArgs _isUseTableRowChangeArgs = ObservableHelper.CreateArgs<TableContentViewModel>(x => x.IsUseTableRow);
        public bool IsUseTableRow
        {
            get { return _isUseTableRow; }
            set
            {
                if (_isUseTableRow != value)
                {
                    _isUseTableRow = value;
                    NotifyPropertyChanged(_isUseTableRowChangeArgs);
                }
            }
        }
        
        private bool _isUseTableFooter;
        private static readonly PropertyChangedEventArgs _isUseTableFooterChangeArgs = ObservableHelper.CreateArgs<TableContentViewModel>(x => x.IsUseTableFooter);
        public bool IsUseTableFooter
        {
            get { return _isUseTableFooter; }
            set
            {
                if (_isUseTableFooter != value)
                {
                    _isUseTableFooter = value;
                    NotifyPropertyChanged(_isUseTableFooterChangeArgs);
                }
            }
        }

	    /// <summary>
	    /// Empty hooks for subclasses to override; Load is called from the Model setter each time
	    /// the component changes.
	    /// </summary>
	    public virtual void Initialize()
	    {
	    }

	    public virtual void Save()
        {
        }

        protected virtual void Load()
        {
        }

        protected virtual void OnTableChanged()
        {
            // These go through the forwarding setters, which compare against Table's own values
            // and write back only on a difference.
            TableLayout = Table.TableLayout;
            LineArgs = Table.LineArgs;
            TableBorder = Table.TableBorder;

            // A supply form turns off every column, row, footer and line option, and any other
            // form turns all four on.
            if (Table.IsSupplyForm)
            {
                IsUseTableColumn = false;
                IsUseTableRow = false;
                IsUseTableFooter = false;
                IsUseLine = false;
            }
            else
            {
                IsUseTableColumn = true;
                IsUseTableRow = true;
                IsUseTableFooter = true;
                IsUseLine = true;
            }
        }
        
        protected override void InitializeChild(FormEditChildViewModel child)
        {
            base.InitializeChild(child);
            
            // Runs after the base setup, and only table content children are given this Table, so
            // their forwarded layout, line and border settings reach the same parent.
            if(child is TableContentViewModel)
            {
                ((TableContentViewModel)child).Table = Table;
            }
        }
        
        protected override void OnDispose()
        {
            base.OnDispose();
            // Fields are cleared directly rather than through the setters, so no Load,
            // OnTableChanged or change notice runs during disposal.
            _table = null;
            _model = null;
        }
    }
}
