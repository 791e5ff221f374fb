/*
 * Keeps a view model for one table row that owns its cell view models and acts as a single place
 * to read and set style for the whole row. Style setters push each new value down to every cell,
 * while the getters for Background, Foreground and the two theme flags derive their value from the
 * cells, giving one shared value only when all relevant cells agree and a fixed default otherwise.
 * Initialize and Load raise IsLoading around their work so that setting defaults or loaded values
 * is not pushed into the cells. Save writes layout and cells back into an ITableRowInfo model, and
 * Load rebuilds cell view models from one, choosing a cell type from the control each cell holds.
 */
using Infragistics.Windows.DataPresenter;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.BizLogic.Undo;
using System.Windows.Media;
using Obtato.Seikyu.Presentation.FormEdit.Helpers;
using Obtato.Seikyu.BizLogic.Conversion;
using Obtato.Seikyu.Presentation.Dialog;

namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    /// <summary>
    /// Acts as the row-level target for background and text style edits, and as the parent that
    /// hands its layout, ParentContent and itself to each cell.
    /// </summary>
    public class TableRowViewModel : TableContentViewModel, ITableRowLayout, IBackground, ITextStyle
    {
        //列はモデルを使用していないので別にプロパティを作っておく
        private readonly ObservableCollection<TableCellViewModel> _tableCells = new ObservableCollection<TableCellViewModel>();
        [Hierarchy(StatusType = TargetType.Complex)]
        public ObservableCollection<TableCellViewModel> TableCells
        {
            get { return _tableCells; }
        }

        private bool _isLoading;
        /// <summary>
        /// While true, every On...Changing and On...Changed hook below returns at once, so
        /// row-level assignments made during Initialize or Load do not overwrite the cells' own
        /// values.
        /// </summary>
        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                if (_isLoading != value)
                {
                    _isLoading = value;
                    NotifyPropertyChanged(_isLoadingChangeArgs);
                }
            }

        }
        /// <summary>
        /// Each property caches its PropertyChangedEventArgs in a static field, so raising a
        /// notification allocates nothing; the setters raise it only when the stored value actually
        /// changes.
        /// </summary>
        private static readonly PropertyChangedEventArgs _isLoadingChangeArgs = ObservableHelper.CreateArgs<TableRowViewModel>(x => x.IsLoading);
        private TableRowLayoutArgsViewModel _tableRowLayout;
        /// <summary>
        /// InitializeChild gives each cell this same object, so cells share the row's section count
        /// and height; a new instance assigned later reaches only cells initialized after that.
        /// </summary>
        [Hierarchy(StatusType = TargetType.Complex)]
        public TableRowLayoutArgsViewModel TableRowLayout
        {
            get { return _tableRowLayout; }
            set
            {
                if (_tableRowLayout != value)
                {
                    _tableRowLayout = value;
                    NotifyPropertyChanged(_tableRowLayouttChangeArgs);
                }
            }
        }
        private static readonly PropertyChangedEventArgs _tableRowLayouttChangeArgs = ObservableHelper.CreateArgs<TableRowViewModel>(x => x.TableRowLayout);


        private bool _isUseTableRowPanel;
        /// <summary>
        /// Set by OnTableChanged from the table's IsSupplyForm flag: false for supply forms, true
        /// for all others.
        /// </summary>
        public bool IsUseTableRowPanel
        {
            get { return _isUseTableRowPanel; }
            set
            {
                if (_isUseTableRowPanel != value)
                {
                    _isUseTableRowPanel = value;
                    NotifyPropertyChanged(_isUseTableRowPanelChangeArgs);
                }
            }
        }
        private static readonly PropertyChangedEventArgs _isUseTableRowPanelChangeArgs = ObservableHelper.CreateArgs<TableRowViewModel>(x => x.IsUseTableRowPanel);



        /// <summary>
        /// Starts true, unlike the other flags, which start false.
        /// </summary>
        private bool _isUseBackground = true;
        public bool IsUseBackground
        {
            get { return _isUseBackground; }
            set
            {
                if (_isUseBackground != value)
                {
                    _isUseBackground = value;
                    NotifyPropertyChanged(_isUseBackgroundChangeArgs);
                }
            }
        }
        private static readonly PropertyChangedEventArgs _isUseBackgroundChangeArgs = ObservableHelper.CreateArgs<TableRowViewModel>(x => x.IsUseBackground);


        private Brush _background;
        [Hierarchy(StatusType = TargetType.Property)]
        public virtual Brush Background
        {
            get
            {
                if (Table.IsSupplyForm)
                {
                    //供給システムの場合は背景を透明にする。
                    return DefaultBackground;
                }

                // A row with no cells has no shared colour, so it reports the transparent default.
                var firstCell = TableCells.AsEnumerable().FirstOrDefault();
                if (firstCell == null)
                {
                    return DefaultBackground;
                }

                // Only solid brushes can be compared by colour; a gradient, image or null brush in
                // the first cell falls back to the transparent default.
                if (!(firstCell.Background is SolidColorBrush))
                {
                    return DefaultBackground;
                }

                var backgroundColor = (firstCell.Background as SolidColorBrush).Color;

                // Unlike Foreground, cells with a null background are not skipped here: a null
                // fails the type test and counts as a mismatch. For example, cells red, red, red
                // give red, but red, null, red give Transparent.
                bool exist = TableCells.Any(x => !(x.Background is SolidColorBrush brush && Color.Equals(backgroundColor, brush.Color)));

                if (!exist)
                {
                    return firstCell.Background;
                }

                return DefaultBackground;

            }
            set
            {
                // OnBackgroundChanging runs before the field is assigned and receives both the old
                // and new brush; overrides see the old value still in place.
                if (_background != value)
                {
                    OnBackgroundChanging(_background, value);
                    _background = value;
                    NotifyPropertyChanged(_backgroundChangeArgs);
                }
            }
        }
        private static readonly PropertyChangedEventArgs _backgroundChangeArgs = ObservableHelper.CreateArgs<TableRowViewModel>(x => x.Background);


        private bool _isUseTextStyle = true;
        [Hierarchy(StatusType = TargetType.Property)]
        public bool IsUseTextStyle
        {
            get { return _isUseTextStyle; }
            set
            {
                if (_isUseTextStyle != value)
                {
                    _isUseTextStyle = value;
                    NotifyPropertyChanged(_isUseTextStyleChangeArgs);
                }
            }
        }
        private static readonly PropertyChangedEventArgs _isUseTextStyleChangeArgs = ObservableHelper.CreateArgs<TableRowViewModel>(x => x.IsUseTextStyle);


        private FontFamily _fontFamily;
        [Hierarchy(StatusType = TargetType.Property)]
        public FontFamily FontFamily
        {
            get { return _fontFamily; }
            set
            {
                // As with every style setter in this class, the cells are updated through the hook
                // before the row's own field changes and before the notification fires.
                if (_fontFamily != value)
                {
                    OnFontFamilyChanging(_fontFamily, value);
                    _fontFamily = value;
                    NotifyPropertyChanged(_fontFamilyChangeArgs);
                }
            }
        }
        private static readonly PropertyChangedEventArgs _fontFamilyChangeArgs = ObservableHelper.CreateArgs<TableRowViewModel>(x => x.FontFamily);


        private double _fontSize;
        [Hierarchy(StatusType = TargetType.Property)]
        public double FontSize
        {
            get { return _fontSize; }
            set
            {
                if (_fontSize != value)
                {
                    OnFontSizeChanging(_fontSize, value);
                    _fontSize = value;
                    NotifyPropertyChanged(_fontSizeChangeArgs);
                }
            }
        }
        private static readonly PropertyChangedEventArgs _fontSizeChangeArgs = ObservableHelper.CreateArgs<TableRowViewModel>(x => x.FontSize);


        private bool _isBold;
        [Hierarchy(StatusType = TargetType.Property)]
        public bool IsBold
        {
            get { return _isBold; }
            set
            {
                if (_isBold != value)
                {
                    OnIsBoldChanging(_isBold, value);
                    _isBold = value;
                    NotifyPropertyChanged(_isBoldChangeArgs);
                }
            }
        }
        private static readonly PropertyChangedEventArgs _isBoldChangeArgs = ObservableHelper.CreateArgs<TableRowViewModel>(x => x.IsBold);


        private bool _isItalic;
        [Hierarchy(StatusType = TargetType.Property)]
        public bool IsItalic
        {
            get { return _isItalic; }
            set
            {
                if (_isItalic != value)
                {
                    OnIsItalicChanging(_isItalic, value);
                    _isItalic = value;
                    NotifyPropertyChanged(_isItalicChangeArgs);
                }
            }
        }
        private static readonly PropertyChangedEventArgs _isItalicChangeArgs = ObservableHelper.CreateArgs<TableRowViewModel>(x => x.IsItalic);


        private bool _isUnderline;
        [Hierarchy(StatusType = TargetType.Property)]
        public bool IsUnderline
        {
            get { return _isUnderline; }
            set
            {
                if (_isUnderline != value)
                {
                    OnIsUnderlineChanging(_isUnderline, value);
                    _isUnderline = value;
                    NotifyPropertyChanged(_isUnderlineChangeArgs);
                }
            }
        }
        private static readonly PropertyChangedEventArgs _isUnderlineChangeArgs = ObservableHelper.CreateArgs<TableRowViewModel>(x => x.IsUnderline);


        private VerticalAlignment _verticalAlignment;
        [Hierarchy(StatusType = TargetType.Property)]
        public VerticalAlignment VerticalAlignment
        {
            get { return _verticalAlignment; }
            set
            {
                if (_verticalAlignment != value)
                {
                    OnVerticalAlignmentChanging(_verticalAlignment, value);
                    _verticalAlignment = value;
                    NotifyPropertyChanged(_verticalAlignmentChangeArgs);
                }
            }
        }
        private static readonly PropertyChangedEventArgs _verticalAlignmentChangeArgs = ObservableHelper.CreateArgs<TableRowViewModel>(x => x.VerticalAlignment);


        private HorizontalAlignment _horizontalAlignment;
        [Hierarchy(StatusType = TargetType.Property)]
        public HorizontalAlignment HorizontalAlignment
        {
            get { return _horizontalAlignment; }
            set
            {
                if (_horizontalAlignment != value)
                {
                    OnHorizontalAlignmentChanging(_horizontalAlignment, value);
                    _horizontalAlignment = value;
                    NotifyPropertyChanged(_horizontalAlignmentChangeArgs);
                }
            }
        }
        private static readonly PropertyChangedEventArgs _horizontalAlignmentChangeArgs = ObservableHelper.CreateArgs<TableRowViewModel>(x => x.HorizontalAlignment);


        private Brush _foreground;
        [Hierarchy(StatusType = TargetType.Property)]
        public Brush Foreground
        {
            // The getter does not read the stored field; it reports the cells' shared solid colour
            // or black.
            get
            {
                var firstCell = TableCells.AsEnumerable().FirstOrDefault();
                if (firstCell == null)
                {
                    return DefaultForeground;
                }

                // A first cell whose foreground is null or not a solid brush makes the row report
                // black, even if every other cell agrees.
                if (!(firstCell.Foreground is SolidColorBrush))
                {
                    return DefaultForeground;
                }

                var ForegroundColor = (firstCell.Foreground as SolidColorBrush).Color;

                // Cells with a null foreground are ignored in the comparison, so red, null, red
                // yields the first cell's red; red, blue yields black; a first cell with a null
                // brush still yields black through the check above.
                bool exist = TableCells.Where(x => x.Foreground != null).Any(x => !(x.Foreground is SolidColorBrush brush && Color.Equals(ForegroundColor, brush.Color)));

                if (!exist)
                {
                    return firstCell.Foreground;
                }

                return DefaultForeground;

            }
            set
            {
                if (_foreground != value)
                {
                    OnForegroundChanging(_foreground, value);
                    _foreground = value;
                    NotifyPropertyChanged(_foregroundChangeArgs);
                }
            }
        }
        private static readonly PropertyChangedEventArgs _foregroundChangeArgs = ObservableHelper.CreateArgs<TableRowViewModel>(x => x.Foreground);


        private bool _isUseBackgroundTheme;
        public bool IsUseBackgroundTheme
        {
            // Reports the flag only when every cell agrees; a row without cells, or with cells
            // that differ, reports false.
            get
            {
                var firstCell = TableCells.AsEnumerable().FirstOrDefault();
                if (firstCell == null)
                {
                    return DefaultIsUseBackgroundTheme;
                }

                bool exist = TableCells.Any(x => firstCell.IsUseBackgroundTheme != x.IsUseBackgroundTheme);

                if (!exist)
                {
                    return firstCell.IsUseBackgroundTheme;
                }

                return DefaultIsUseBackgroundTheme;
            }
            // No equality check: assigning the same value still pushes it to every cell and raises
            // the notification each time.
            set
            {
                _isUseBackgroundTheme = value;
                OnIsUseBackgroundThemeChanged();
                NotifyPropertyChanged(_isUseBackgroundThemeChangeArgs);
            }
        }


        private bool _isUseFontTheme;
        public bool IsUseFontTheme
        {
            get
            {
                var firstCell = TableCells.AsEnumerable().FirstOrDefault();
                if (firstCell == null)
                {
                    return DefaultIsUseFontTheme;
                }

                bool exist = TableCells.Any(x => firstCell.IsUseFontTheme != x.IsUseFontTheme);

                if (!exist)
                {
                    return firstCell.IsUseFontTheme;
                }

                return DefaultIsUseFontTheme;
            }
            // Like IsUseBackgroundTheme, this setter always pushes to the cells and notifies, even
            // when the value is unchanged.
            set
            {
                _isUseFontTheme = value;
                OnIsUseFontThemeChanged();
                NotifyPropertyChanged(_isUseFontThemeChangeArgs);
            }
        }


        static readonly FontFamily DefaultFontFamily = new FontFamily("MS Mincho");
        /// <summary>
        /// Declared as int; InitializeFontAndAlignment assigns it to the double FontSize, so the
        /// row starts at 12.0.
        /// </summary>
        static readonly int DefaultFontSize = 12;
        static readonly HorizontalAlignment DefaultHorizontalAlignment = HorizontalAlignment.Left;
        static readonly VerticalAlignment DefaultVerticalAlignment = VerticalAlignment.Top;
        static readonly Brush DefaultForeground = Brushes.Black;
        static readonly Brush DefaultBackground = Brushes.Transparent;
        static readonly bool DefaultIsUseBackgroundTheme = false;
        static readonly bool DefaultIsUseFontTheme = false;

        static readonly PropertyChangedEventArgs _isUseBackgroundThemeChangeArgs = ObservableHelper.CreateArgs<TableViewModel>(x => x.IsUseBackgroundTheme);
        static readonly PropertyChangedEventArgs _isUseFontThemeChangeArgs = ObservableHelper.CreateArgs<TableRowViewModel>(x => x.IsUseFontTheme);

        /// <summary>
        /// Sets up a new, empty row: default font and alignment, one section, and a height of 0.6
        /// cm in pixels. IsLoading wraps the work so none of these defaults is pushed into cells.
        /// </summary>
        public override void Initialize()
        {
            IsLoading = true;
            InitializeFontAndAlignment();
            // Must run before any cells are created through InitializeChild, because each cell
            // takes this instance as its layout.
            TableRowLayout = new TableRowLayoutArgsViewModel();
            TableRowLayout.SectionCount = 1;
            // The height is stored in pixels, so 0.6 cm goes through DoubleHelper.CmToPixcel
            // before being assigned.
            TableRowLayout.RowHeight = DoubleHelper.CmToPixcel(0.6);
            IsLoading = false;
       }


        /// <summary>
        /// Creates a header/footer row model when none exists yet, then lets the base class save
        /// before the row-specific fields are written. If the model is not an ITableRowInfo, only
        /// the base part is saved.
        /// </summary>
        public override void Save()
        {
            if (this.Model == null)
            {
                // Assigns the backing field rather than the Model property, so whatever the
                // property setter does is not triggered here.
                this._model = new TableHeaderFooterRowInfo();
            }

            base.Save();
            var model = this.Model as ITableRowInfo;

            if (model == null)
            {
                return;
            }

            model.SectionCount = TableRowLayout.SectionCount;
            model.RowHeight = TableRowLayout.RowHeight;

            // A fresh collection on every save means cells removed from TableCells since the last
            // save drop out of the model and no cell is listed twice.
            model.Cells = new ObservableCollection<TableCellInfo>();

            foreach (var item in TableCells)
            {
                // Each cell saves first so that the model object added next holds its current
                // state; the cell models keep the same order as TableCells.
                item.Save();
                model.Cells.Add(item.Model as TableCellInfo);
            }
        }

        /// <summary>
        /// Rebuilds the row from its model: layout first, then one cell view model per cell model
        /// in order. Font and alignment are reset to the defaults rather than read from the model,
        /// since they are derived from or pushed to the cells.
        /// </summary>
        protected override void Load()
        {
            base.Load();
            // Raised after base.Load so the default font and alignment assigned next, and any
            // style set on the new cells, are not pushed across all cells.
            IsLoading = true;
            InitializeFontAndAlignment();
            var model = this.Model as ITableRowInfo;

            if (model == null)
            {
                return;
            }

            // Replaced before the loop because InitializeChild hands this object to each new cell;
            // creating it after the loop would leave the cells on the previous layout.
            TableRowLayout = new TableRowLayoutArgsViewModel();
            TableRowLayout.SectionCount = model.SectionCount;
            TableRowLayout.RowHeight = model.RowHeight;

            foreach (var item in model.Cells)
            {
                TableCellViewModel child;
                //セルがコントロールを持つ場合
                if (item.Control != null)
                {
                    // The control's view model type and the cell view model type are both chosen
                    // from the stored control, so a cell holding a control becomes the cell view
                    // model that matches its layout control type.
                    var control = ILayoutControlHelper.ToViewModel(item.Control);
                    control.Model = item.Control;
                    child = LayoutControlTypeHelper.ToCellViewModel(control.LayoutControlType);

                    // InitializeChild must come before InputControl is assigned, so the cell
                    // already knows its row and layout when it receives the control.
                    InitializeChild(child);
                    child.InputControl = control as IInputtable;
                    // The control is given the row's ParentContent directly; later changes reach
                    // it only through the cells, via OnParentContentChanged.
                    control.ParentContent = ParentContent;
                }
                //コントロールを持たない場合
                else
                {
                    child = new TableCellViewModel();

                    InitializeChild(child);
                }

                // The cell model is assigned only after the cell has been initialized and, when
                // needed, given its input control.
                child.Model = item;
                TableCells.Add(child);
            }

            IsLoading = false;
        }

        /// <summary>
        /// Re-evaluates the panel flag whenever the owning table changes, so moving a row into a
        /// supply-form table switches the panel off.
        /// </summary>
        protected override void OnTableChanged()
        {
            base.OnTableChanged();

            if (Table.IsSupplyForm)
            {
                IsUseTableRowPanel = false;
            }
            else
            {
                IsUseTableRowPanel = true;
            }
        }

        /// <summary>
        /// Pushes the new brush to each cell. Cell setters may raise their own notifications, and
        /// because the row's Background getter reads the cells, its reported value follows the
        /// cells after this loop.
        /// </summary>
        protected virtual void OnBackgroundChanging(Brush oldValue, Brush newValue)
        {
            if (IsLoading) { return; }
            foreach (var item in TableCells)
            {
                item.Background = newValue;
            }
        }

        /// <summary>
        /// Pushes the field rather than a parameter, so this must run after the setter has stored
        /// the new value, as the setter does.
        /// </summary>
        protected virtual void OnIsUseBackgroundThemeChanged()
        {
            if (IsLoading) { return; }
            foreach (var item in TableCells)
            {
                item.IsUseBackgroundTheme = _isUseBackgroundTheme;
            }
        }

        /// <summary>
        /// The same fan-out pattern is repeated for each text style property below: skip while
        /// loading, otherwise assign the new value to every cell.
        /// </summary>
        protected virtual void OnFontFamilyChanging(FontFamily oldValue, FontFamily newValue)
        {
            if (IsLoading) { return; }
            foreach (var item in TableCells)
            {
                item.FontFamily = newValue;
            }
        }

        protected virtual void OnFontSizeChanging(double oldValue, double newValue)
        {
            if (IsLoading) { return; }
            foreach (var item in TableCells)
            {
                item.FontSize = newValue;
            }
        }

        protected virtual void OnIsBoldChanging(bool oldValue, bool newValue)
        {
            if (IsLoading) { return; }
            foreach (var item in TableCells)
            {
                item.IsBold = newValue;
            }
        }

        protected virtual void OnIsItalicChanging(bool oldValue, bool newValue)
        {
            if (IsLoading) { return; }
            foreach (var item in TableCells)
            {
                item.IsItalic = newValue;
            }
        }

        protected virtual void OnIsUnderlineChanging(bool oldValue, bool newValue)
        {
            if (IsLoading) { return; }
            foreach (var item in TableCells)
            {
                item.IsUnderline = newValue;
            }
        }

        protected virtual void OnVerticalAlignmentChanging(VerticalAlignment oldValue, VerticalAlignment newValue)
        {
            if (IsLoading) { return; }
            foreach (var item in TableCells)
            {
                item.VerticalAlignment = newValue;
            }
        }

        protected virtual void OnHorizontalAlignmentChanging(HorizontalAlignment oldValue, HorizontalAlignment newValue)
        {
            if (IsLoading) { return; }
            foreach (var item in TableCells)
            {
                item.HorizontalAlignment = newValue;
            }
        }

        protected virtual void OnForegroundChanging(Brush oldValue, Brush newValue)
        {
            if (IsLoading) { return; }
            foreach (var item in TableCells)
            {
                item.Foreground = newValue;
            }
        }

        /// <summary>
        /// Reads _isUseFontTheme, which the setter assigns before calling this hook.
        /// </summary>
        protected virtual void OnIsUseFontThemeChanged()
        {
            if (IsLoading) { return; }
            foreach (var item in TableCells)
            {
                item.IsUseFontTheme = _isUseFontTheme;
            }
        }


        /// <summary>
        /// Besides the base set-up, gives each table cell a back reference to this row and the
        /// row's current layout object; other child types receive only the base set-up.
        /// </summary>
        protected override void InitializeChild(FormEditChildViewModel child)
        {
            base.InitializeChild(child);

            var tableRow = child as TableCellViewModel;
            if (tableRow != null)
            {
                tableRow.Row = this;
                tableRow.TableRowLayout = TableRowLayout;
            }
        }

        /// <summary>
        /// Keeps every cell's ParentContent in step with the row's, after the base class has
        /// handled its own update.
        /// </summary>
        protected override void OnParentContentChanged()
        {
            base.OnParentContentChanged();

            foreach (var item in TableCells)
            {
                item.ParentContent = ParentContent;
            }
        }

        /// <summary>
        /// Called only while IsLoading is true, so these assignments set the row's own fields
        /// without rewriting any cell's style.
        /// </summary>
        private void InitializeFontAndAlignment()
        {
            FontFamily = DefaultFontFamily;
            FontSize = DefaultFontSize;
            HorizontalAlignment = DefaultHorizontalAlignment;
            VerticalAlignment = DefaultVerticalAlignment;
            // Foreground is set to black here, yet its getter still reports from the cells
            // afterwards.
            Foreground = DefaultForeground;
        }

        /// <summary>
        /// Disposes each cell before clearing the collection, then the layout, and only then the
        /// base class.
        /// </summary>
        protected override void OnDispose()
        {
            if (TableCells != null)
            {
                foreach (var item in TableCells)
                {
                    item.Dispose();
                }
                TableCells.Clear();
            }
            if (TableRowLayout != null)
            {
                TableRowLayout.Dispose();
                // Assigning null goes through the setter, so a TableRowLayout change notification
                // is raised during disposal.
                TableRowLayout = null;
            }
            base.OnDispose();
        }
    }
}
