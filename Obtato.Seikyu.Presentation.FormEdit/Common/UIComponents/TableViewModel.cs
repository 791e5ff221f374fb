/*
 * Holds the editing state of one table on a form layout: main columns, a header row, an item row
 * template, item-footer rows, footer columns, an optional footer row, borders, background and text
 * style. Initialize builds a default table and Load rebuilds one from a TablePanel model. Save
 * writes the same structure back into a TablePanel. RefreshLayout adds and removes columns and
 * cells until they match the counts in TableLayout, and fits the footer columns to the table
 * width. The table-level style setters push each new value into every row unless IsLoading is set,
 * and Initialize and Load keep it set while they build; the Sync methods align row counts and
 * item-footer rows with the other tables of the same content.
 */
namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    using Obtato.Seikyu.BizLogic.Conversion;
    using Obtato.Seikyu.BizLogic.DI;
    using Obtato.Seikyu.BizLogic.Undo;
    using Obtato.Seikyu.Model;
    using Obtato.Seikyu.Presentation.Dialog;
    using Obtato.Seikyu.Presentation.FormEdit.DataEditor;
    using Obtato.Seikyu.Presentation.FormEdit.Helpers;
    using Obtato.Seikyu.Presentation.FormList.Common;
    using Obtato.Seikyu.PresentationCore.Commands;
    using Unity;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using HorizontalAlignment = Obtato.Seikyu.Model.HorizontalAlignment;
    using VerticalAlignment = Obtato.Seikyu.Model.VerticalAlignment;
    using ICommand = System.Windows.Input.ICommand;


    /// <summary>
    /// 表 Viewから参照されるViewModel。
    /// </summary>
    public partial class TableViewModel : FormItemViewModel, ITableLayout, IBackgroundStripe, IBackground, ITableBorder, ILineStyle, ITextStyle
    {

        #region フィールド

        /// <summary>遅延読み込みフラグ</summary>
        private bool _isDelayLoaded;
        /// <summary>遅延読み込みフラグ変更通知パラメータ</summary>
        private static PropertyChangedEventArgs _isDelayLoadedChangeArgs;

        /// <summary>読み込み中フラグ</summary>
        private bool _isLoading;
        /// <summary>読み込み中フラグ変更通知パラメータ</summary>
        private static PropertyChangedEventArgs _isLoadingChangeArgs;


        /// <summary>表ヘッダ行基準</summary>
        private TableRowViewModel _tableHeaderRow;
        /// <summary>表ヘッダ行基準変更通知パラメータ</summary>
        private static PropertyChangedEventArgs _tableHeaderRowChangeArgs;

        /// <summary>表明細行</summary>
        private TableItemRowViewModel _tableItemRowLayout;
        /// <summary>表明細行変更通知パラメータ</summary>
        private static PropertyChangedEventArgs _tableItemRowLayoutRowChangeArgs;


        /// <summary>表フッタ行</summary>
        private TableRowViewModel _tableFooterRow;
        /// <summary>表フッタ行変更通知パラメータ</summary>
        private static PropertyChangedEventArgs _tableFooterRowChangeArgs;


        /// <summary>表レイアウト</summary>
        private TableLayoutArgsViewModel _tableLayout;
        /// <summary>表レイアウト行変更通知パラメータ</summary>
        private static PropertyChangedEventArgs _tableLayoutChangeArgs;

        /// <summary>表罫線</summary>
        private TableBorderArgsViewModel _tableBorder;
        /// <summary>表罫線行変更通知パラメータ</summary>
        private static PropertyChangedEventArgs _tableBorderChangeArgs;


        /// <summary>背景色テーマを値に適用するか-ITable.IsUseBackgroundTheme implement</summary>
        private bool _isUseBackgroundTheme;
        /// <summary>背景色テーマを値に適用するか変更通知パラメータ</summary>
        private static PropertyChangedEventArgs _isUseBackgroundThemeChangeArgs;

        /// <summary>フォントスタイルテーマを値に適用するか-ITable.IsUseFontTheme implement</summary>
        private bool _isUseFontTheme;
        /// <summary>フォントスタイルテーマを値に適用するか変更通知パラメータ</summary>
        private static PropertyChangedEventArgs _isUseFontThemeChangeArgs;


        /// <summary>ページインデックス</summary>
        private int _pageIndex;
        /// <summary>ページインデックス変更通知パラメータ</summary>
        private static PropertyChangedEventArgs _pageIndexChangeArgs;


        /// <summary>編集中フラグ</summary>
        private bool _isEditing;
        /// <summary>編集中フラグ変更通知パラメータ</summary>
        private static PropertyChangedEventArgs _isEditingChangeArgs;


        /// <summary>列を使用するかの変更通知パラメータ</summary>
        private static PropertyChangedEventArgs _isUseTableColumnChangeArgs;

        /// <summary>行を使用するかの変更通知パラメータ</summary>
        private static PropertyChangedEventArgs _isUseTableRowChangeArgs;

        /// <summary>フッタ行を使用するかの変更通知パラメータ</summary>
        private static PropertyChangedEventArgs _isUseTableFooterChangeArgs;


        /// <summary>背景色を使用するかの変更通知パラメータ</summary>
        private static PropertyChangedEventArgs _isUseBackgroundChangeArgs;

        /// <summary>背景色</summary>
        private Brush _background;
        /// <summary>背景色変更通知パラメータ</summary>
        private static PropertyChangedEventArgs _backgroundChangeArgs;

        /// <summary>背景縞</summary>
        private StripeArgsViewModel _backgroundSripe;
        /// <summary>背景縞変更通知パラメータ</summary>
        private static PropertyChangedEventArgs _backgroundSripeChangeArgs;


        /// <summary>罫線を使用するかの変更通知パラメータ</summary>
        private static PropertyChangedEventArgs _isUseLineChangeArgs;

        /// <summary>罫線</summary>
        private LineArgsViewModel _lineArgs;
        /// <summary>罫線変更通知パラメータ</summary>
        private static PropertyChangedEventArgs _lineArgsChangeArgs;


        /// <summary>文字スタイルを使用するかの変更通知パラメータ</summary>
        private static PropertyChangedEventArgs _isUseTextStyleChangeArgs;

        /// <summary>フォントファミリー</summary>
        private FontFamily _fontFamily;
        /// <summary>フォントファミリー変更通知パラメータ</summary>
        private static PropertyChangedEventArgs _fontFamilyChangeArgs;

        /// <summary>フォントの大きさ</summary>
        private double _fontSize;
        /// <summary>フォントの大きさ変更通知パラメータ</summary>
        private static PropertyChangedEventArgs _fontSizeChangeArgs;

        /// <summary>太字かどうか</summary>
        private bool _isBold;
        /// <summary>太字かどうか変更通知パラメータ</summary>
        private static PropertyChangedEventArgs _isBoldChangeArgs;

        /// <summary>斜体かどうか</summary>
        private bool _isItalic;
        /// <summary>斜体かどうか変更通知パラメータ</summary>
        private static PropertyChangedEventArgs _isItalicChangeArgs;

        /// <summary>下線が付いているかどうか</summary>
        private bool _isUnderline;
        /// <summary>下線が付いているかどうか変更通知パラメータ</summary>
        private static PropertyChangedEventArgs _isUnderlineChangeArgs;

        /// <summary>垂直方向の寄せ方</summary>
        private VerticalAlignment _verticalAlignment;
        /// <summary>垂直方向の寄せ方変更通知パラメータ</summary>
        private static PropertyChangedEventArgs _verticalAlignmentChangeArgs;

        /// <summary>水平方向の寄せ方</summary>
        private HorizontalAlignment _horizontalAlignment;
        /// <summary>水平方向の寄せ方変更通知パラメータ</summary>
        private static PropertyChangedEventArgs _horizontalAlignmentChangeArgs;

        /// <summary>前景色（ブラシ）</summary>
        private Brush _foreground;
        /// <summary>前景色変更通知パラメータ</summary>
        private static PropertyChangedEventArgs _foregroundChangeArgs;

        /// <summary>消費税額を表示するか</summary>
        private bool _isConsumptionTaxVisible;

        /// <summary>税抜額を表示するか</summary>
        private bool _isTotalWithoutTaxVisible;

        /// <summary>表示用明細行</summary>
        private List<TableItemRowViewModel> _itemRows;

        /// <summary>表示用明細フッタ行</summary>
        private List<TableItemFooterRowViewModel> _itemFooterRows;

        /// <summary>空行</summary>
        private List<TableItemRowViewModel> _emptyRows;
        #endregion フィールド

        #region プロパティ


        /// <summary>遅延読み込みフラグ</summary>
        public bool IsDelayLoaded
        {
            get { return _isDelayLoaded; }
            set
            {
                // The equality check stops a repeated assignment from raising a change
                // notification, so bindings are not refreshed when nothing changed.
                if (_isDelayLoaded != value)
                {
                    _isDelayLoaded = value;
                    NotifyPropertyChanged(_isDelayLoadedChangeArgs);
                }
            }
        }

        /// <summary>読み込み中フラグ</summary>
        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                // Every style and theme handler reads IsLoading and returns at once while it is
                // true. The table's own field still changes, but the rows keep their current
                // values.
                if (_isLoading != value)
                {
                    _isLoading = value;
                    NotifyPropertyChanged(_isLoadingChangeArgs);
                }
            }
        }


        /// <summary>表列基準</summary>
        [HierarchyAttribute(StatusType = TargetType.Child)]
        public ObservableCollection<TableColumnViewModel> TableColumns
        {
            // The collection is readonly and created with the object, so a binding to it stays
            // valid; columns are only added and removed in place.
            get { return _tableColumns; }
        }

        /// <summary>表ヘッダ行基準</summary>
        [HierarchyAttribute(StatusType = TargetType.Child)]
        public TableRowViewModel TableHeaderRow
        {
            get { return _tableHeaderRow; }
            set
            {
                // A new row object replaces the old one without disposing it; disposal happens
                // only in OnDispose.
                if(_tableHeaderRow != value)
                {
                    _tableHeaderRow = value;
                    NotifyPropertyChanged(_tableHeaderRowChangeArgs);
                }
            }
        }

        /// <summary>表明細行</summary>
        [HierarchyAttribute(StatusType = TargetType.Child)]
        public TableItemRowViewModel TableItemRowLayout
        {
            get { return _tableItemRowLayout; }
            set
            {
                // RefreshLayout and the item-footer copies read this row's cells and
                // TableRowLayout, so replacing it changes what later refreshes copy.
                if (_tableItemRowLayout != value)
                {
                    _tableItemRowLayout = value;
                    NotifyPropertyChanged(_tableItemRowLayoutRowChangeArgs);
                }
            }
        }

        /// <summary>表明細フッタ基準</summary>
        [HierarchyAttribute(StatusType = TargetType.Child)]
        public ObservableCollection<TableItemFooterRowViewModel> TableItemFooterRows
        {
            // Item-footer rows are kept in this readonly collection; RefreshLayout and Load change
            // its contents but never replace it.
            get { return _tableItemFooterRows; }
        }

        /// <summary>表フッタ列基準</summary>
        [HierarchyAttribute(StatusType = TargetType.Child)]
        public ObservableCollection<TableColumnViewModel> TableFooterColumns
        {
            // Footer columns are stored as TableColumnViewModel, and Initialize, RefreshLayout and
            // Load fill them with TableFooterColumnViewModel objects.
            get { return _tableFooterColumns; }
        }


        /// <summary>表フッタ行基準</summary>
        [HierarchyAttribute(StatusType = TargetType.Child)]
        public TableRowViewModel TableFooterRow
        {
            get { return _tableFooterRow; }
            set
            {
                // TableFooterRow may be null, and RefreshLayout and Save check for that; the style
                // handlers below do not.
                if (_tableFooterRow != value)
                {
                    _tableFooterRow = value;
                    NotifyPropertyChanged(_tableFooterRowChangeArgs);
                }
            }
        }


        /// <summary>表レイアウト</summary>
        [HierarchyAttribute(StatusType = TargetType.Child)]
        public TableLayoutArgsViewModel TableLayout
        {
            get { return _tableLayout; }
            set
            {
                // TableLayout holds the column, footer column, row and item-footer counts that
                // RefreshLayout reconciles against.
                if (_tableLayout != value)
                {
                    _tableLayout = value;
                    NotifyPropertyChanged(_tableLayoutChangeArgs);
                }
            }
        }

        /// <summary>表罫線基準</summary>
        [HierarchyAttribute(StatusType = TargetType.Child)]
        public TableBorderArgsViewModel TableBorder
        {
            get { return _tableBorder; }
            set
            {
                // Save and Load read and write every border line through this object, so it must
                // be set before Save runs.
                if (_tableBorder != value)
                {
                    _tableBorder = value;
                    NotifyPropertyChanged(_tableBorderChangeArgs);
                }
            }
        }


        // -- Layor interface --

        /// <summary>背景色テーマを値に適用するか-ITable.IsUseBackgroundTheme implement</summary>
        public bool IsUseBackgroundTheme
        {
            get { return _isUseBackgroundTheme; }
            set
            {
                // This setter has no equality check. It always passes the value to the rows and
                // raises the change, even when the value is the same.
                _isUseBackgroundTheme = value;
                // The rows get the new flag before the change notification goes out, so a listener
                // reacting to it sees the rows already updated, unless IsLoading blocked the push.
                OnIsUseBackgroundThemeChanged();
                NotifyPropertyChanged(_isUseBackgroundThemeChangeArgs);
            }
        }

        /// <summary>フォントスタイルテーマを値に適用するか-ITable.IsUseFontTheme implement</summary>
        public bool IsUseFontTheme
        {
            get { return _isUseFontTheme; }
            set
            {
                // Like IsUseBackgroundTheme, this setter stores the flag and passes it to the rows
                // on every assignment, with no equality check.
                _isUseFontTheme = value;
                OnIsUseFontThemeChanged();
                NotifyPropertyChanged(_isUseFontThemeChangeArgs);
            }
        }


        /// <summary>ページインデックス</summary>
        public int PageIndex
        {
            get
            {
                return _pageIndex;
            }
            set
            {
                // A repeated assignment of the same index raises no notification.
                if (_pageIndex != value)
                {
                    _pageIndex = value;
                    NotifyPropertyChanged(_pageIndexChangeArgs);
                }
            }
        }


        /// <summary>編集中フラグ</summary>
        public bool IsEditing
        {
            get { return _isEditing; }
            set
            {
                // UpdateFormItems reads this flag on each call to choose between the edit path and
                // the display path.
                if (_isEditing != value)
                {
                    _isEditing = value;
                    NotifyPropertyChanged(_isEditingChangeArgs);
                }
            }
        }

        /// <summary>表示明細基準(表示用)</summary>
        public ObservableCollection<TableItemRowViewModel> DisplayFormItems
        {
            // The display rows are disposed and cleared in OnDispose together with the other
            // children.
            get { return _displayFormItems; }
        }


        /// <summary>列を使用するか</summary>
        public bool IsUseTableColumn
        {
            get
            {
                return _isUseTableColumn;
            }
            set
            {
                // The flag starts as true from its field initializer.
                if (_isUseTableColumn != value)
                {
                    _isUseTableColumn = value;
                    NotifyPropertyChanged(_isUseTableColumnChangeArgs);
                }
            }
        }

        /// <summary>行を使用するか</summary>
        public bool IsUseTableRow
        {
            get
            {
                return _isUseTableRow;
            }
            set
            {
                // The flag starts as true from its field initializer.
                if (_isUseTableRow != value)
                {
                    _isUseTableRow = value;
                    NotifyPropertyChanged(_isUseTableRowChangeArgs);
                }
            }
        }

        /// <summary>フッタ行を使用するか</summary>
        public bool IsUseTableFooter
        {
            get
            {
                return _isUseTableFooter;
            }
            set
            {
                // The flag starts as true; it is separate from TableLayout.IsShowFooter, which
                // Save writes as HasFooter.
                if (_isUseTableFooter != value)
                {
                    _isUseTableFooter = value;
                    NotifyPropertyChanged(_isUseTableFooterChangeArgs);
                }
            }
        }

        // -- IBackgroundStripe Implement --

        /// <summary>背景色を使用するか</summary>
        public bool IsUseBackground
        {
            get
            {
                return _isUseBackground;
            }
            set
            {
                // The flag starts as true from its field initializer.
                if (_isUseBackground != value)
                {
                    _isUseBackground = value;
                    NotifyPropertyChanged(_isUseBackgroundChangeArgs);
                }
            }
        }

        /// <summary>背景色</summary>
        public Brush Background
        {
            get
            {
                return _background;
            }
            set
            {
                // Brushes are compared by reference, so assigning a new brush with the same color
                // still counts as a change and is pushed to the rows.
                if (_background != value)
                {
                    // OnBackgroundChanging runs before the field is updated, so during the call
                    // the field still holds the old brush and both values arrive as arguments.
                    OnBackgroundChanging(_background, value);
                    _background = value;
                    NotifyPropertyChanged(_backgroundChangeArgs);
                }
            }
        }

        /// <summary>背景縞</summary>
        public StripeArgsViewModel BackgroundStripe
        {
            get
            {
                return _backgroundSripe;
            }
            set
            {
                // Initialize and Load each assign a new stripe object; the one from Initialize has
                // transparent background and stripe brushes.
                if (_backgroundSripe != value)
                {
                    _backgroundSripe = value;
                    NotifyPropertyChanged(_backgroundSripeChangeArgs);
                }
            }
        }


        // -- ILineStyle Implement --

        /// <summary>罫線を使用するか</summary>
        public bool IsUseLine
        {
            get
            {
                return _isUseLine;
            }
            set
            {
                // The flag starts as true from its field initializer.
                if (_isUseLine != value)
                {
                    _isUseLine = value;
                    NotifyPropertyChanged(_isUseLineChangeArgs);
                }
            }
        }

        /// <summary>罫線</summary>
        public LineArgsViewModel LineArgs
        {
            get
            {
                return _lineArgs;
            }
            set
            {
                // Initialize and Load both create this object through CreateLineArgs.
                if (_lineArgs != value)
                {
                    _lineArgs = value;
                    NotifyPropertyChanged(_lineArgsChangeArgs);
                }
            }
        }

        // -- ITextStyle Implement --

        /// <summary>文字スタイルを使用するか</summary>
        public bool IsUseTextStyle
        {
            get
            {
                return _isUseTextStyle;
            }
            set
            {
                // The flag starts as true from its field initializer.
                if (_isUseTextStyle != value)
                {
                    _isUseTextStyle = value;
                    NotifyPropertyChanged(_isUseTextStyleChangeArgs);
                }
            }
        }

        /// <summary>フォントファミリ</summary>
        public FontFamily FontFamily
        {
            get
            {
                return _fontFamily;
            }
            set
            {
                if (_fontFamily != value)
                {
                    // The handler pushes the new family into every row before the field changes,
                    // unless IsLoading is set.
                    OnFontFamilyChanging(_fontFamily, value);
                    _fontFamily = value;
                    NotifyPropertyChanged(_fontFamilyChangeArgs);
                }
            }
        }

        /// <summary>フォントの大きさ</summary>
        public double FontSize
        {
            get
            {
                return _fontSize;
            }
            set
            {
                // The comparison is exact, so 12 and 12.0 are equal and raise nothing, while any
                // fractional difference triggers the push to the rows.
                if (_fontSize != value)
                {
                    OnFontSizeChanging(_fontSize, value);
                    _fontSize = value;
                    NotifyPropertyChanged(_fontSizeChangeArgs);
                }
            }
        }

        /// <summary>太字かどうか</summary>
        public bool IsBold
        {
            get
            {
                return _isBold;
            }
            set
            {
                if (_isBold != value)
                {
                    // The rows receive the new value through OnIsBoldChanging before the table's
                    // own field and notification are updated.
                    OnIsBoldChanging(_isBold, value);
                    _isBold = value;
                    NotifyPropertyChanged(_isBoldChangeArgs);
                }
            }
        }

        /// <summary>斜体かどうか</summary>
        public bool IsItalic
        {
            get
            {
                return _isItalic;
            }
            set
            {
                if (_isItalic != value)
                {
                    // The rows receive the new value through OnIsItalicChanging first.
                    OnIsItalicChanging(_isItalic, value);
                    _isItalic = value;
                    NotifyPropertyChanged(_isItalicChangeArgs);
                }
            }
        }

        /// <summary>下線が付いているかどうか</summary>
        public bool IsUnderline
        {
            get
            {
                return _isUnderline;
            }
            set
            {
                if (_isUnderline != value)
                {
                    // The rows receive the new value through OnIsUnderlineChanging first.
                    OnIsUnderlineChanging(_isUnderline, value);
                    _isUnderline = value;
                    NotifyPropertyChanged(_isUnderlineChangeArgs);
                }
            }
        }

        /// <summary>垂直方向の寄せ方</summary>
        public VerticalAlignment VerticalAlignment
        {
            get
            {
                return _verticalAlignment;
            }
            set
            {
                if (_verticalAlignment != value)
                {
                    // The handler gets both values, but only the new value is passed to the rows.
                    OnVerticalAlignmentChanging(_verticalAlignment, value);
                    _verticalAlignment = value;
                    NotifyPropertyChanged(_verticalAlignmentChangeArgs);
                }
            }
        }

        /// <summary>水平方向の寄せ方</summary>
        public HorizontalAlignment HorizontalAlignment
        {
            get
            {
                return _horizontalAlignment;
            }
            set
            {
                if (_horizontalAlignment != value)
                {
                    // The handler gets both values, but only the new value is passed to the rows.
                    OnHorizontalAlignmentChanging(_horizontalAlignment, value);
                    _horizontalAlignment = value;
                    NotifyPropertyChanged(_horizontalAlignmentChangeArgs);
                }
            }
        }

        /// <summary>前景色（ブラシ）</summary>
        public Brush Foreground
        {
            get
            {
                return _foreground;
            }
            set
            {
                if (_foreground != value)
                {
                    // As with Background, brushes are compared by reference, so a new black brush
                    // replacing Brushes.Black still counts as a change.
                    OnForegroundChanging(_foreground, value);
                    _foreground = value;
                    NotifyPropertyChanged(_foregroundChangeArgs);
                }
            }
        }

        /// <summary>
        /// 消費税額を表示するか。
        /// </summary>
        public bool IsConsumptionTaxVisible
        {
            // The getter has side effects on the field but raises no notification, so a binding
            // sees a new value only when it reads the property again.
            get
            {
                // The value is recomputed on every read from the parent content and the form type.
                // The field only holds the last result.
                _isConsumptionTaxVisible = ParentContent.IsConsumptionTaxVisible;

                // 在庫納品伝票の場合は消費税を非表示とする。
                if (Founder.FormType == FormType.DeliveryInvoice &&
                    ParentContent.Founder.PrintByTaxRate_DeliveryInvoice)
                {
                    // For a delivery invoice whose founder prints by tax rate, the parent's
                    // setting is replaced by false.
                    _isConsumptionTaxVisible = false;
                }

                // 納品書と出荷指図書の場合
                if (Founder.FormType == FormType.DeliveryInvoice || Founder.FormType == FormType.Quote)
                {
                    // The parent content is cast to FormViewModel to reach its FormItems.
                    FormViewModel form = ParentContent as FormViewModel;
                    // The query is lazy; it runs over FormItems only when Count is called below,
                    // and again on every read of this property.
                    IEnumerable<FormItemRowDataViewModel> specialRows =
                        from r in form.FormItems
                        where r.ItemType == ItemType.BillTax || r.ItemType == ItemType.小計
                        select r;

                    // One matching row is enough to hide the line. For example, a quote whose
                    // items include a single BillTax row returns false even when the parent
                    // content shows consumption tax.
                    if (specialRows.Count() != 0)
                    {
                        _isConsumptionTaxVisible = false;
                    }
                }
                // Every override only turns the value off, so true comes back only when the parent
                // content says true and neither rule applies.
                return _isConsumptionTaxVisible;
            }
        }

        /// <summary>
        /// 税抜額を表示するか。
        /// </summary>
        public bool IsTotalWithoutTaxVisible
        {
            get
            {
                // Uses the same rules as IsConsumptionTaxVisible, applied to the tax-exclusive
                // total.
                _isTotalWithoutTaxVisible = ParentContent.IsTotalWithoutTaxVisible;

                // 在庫納品伝票の場合は消費税を非表示とする。
                if (Founder.FormType == FormType.DeliveryInvoice &&
                    ParentContent.Founder.PrintByTaxRate_DeliveryInvoice)
                {
                    // The same delivery invoice rule as for consumption tax hides the
                    // tax-exclusive total.
                    _isTotalWithoutTaxVisible = false;
                }

                // 納品書と出荷指図書の場合
                if (Founder.FormType == FormType.DeliveryInvoice || Founder.FormType == FormType.Quote)
                {
                    // The parent content is cast to FormViewModel to reach its FormItems, as in
                    // IsConsumptionTaxVisible.
                    FormViewModel form = ParentContent as FormViewModel;
                    IEnumerable<FormItemRowDataViewModel> specialRows =
                        from r in form.FormItems
                        where r.ItemType == ItemType.BillTax || r.ItemType == ItemType.小計
                        select r;

                    // Any BillTax row or subtotal-type row in a delivery invoice or quote hides
                    // the tax-exclusive total.
                    if (specialRows.Count() != 0)
                    {
                        _isTotalWithoutTaxVisible = false;
                    }
                }
                // The result is false whenever the parent content says false, whatever the form
                // type.
                return _isTotalWithoutTaxVisible;
            }
        }

        #endregion プロパティ

        #region フィールド

        /// <summary>表レイアウト列</summary>
        private readonly ObservableCollection<TableColumnViewModel> _tableColumns
            = new ObservableCollection<TableColumnViewModel>();

        /// <summary>表フッタ明細行</summary>
        private readonly ObservableCollection<TableItemFooterRowViewModel> _tableItemFooterRows
            = new ObservableCollection<TableItemFooterRowViewModel>();

        /// <summary>表フッタ列</summary>
        private readonly ObservableCollection<TableColumnViewModel> _tableFooterColumns
            = new ObservableCollection<TableColumnViewModel>();

        /// <summary>表位置情報(表示用)</summary>
        private readonly ObservableCollection<TableItemRowViewModel> _displayFormItems
            = new ObservableCollection<TableItemRowViewModel>();


        /// <summary>列を使用するか-ILayoutTable.IsUseTableColumn implement</summary>
        private bool _isUseTableColumn = true;

        /// <summary>行を使用するか-ILayoutTable.IsUseTableRow implement</summary>
        private bool _isUseTableRow = true;

        /// <summary>フッタ行を使用するか-ILayoutTable.IsUseTableFooter implement</summary>
        private bool _isUseTableFooter = true;


        /// <summary>背景色を使用するか-IBackgroundStripe.IsUseBackground implement</summary>
        private bool _isUseBackground = true;

        /// <summary>罫線を使用するか-ILineStyle.IsUseLine implement</summary>
        private bool _isUseLine = true;

        /// <summary>文字スタイルを使用するか-ITextStyle.IsUseTextStyle implement</summary>
        private bool _isUseTextStyle = true;

        /// <summary>_itemRowsプロパティの遅延読み込みオブジェクト</summary>
        private object _lockItemRows = new object();

        /// <summary>_displayItemFooterRowsプロパティの遅延読み込みオブジェクト</summary>
        private object _lockItemFooterRows = new object();

        /// <summary>_emptyRowsプロパティの遅延読み込みオブジェクト</summary>
        private object _lockEmptyRows = new object();

        #endregion フィールド

        #region コンストラクタ

        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public TableViewModel()
        {
            // Commands are created first because the view binds them as soon as the table exists.
            InitializeCommands();
            // サイズ変更できないようにする
            IsUseWidth = false;
            // RefreshLayout sets Width to the sum of the column widths, so the table's size comes
            // from its columns and rows.
            IsUseHeight = false;
        }

        /// <summary>
        /// 変更通知パラメータを初期化する。
        /// </summary>
        static TableViewModel()
        {
            // The change arguments are built once and shared by every instance, so raising a
            // change creates no new objects.
            _isDelayLoadedChangeArgs = ObservableHelper.CreateArgs<TableViewModel>(x => x.IsDelayLoaded);
            // Each entry selects its property with a lambda instead of a string literal, so a
            // renamed property is checked by the compiler.
            _isLoadingChangeArgs = ObservableHelper.CreateArgs<TableViewModel>(x => x.IsLoading);
            _tableHeaderRowChangeArgs = ObservableHelper.CreateArgs<TableViewModel>(x => x.TableHeaderRow);
            _tableItemRowLayoutRowChangeArgs = ObservableHelper.CreateArgs<TableViewModel>(x => x.TableItemRowLayout);
            _tableFooterRowChangeArgs = ObservableHelper.CreateArgs<TableViewModel>(x => x.TableFooterRow);
            _tableLayoutChangeArgs = ObservableHelper.CreateArgs<TableViewModel>(x => x.TableLayout);
            _tableBorderChangeArgs = ObservableHelper.CreateArgs<TableViewModel>(x => x.TableBorder);
            _isUseBackgroundThemeChangeArgs = ObservableHelper.CreateArgs<TableViewModel>(x => x.IsUseBackgroundTheme);
            _isUseFontThemeChangeArgs = ObservableHelper.CreateArgs<TableViewModel>(x => x.IsUseFontTheme);
            _pageIndexChangeArgs = ObservableHelper.CreateArgs<TableViewModel>(x => x.PageIndex);
            _isEditingChangeArgs = ObservableHelper.CreateArgs<TableViewModel>(x => x.IsEditing);
            _isUseTableColumnChangeArgs = ObservableHelper.CreateArgs<TableViewModel>(x => x.IsUseTableColumn);
            _isUseTableRowChangeArgs = ObservableHelper.CreateArgs<TableViewModel>(x => x.IsUseTableRow);
            _isUseTableFooterChangeArgs = ObservableHelper.CreateArgs<TableViewModel>(x => x.IsUseTableFooter);
            _isUseBackgroundChangeArgs = ObservableHelper.CreateArgs<TableViewModel>(x => x.IsUseBackground);
            _backgroundChangeArgs = ObservableHelper.CreateArgs<TableViewModel>(x => x.Background);
            _backgroundSripeChangeArgs = ObservableHelper.CreateArgs<TableViewModel>(x => x.BackgroundStripe);
            _isUseLineChangeArgs = ObservableHelper.CreateArgs<TableViewModel>(x => x.IsUseLine);
            _lineArgsChangeArgs = ObservableHelper.CreateArgs<TableViewModel>(x => x.LineArgs);
            _isUseTextStyleChangeArgs = ObservableHelper.CreateArgs<TableViewModel>(x => x.IsUseTextStyle);
            _fontFamilyChangeArgs = ObservableHelper.CreateArgs<TableViewModel>(x => x.FontFamily);
            _fontSizeChangeArgs = ObservableHelper.CreateArgs<TableViewModel>(x => x.FontSize);
            _isBoldChangeArgs = ObservableHelper.CreateArgs<TableViewModel>(x => x.IsBold);
            _isItalicChangeArgs = ObservableHelper.CreateArgs<TableViewModel>(x => x.IsItalic);
            _isUnderlineChangeArgs = ObservableHelper.CreateArgs<TableViewModel>(x => x.IsUnderline);
            _verticalAlignmentChangeArgs = ObservableHelper.CreateArgs<TableViewModel>(x => x.VerticalAlignment);
            _horizontalAlignmentChangeArgs = ObservableHelper.CreateArgs<TableViewModel>(x => x.HorizontalAlignment);
            _foregroundChangeArgs = ObservableHelper.CreateArgs<TableViewModel>(x => x.Foreground);
        }

        #endregion コンストラクタ

        #region メソッド

        /// <summary>
        /// ViewModelを初期化する。
        /// </summary>
        public override void Initialize(LayoutControlType controlType)
        {
            // The base initialization runs before IsLoading is raised, so anything it assigns
            // reaches the handlers with IsLoading still false.
            base.Initialize(controlType);
            // IsLoading suppresses the style handlers below. Setting the defaults therefore does
            // not push values into the rows, which get their styles from their own cells.
            IsLoading = true;

            //明細Layout領域
            TableLayout = new TableLayoutArgsViewModel();
            // A new table shows its footer by default.
            TableLayout.IsShowFooter = true;
            // Initial layout: 6 columns, 6 footer columns, 20 item rows and no item-footer rows.
            // The header, item and footer cell builders rely on these counts for their per-column
            // labels.
            TableLayout.FooterColumnCount = 6;
            // The column loop below and the cell builders read these counts, so they are set
            // before any column or row is created.
            TableLayout.ColumnCount = 6;
            // RowCount is the number of item lines; CanAddItemFooter caps item-footer rows at one
            // less than this.
            TableLayout.RowCount = 20;
            TableLayout.ItemFooterRowCount = 0;

            // 罫線
            LineArgs = CreateLineArgs();
            // The borders are created before any column or row, because children pick up
            // TableBorder through InitializeChild.
            TableBorder = CreateTableBorder();

            //表列
            for (int i = 0; i < TableLayout.ColumnCount; i++)
            {
                // ColumnIndex comes from the loop counter, so the new columns are numbered 0 to
                // ColumnCount - 1 in collection order.
                TableColumnViewModel tableColumn = CreateChild<TableColumnViewModel>();
                tableColumn.ColumnIndex = i;
                TableColumns.Add(tableColumn);
            }

            //ヘッダー行
            TableHeaderRow = CreateChild<TableRowViewModel>();
            //表示ヘッダーセルの追加
            AddInitialHeaderCells(TableHeaderRow);

            // The stripe starts with transparent background and stripe brushes, so a new table
            // shows no striping.
            BackgroundStripe = new StripeArgsViewModel();
            BackgroundStripe.Background = Brushes.Transparent;
            BackgroundStripe.Stripe = Brushes.Transparent;

            //明細Layout
            TableItemRowLayout = CreateChild<TableItemRowViewModel>();
            //表示明細セル追加
            AddInitialItemCells(TableItemRowLayout);

            //フッタ行領域
            for (int i = 0; i < TableLayout.FooterColumnCount; i++)
            {
                // Footer columns have their own numbering from 0, independent of the main columns.
                TableFooterColumnViewModel tableColumn = CreateChild<TableFooterColumnViewModel>();
                tableColumn.ColumnIndex = i;
                TableFooterColumns.Add(tableColumn);
            }

            //フッタ行
            TableFooterRow = CreateChild<TableRowViewModel>();
            // The footer cells index both TableFooterColumns and TableColumns, so both must
            // already hold ColumnCount entries.
            AddInitialFooterCells(TableFooterRow);

            // The same assignment appears in Load, so new and loaded tables share this setting.
            IsUsePageOnly = false;

            InitializeRows();
            // This runs while IsLoading is still true, so the table-level font defaults are not
            // pushed into the rows.
            InitializeFontAndAlignment();
            // Once IsLoading is cleared, every later style assignment is pushed into all rows.
            IsLoading = false;
        }

        /// <summary>
        /// フォントと寄せ方を初期化する。
        /// </summary>
        private void InitializeFontAndAlignment()
        {
            // Load calls this too, after reading the model, so the table-level font, size,
            // alignment and color are always these defaults after loading. Because IsLoading is
            // set in both callers, the rows keep their own styles.
            FontFamily = new FontFamily("MS Mincho");
            FontSize = 12;
            HorizontalAlignment = HorizontalAlignment.Left;
            VerticalAlignment = VerticalAlignment.Top;
            Foreground = Brushes.Black;
        }

        /// <summary>
        /// 表の横幅や高さなどを更新します。
        /// </summary>
        private void RefreshLayout()
        {
            //表列
            for (int i = 0; i < TableLayout.ColumnCount; i++)
            {
                // Missing columns are appended one per index from the current count up to
                // ColumnCount - 1. For example, going from 6 to 8 columns adds indexes 6 and 7.
                if (TableColumns.Count <= i)
                {
                    TableColumnViewModel tableColumn = CreateChild<TableColumnViewModel>();
                    tableColumn.ColumnIndex = i;
                    TableColumns.Add(tableColumn);
                }
            }

            // Extra columns are removed from the end of the collection, which is not necessarily
            // the highest ColumnIndex when columns were inserted.
            while (TableColumns.Count > TableLayout.ColumnCount)
            {
                TableColumns.Remove(TableColumns.Last());
            }
            // The table width always equals the sum of the main column widths. The footer columns
            // are fitted to it below.
            Width = TableColumns.Sum(col => col.ColumnWidth);


            //ヘッダー行領域
            for (int sec = 0; sec < TableHeaderRow.TableRowLayout.SectionCount; sec++)
            {
                // Header cells are keyed by column index and section, so after this pass and the
                // removal below the header holds ColumnCount times SectionCount cells. For
                // example, 6 columns and 2 sections give 12 cells.
                for (int i = 0; i < TableLayout.ColumnCount; i++)
                {
                    // A cell is added only for a column and section pair that has none, so
                    // existing header labels keep their content.
                    if (TableHeaderRow.TableCells.AsEnumerable().FirstOrDefault(cell => cell.Column.ColumnIndex == i && cell.SectionIndex == sec) == null)
                    {
                        // 無ければ
                        StaticLabelViewModel control = Helpers.LayoutControlTypeHelper.ToViewModel(LayoutControlType.Label) as StaticLabelViewModel;
                        TableCellViewModel cell = control.LayoutControlType.ToCellViewModel();
                        cell.Initialize();
                        // The cell is attached to the header row before its column, width and
                        // section are set.
                        InitializeRowChild(TableHeaderRow, cell);
                        cell.Column = TableColumns[i];
                        // The width is copied only when the cell is created; existing header cells
                        // keep their previous ColumnWidth in this pass.
                        cell.ColumnWidth = TableColumns[i].ColumnWidth;
                        cell.SectionIndex = sec;
                        cell.IsInFooter = false;
                        // The label is initialized as a child of this table, then parented to the
                        // cell that holds it as its input control.
                        InitializeChild(control);
                        control.Parent = cell;
                        cell.InputControl = control;
                        TableHeaderRow.TableCells.Add(cell);
                    }
                }
            }

            // Removal goes through a ToList copy because removing from an ObservableCollection
            // while enumerating it throws.
            TableHeaderRow.TableCells.ToList().ForEach(cell =>
            {
                // A cell is dropped when its column index or section is beyond the current counts.
                // For example, with ColumnCount 5 and SectionCount 2, any cell at column 5 or
                // section 2 goes.
                if (cell.Column.ColumnIndex >= TableLayout.ColumnCount || cell.SectionIndex >= TableHeaderRow.TableRowLayout.SectionCount)
                    TableHeaderRow.TableCells.Remove(cell);
            });

            //明細明細行領域
            for (int sec = 0; sec < TableItemRowLayout.TableRowLayout.SectionCount; sec++)
            {
                // The same column and section pairing as for the header is applied to the item row
                // template.
                for (int i = 0; i < TableLayout.ColumnCount; i++)
                {
                    if (TableItemRowLayout.TableCells.AsEnumerable().FirstOrDefault(cell => cell.Column.ColumnIndex == i && cell.SectionIndex == sec) == null)
                    {
                        // Item cells are plain TableCellViewModel objects with no label or input
                        // control set here.
                        TableCellViewModel cell = new TableCellViewModel();
                        cell.Initialize();
                        InitializeRowChild(TableItemRowLayout, cell);
                        cell.Column = TableColumns[i];
                        cell.ColumnWidth = TableColumns[i].ColumnWidth;
                        cell.SectionIndex = sec;
                        cell.IsInFooter = false;
                        // NOTE!!
                        // 明細行については定義だけでviewとなる部分のViewModelは作
                        // らない。表示バインド時にデフォルトTemplateで作成する。
                        TableItemRowLayout.TableCells.Add(cell);
                    }
                }
            }

            TableItemRowLayout.TableCells.ToList().ForEach(cell =>
            {
                // Item cells outside the current column or section range are removed in the same
                // way as header cells.
                if (cell.Column.ColumnIndex >= TableLayout.ColumnCount || cell.SectionIndex >= TableItemRowLayout.TableRowLayout.SectionCount)
                    TableItemRowLayout.TableCells.Remove(cell);
            });

            //明細明細フッタ行
            for (int i = 0; i < TableLayout.ItemFooterRowCount; i++)
            {
                // When the row already exists it is only fetched; nothing on it changes in this
                // loop.
                TableItemFooterRowViewModel row = null;
                // 足りなかったら追加
                if (i >= TableItemFooterRows.Count)
                {
                    // Only missing rows are created, so existing item-footer rows keep their Text
                    // and ItemFooterType.
                    row = CreateChild<TableItemFooterRowViewModel>();
                    // New item-footer rows share the item row's layout and stripe objects, so
                    // height and section count stay linked.
                    row.TableLayout = TableLayout;
                    row.TableRowLayout = TableItemRowLayout.TableRowLayout;
                    row.BackgroundStripe = TableItemRowLayout.BackgroundStripe;
                    TableItemFooterRows.Add(row);
                }
                else
                {
                    row = TableItemFooterRows[i];
                }
            }

            // 必要以上あるかもしれないので、余分なものを除去する。
            while (TableItemFooterRows.Count > TableLayout.ItemFooterRowCount)
            {
                // Extra item-footer rows are removed from the end of the collection.
                TableItemFooterRows.Remove(TableItemFooterRows.Last());
            }

            // セルの個数と状態がデータ行と同じであるべき。
            foreach (TableItemFooterRowViewModel row in TableItemFooterRows)
            {
                // Item-footer row cells are rebuilt from the item row layout on every refresh, so
                // their columns and sections always match the data row. They share the layout
                // cell's input control.
                row.TableCells.Clear();
                // Each layout cell gets a new copy with the same column, width and section, so any
                // earlier cells of the footer row are discarded.
                foreach (TableCellViewModel cell in this.TableItemRowLayout.TableCells)
                {
                    TableCellViewModel newCell = new TableCellViewModel();
                    newCell.Initialize();
                    InitializeRowChild(row, newCell);
                    newCell.Column = cell.Column;
                    newCell.ColumnWidth = cell.ColumnWidth;
                    newCell.SectionIndex = cell.SectionIndex;
                    newCell.IsInFooter = false;
                    newCell.InputControl = cell.InputControl;
                    // IsInItemRowFooter marks the copy as part of an item-footer row while
                    // IsInFooter stays false, keeping it apart from the table footer row.
                    newCell.IsInItemRowFooter = true;
                    row.TableCells.Add(newCell);
                }
            }

            //フッタ列領域
            for (int i = 0; i < TableLayout.FooterColumnCount; i++)
            {
                // Footer columns are matched by ColumnIndex rather than by position in the
                // collection.
                if (TableFooterColumns.AsEnumerable().FirstOrDefault(col => col.ColumnIndex == i) == null)
                {
                    TableFooterColumnViewModel col = CreateChild<TableFooterColumnViewModel>();
                    col.ColumnIndex = i;
                    TableFooterColumns.Add(col);
                }
            }

            // Surplus footer columns are trimmed from the end of the collection, as the main
            // columns are.
            while (TableFooterColumns.Count > TableLayout.FooterColumnCount)
            {
                TableFooterColumns.Remove(TableFooterColumns.Last());
            }
            // With no footer columns, the width fitting is skipped, so Last is never called on an
            // empty collection.
            if (TableLayout.FooterColumnCount > 0)
            {
                double sumWidth = TableFooterColumns.Sum(col => col.ColumnWidth);
                if (sumWidth > Width)
                {
                    // When the footer columns are wider than the table, they are scaled down in
                    // proportion. For example, 600 wide on a 500 wide table gives a ratio of 1.2,
                    // and a 120 column becomes 100.
                    double changeRatio = sumWidth / Width;
                    foreach (TableColumnViewModel col in TableFooterColumns)
                    {
                        // Dividing every width by the same ratio keeps the footer columns'
                        // proportions.
                        col.ColumnWidth /= changeRatio;
                    }
                }

                // The sum is taken again after scaling, because the division can leave a small
                // floating-point remainder.
                sumWidth = TableFooterColumns.Sum(col => col.ColumnWidth);
                // For example, footer columns of 100, 150 and 200 on a 500 wide table sum to 450,
                // so the last one grows from 200 to 250.
                if (sumWidth != this.Width)
                {
                    // Any remaining difference, including rounding or a narrower footer, goes to
                    // the last footer column. The footer then always spans exactly the table
                    // width.
                    TableFooterColumns.Last().ColumnWidth += this.Width - sumWidth;
                }
            }

            // フッタ行領域
            if (TableFooterRow != null)
            {
                // The footer row is optional. Cells are matched by footer column index and
                // section. New ones get a default label and are flagged IsInFooter.
                for (int sec = 0; sec < TableFooterRow.TableRowLayout.SectionCount; sec++)
                {
                    for (int i = 0; i < TableLayout.FooterColumnCount; i++)
                    {
                        // A cell that already exists takes the current footer column width, so the
                        // fitting above reaches the footer row's cells.
                        TableCellViewModel cell = TableFooterRow.TableCells.AsEnumerable().FirstOrDefault(c => c.Column.ColumnIndex == i && c.SectionIndex == sec);
                        if (cell != null)
                        {
                            cell.ColumnWidth = TableFooterColumns[i].ColumnWidth;
                        }
                        else
                        {
                            // 無ければ
                            cell = new TableCellViewModel();
                            // The cell is fully placed in its row, column and section before
                            // SetNewLabel gives it a label.
                            cell.Initialize();
                            InitializeRowChild(TableFooterRow, cell);
                            cell.Column = TableFooterColumns[i];
                            cell.ColumnWidth = TableFooterColumns[i].ColumnWidth;
                            cell.SectionIndex = sec;
                            cell.IsInFooter = true;
                            // Labelをセット
                            cell.SetNewLabel();
                            TableFooterRow.TableCells.Add(cell);
                        }
                    }
                }

                TableFooterRow.TableCells.ToList().ForEach(cell =>
                {
                    // Footer cells outside the footer column count or section count are removed
                    // through a copied list.
                    if (cell.Column.ColumnIndex >= TableLayout.FooterColumnCount || cell.SectionIndex >= TableFooterRow.TableRowLayout.SectionCount)
                        TableFooterRow.TableCells.Remove(cell);
                });
            }

            // Display rows are rebuilt from RowCount after the structure changes.
            InitializeRows();
        }

        /// <summary>
        /// 情報を格納する。
        /// </summary>
        public override void Save()
        {
            // The backing field is assigned directly rather than through Model.
            if (Model == null)
            {
                // A table with no model gets a new TablePanel before base.Save, which fills the
                // common fields into it.
                _model = new TablePanel();
            }
            // The table-specific fields are written after base.Save, so they override anything it
            // placed in the same fields.
            base.Save();

            // サイズと座標
            TablePanel panelModel = Model as TablePanel;
            // If Model is some other type, only the base part is saved and the table fields are
            // not written.
            if (panelModel == null) return;
            // Width and Height are stored as currently held; Load restores both.
            panelModel.Width = Width;
            panelModel.Height = Height;

            // 表列(データ情報含む)
            panelModel.ItemCount = TableLayout.RowCount;
            panelModel.HasFooter = TableLayout.IsShowFooter;

            // 表列
            panelModel.Columns = new ObservableCollection<TableColumnInfo>();
            // Columns are written in ColumnIndex order because inserted columns are appended to
            // the collection at its end, whatever their position.
            foreach (TableColumnViewModel tableCol in TableColumns.OrderBy(c => c.ColumnIndex))
            {
                // Each column first saves into its own Model, which is then added to the panel's
                // new list.
                tableCol.Save();
                panelModel.Columns.Add(tableCol.Model as TableColumnInfo);
            }

            // 表フッタ列
            panelModel.FooterColumns = new ObservableCollection<TableFooterColumnInfo>();
            // Footer columns are also written in ColumnIndex order, and Load renumbers both lists
            // from 0 in list order.
            foreach (TableColumnViewModel tableFooterCol in TableFooterColumns.OrderBy(c => c.ColumnIndex))
            {
                tableFooterCol.Save();
                panelModel.FooterColumns.Add(tableFooterCol.Model as TableFooterColumnInfo);
            }

            // 表ヘッダ行
            TableHeaderRow.Save();
            // The header row is saved without a null check, so a table must always have one when
            // it is saved.
            panelModel.HeaderRow = TableHeaderRow.Model as TableHeaderFooterRowInfo;

            // 表フッタ行
            if (TableFooterRow != null)
            {
                // When there is no footer row, the panel's FooterRow is not assigned here.
                TableFooterRow.Save();
                panelModel.FooterRow = TableFooterRow.Model as TableHeaderFooterRowInfo;
            }

            // 表フッタ明細行
            panelModel.ItemFooterRows = new ObservableCollection<TableItemFooterRowInfo>();
            // A new list replaces the old one, so removed item-footer rows do not stay in the
            // model.
            foreach (TableItemFooterRowViewModel item in TableItemFooterRows)
            {
                item.Save();
                panelModel.ItemFooterRows.Add(item.Model as TableItemFooterRowInfo);
            }

            // 表明細行
            TableItemRowLayout.Save();
            // The item row template is saved as the panel's ItemRow; Load rebuilds the item-footer
            // cells from it.
            panelModel.ItemRow = TableItemRowLayout.Model as TableItemRowInfo;

            // 表罫線
            panelModel.LeftTopArcLine = TableBorder.LeftTopArcLine.ToLine();
            // Like the first arc line, every border line is written through ToLine and read back
            // in Load with LineHelper.ToLineArgsViewModel.
            panelModel.RightTopArcLine = TableBorder.RightTopArcLine.ToLine();
            panelModel.LeftBottomArcLine = TableBorder.LeftBottomArcLine.ToLine();
            panelModel.RightBottomArcLine = TableBorder.RightBottomArcLine.ToLine();
            panelModel.HeaderTopLine = TableBorder.HeaderTopLine.ToLine();
            panelModel.HeaderBottomLine = TableBorder.HeaderBottomLine.ToLine();
            panelModel.FooterTopLine = TableBorder.FooterTopLine.ToLine();
            panelModel.FooterBottomLine = TableBorder.FooterBottomLine.ToLine();
            panelModel.LeftLine = TableBorder.LeftLine.ToLine();
            panelModel.RightLine = TableBorder.RightLine.ToLine();
            panelModel.ItemHorizontalLine = TableBorder.ItemHorizontalLine.ToLine();
            panelModel.VerticalLine = TableBorder.VerticalLine.ToLine();
        }

        /// <summary>
        /// 表明細位置情報を更新する。
        /// </summary>
        public void UpdateFormItems()
        {
            // Dispatcher.Invoke blocks until the action has run on the UI thread, so callers see
            // the rebuilt rows when this returns.
            if (Application.Current == null) { return; }
            // Display rows are ObservableCollection items bound to the view, so they are rebuilt
            // on the UI dispatcher thread. Without an Application nothing is updated.
            Application.Current.Dispatcher.Invoke((Action)(() =>
            {
                // Model is checked inside the dispatched action, so the value seen is the one
                // current when the action runs.
                if (Model == null) { return; }
                // Editing shows only data rows. The display path also adds item-footer rows,
                // tax-rate lines and blank padding.
                if (IsEditing)
                {
                    // IsEditing is read on each call, so switching it takes effect on the next
                    // update.
                    UpdateEditFormItems();
                }
                else
                {
                    UpdateDisplayFormItems();
                }
            }));
        }

        /// <summary>
        /// 税率別フッタ行の数を取得します。
        /// </summary>
        /// <returns>税率別フッタ行の数</returns>
        public int GetFooterCount()
        {
            // The count stays zero when SetSummaryPerTaxRate returns null.
            int count = 0;

            FormViewModel form = ParentContent as FormViewModel;
            // The form is used without a null check, so this requires the parent content to be a
            // FormViewModel.
            IEnumerable<TallyTaxRate> tallyTaxRate = form.SetSummaryPerTaxRate();
            if (tallyTaxRate != null)
            {
                // TaxCounting is checked for each rate, so DontAlwaysFractionCalculate makes every
                // rate count one line. For example, 10% and 8% then give 1 + 1 = 2 instead of 4.
                foreach (var value in tallyTaxRate)
                {
                    // A zero rate, an empty rate type or DontAlwaysFractionCalculate gives one
                    // line per rate; any other rate gives an amount line and a tax line. For
                    // example, 10%, reduced 8% and 0% give 2 + 2 + 1 = 5.
                    if (value.TaxRate == 0M || value.TaxRateType == Guid.Empty || form.TaxCounting.Value == TaxCounting.DontAlwaysFractionCalculate)
                    {
                        count++;
                    }
                    else
                    {
                        count += 2;
                    }
                }
            }

            // The count depends only on the summary and the tax counting setting, not on the
            // table's own rows.
            return count;
        }

        /// <summary>
        /// 表示位置情報とサイズのみを読み込む
        /// (プレビュー更新処理で使用する_アプリ全体軽快化の為に追加)
        /// </summary>
        public void LoadOnlyPositionAndSize(TablePanel model)
        {
            // Only the size and the X, Y and Z position come from the model; columns, rows,
            // borders and styles stay as they are.
            IsLoading = true;

            this.Width = model.Width;
            this.Height = model.Height;
            this.X = model.X;
            this.Y = model.Y;
            this.Z = model.Z;

            // IsLoading is cleared unconditionally, even if it was already set before this call.
            IsLoading = false;
        }

        /// <summary>
        /// Modelから画面情報を作成する。
        /// </summary>
        protected override void Load()
        {
            base.Load();
            // IsLoading goes on after base.Load. The early return below for a non-TablePanel model
            // leaves it set.
            IsLoading = true;

            // レイアウト種別
            this.LayoutControlType = LayoutControlType.Table;

            // サイズと座標
            TablePanel panelModel = this.Model as TablePanel;
            if (panelModel == null) return;
            this.Width = panelModel.Width;
            this.Height = panelModel.Height;

            // A new layout object replaces any previous one, and its counts are taken from the
            // saved lists.
            TableLayout = new TableLayoutArgsViewModel();
            TableLayout.IsShowFooter = panelModel.FooterRow != null;
            // FooterColumns, Columns and ItemFooterRows are read without null checks, so the saved
            // panel must carry all three lists.
            TableLayout.FooterColumnCount = panelModel.FooterColumns.Count;
            TableLayout.ColumnCount = panelModel.Columns.Count;
            // ItemCount from Save becomes RowCount here.
            TableLayout.RowCount = panelModel.ItemCount;
            TableLayout.ItemFooterRowCount = panelModel.ItemFooterRows.Count;
            // This overwrites the value derived from FooterRow two lines above, so the saved
            // HasFooter flag decides.
            TableLayout.IsShowFooter = panelModel.HasFooter;

            // 罫線
            LineArgs = CreateLineArgs();
            // The border object is created fresh, and each side is converted from the saved line.
            TableBorder = new TableBorderArgsViewModel();
            TableBorder.LeftTopArcLine = LineHelper.ToLineArgsViewModel(panelModel.LeftTopArcLine);
            TableBorder.RightTopArcLine = LineHelper.ToLineArgsViewModel(panelModel.RightTopArcLine);
            TableBorder.LeftBottomArcLine = LineHelper.ToLineArgsViewModel(panelModel.LeftBottomArcLine);
            TableBorder.RightBottomArcLine = LineHelper.ToLineArgsViewModel(panelModel.RightBottomArcLine);
            TableBorder.HeaderTopLine = LineHelper.ToLineArgsViewModel(panelModel.HeaderTopLine);
            TableBorder.HeaderBottomLine = LineHelper.ToLineArgsViewModel(panelModel.HeaderBottomLine);
            TableBorder.FooterTopLine = LineHelper.ToLineArgsViewModel(panelModel.FooterTopLine);
            TableBorder.FooterBottomLine = LineHelper.ToLineArgsViewModel(panelModel.FooterBottomLine);
            TableBorder.LeftLine = LineHelper.ToLineArgsViewModel(panelModel.LeftLine);
            TableBorder.RightLine = LineHelper.ToLineArgsViewModel(panelModel.RightLine);
            TableBorder.ItemHorizontalLine = LineHelper.ToLineArgsViewModel(panelModel.ItemHorizontalLine);
            TableBorder.VerticalLine = LineHelper.ToLineArgsViewModel(panelModel.VerticalLine);

            //表列
            int index = 0;
            // Column indexes come from the order in the saved list. This matches Save, which
            // writes them sorted by index.
            foreach (var tc in panelModel.Columns)
            {
                // Each column is linked to this table through InitializeChild before its index and
                // Model are set.
                TableColumnViewModel tableColumn = new TableColumnViewModel();
                InitializeChild(tableColumn);
                tableColumn.ColumnIndex = index++;
                tableColumn.Model = tc;
                TableColumns.Add(tableColumn);
            }

            //表フッタ列
            index = 0;
            // Footer columns are numbered from 0 in saved list order, as the main columns are.
            foreach (var tc in panelModel.FooterColumns)
            {
                TableFooterColumnViewModel tableColumn = new TableFooterColumnViewModel();
                InitializeChild(tableColumn);
                tableColumn.ColumnIndex = index++;
                tableColumn.Model = tc;
                TableFooterColumns.Add(tableColumn);
            }


            // Without a saved header row, TableHeaderRow keeps its previous value; Save reads it
            // without a check.
            if (panelModel.HeaderRow != null)
            {
                //ヘッダー行
                this.TableHeaderRow = new TableRowViewModel();
                InitializeChild(this.TableHeaderRow);
                this.TableHeaderRow.Model = panelModel.HeaderRow;
            }

            // 背景縞(行にない情報)
            this.BackgroundStripe = new StripeArgsViewModel();

            // The item row must be loaded before the item-footer rows, because their cells are
            // cloned from its cells.
            if (panelModel.ItemRow != null)
            {
                //明細行
                this.TableItemRowLayout = new TableItemRowViewModel();
                // The item row is linked to this table before its Model is assigned.
                InitializeChild(TableItemRowLayout);
                this.TableItemRowLayout.Model = panelModel.ItemRow;
            }


            //表フッタ明細行
            foreach (var fr in panelModel.ItemFooterRows)
            {
                // Each saved item-footer row is linked and loaded, then its cells are replaced by
                // copies of the item row cells, so cells made from the saved row are discarded.
                TableItemFooterRowViewModel row = new TableItemFooterRowViewModel();
                InitializeChild(row);
                row.Model = fr;
                TableItemFooterRows.Add(row);
                row.TableCells.Clear();
                // TableItemRowLayout is read here without a null check, so saved item-footer rows
                // require a saved ItemRow.
                foreach (TableCellViewModel cell in this.TableItemRowLayout.TableCells)
                {
                    TableCellViewModel newCell = new TableCellViewModel();
                    // The copy takes its column, width, section and input control from the
                    // matching layout cell.
                    InitializeRowChild(row, newCell);
                    newCell.Column = cell.Column;
                    newCell.ColumnWidth = cell.ColumnWidth;
                    newCell.SectionIndex = cell.SectionIndex;
                    newCell.IsInFooter = false;
                    newCell.InputControl = cell.InputControl;
                    newCell.IsInItemRowFooter = true;
                    row.TableCells.Add(newCell);
                }
            }

            // Without a saved footer row, TableFooterRow keeps its previous value.
            if (panelModel.FooterRow != null)
            {
                // フッタ行
                this.TableFooterRow = new TableRowViewModel();
                InitializeChild(this.TableFooterRow);
                this.TableFooterRow.Model = panelModel.FooterRow;
                // Footer row cells are flagged after the model is applied, so cells created from
                // the model are marked as being in the footer.
                foreach (TableCellViewModel cell in this.TableFooterRow.TableCells)
                {
                    cell.IsInFooter = true;
                }
            }

            IsUsePageOnly = false;

            // Row setup runs after every row from the model is in place.
            InitializeRows();
            // The defaults are applied while IsLoading is still set, so the rows keep the styles
            // they loaded from the model.
            InitializeFontAndAlignment();

            // Only from here on do table-level style changes reach the rows.
            IsLoading = false;
        }

        /// <summary>
        /// 背景色の変更が行われる前に実行される処理を定義する。
        /// </summary>
        protected virtual void OnBackgroundChanging(Brush oldValue, Brush newValue)
        {
            // During load the rows already carry their saved styles, so the table-level value is
            // not pushed down. All rows except the item footers must exist.
            if (IsLoading) return;
            // The value goes to the header row, the item layout row, each item-footer row and the
            // footer row, in that order.
            this.TableHeaderRow.Background = newValue;
            this.TableItemRowLayout.Background = newValue;
            foreach (var row in this.TableItemFooterRows)
            {
                row.Background = newValue;
            }
            this.TableFooterRow.Background = newValue;
        }

        /// <summary>
        /// 背景色テーマを値に適用するかの変更が行われた時に実行される処理を定義する。
        /// </summary>
        protected virtual void OnIsUseBackgroundThemeChanged()
        {
            // Theme flags assigned during Initialize or Load therefore stay on the table only.
            if (IsLoading) return;
            // Each theme flag is passed on to every row, including each item-footer row.
            this.TableHeaderRow.IsUseBackgroundTheme = this.IsUseBackgroundTheme;
            this.TableItemRowLayout.IsUseBackgroundTheme = this.IsUseBackgroundTheme;
            foreach (var row in this.TableItemFooterRows)
            {
                row.IsUseBackgroundTheme = this.IsUseBackgroundTheme;
            }
            this.TableFooterRow.IsUseBackgroundTheme = this.IsUseBackgroundTheme;
        }

        /// <summary>
        /// フォントファミリの変更が行われた時に実行される処理を定義する。
        /// </summary>
        protected virtual void OnFontFamilyChanging(FontFamily oldValue, FontFamily newValue)
        {
            // As with the other Changing handlers, the rows get the family before the table's own
            // field changes.
            if (IsLoading) return;
            this.TableHeaderRow.FontFamily = newValue;
            this.TableItemRowLayout.FontFamily = newValue;
            foreach (var row in this.TableItemFooterRows)
            {
                row.FontFamily = newValue;
            }
            this.TableFooterRow.FontFamily = newValue;
        }

        /// <summary>
        /// フォントの大きさの変更が行われる前に実行される処理を定義する。
        /// </summary>
        protected virtual void OnFontSizeChanging(double oldValue, double newValue)
        {
            // For example, changing FontSize from 12 to 14 after loading assigns 14 to every row;
            // assigning 14 again does nothing, because the setter compares first.
            if (IsLoading) return;
            this.TableHeaderRow.FontSize = newValue;
            this.TableItemRowLayout.FontSize = newValue;
            foreach (var row in this.TableItemFooterRows)
            {
                row.FontSize = newValue;
            }
            this.TableFooterRow.FontSize = newValue;
        }

        /// <summary>
        /// 太字かどうかの変更が行われる前に実行される処理を定義する。
        /// </summary>
        protected virtual void OnIsBoldChanging(bool oldValue, bool newValue)
        {
            // Bold is passed to all rows, including each item-footer row.
            if (IsLoading) return;
            this.TableHeaderRow.IsBold = newValue;
            this.TableItemRowLayout.IsBold = newValue;
            foreach (var row in this.TableItemFooterRows)
            {
                row.IsBold = newValue;
            }
            this.TableFooterRow.IsBold = newValue;
        }

        /// <summary>
        /// 斜体かどうかの変更が行われる前に実行される処理を定義する。
        /// </summary>
        protected virtual void OnIsItalicChanging(bool oldValue, bool newValue)
        {
            // Italic is passed to all rows, including each item-footer row.
            if (IsLoading) return;
            this.TableHeaderRow.IsItalic = newValue;
            this.TableItemRowLayout.IsItalic = newValue;
            foreach (var row in this.TableItemFooterRows)
            {
                row.IsItalic = newValue;
            }
            this.TableFooterRow.IsItalic = newValue;
        }

        /// <summary>
        /// 下線が付いているかどうかの変更が行われる前に実行される処理を定義する。
        /// </summary>
        protected virtual void OnIsUnderlineChanging(bool oldValue, bool newValue)
        {
            // Underline is passed to all rows, including each item-footer row.
            if (IsLoading) return;
            this.TableHeaderRow.IsUnderline = newValue;
            this.TableItemRowLayout.IsUnderline = newValue;
            foreach (var row in this.TableItemFooterRows)
            {
                row.IsUnderline = newValue;
            }
            this.TableFooterRow.IsUnderline = newValue;
        }

        /// <summary>
        /// 垂直方向の寄せ方の変更が行われる前に実行される処理を定義する。
        /// </summary>
        protected virtual void OnVerticalAlignmentChanging(VerticalAlignment oldValue, VerticalAlignment newValue)
        {
            // Vertical alignment is passed to all rows in the same order as the other styles.
            if (IsLoading) return;
            this.TableHeaderRow.VerticalAlignment = newValue;
            this.TableItemRowLayout.VerticalAlignment = newValue;
            foreach (var row in this.TableItemFooterRows)
            {
                row.VerticalAlignment = newValue;
            }
            this.TableFooterRow.VerticalAlignment = newValue;
        }

        /// <summary>
        /// 水平方向の寄せ方の変更が行われる前に実行される処理を定義する。
        /// </summary>
        protected virtual void OnHorizontalAlignmentChanging(HorizontalAlignment oldValue, HorizontalAlignment newValue)
        {
            // Horizontal alignment is passed to all rows in the same order as the other styles.
            if (IsLoading) return;
            this.TableHeaderRow.HorizontalAlignment = newValue;
            this.TableItemRowLayout.HorizontalAlignment = newValue;
            foreach (var row in this.TableItemFooterRows)
            {
                row.HorizontalAlignment = newValue;
            }
            this.TableFooterRow.HorizontalAlignment = newValue;
        }

        /// <summary>
        /// 前景色（ブラシ）の変更が行われる前に実行される処理を定義する。
        /// </summary>
        protected virtual void OnForegroundChanging(Brush oldValue, Brush newValue)
        {
            // The new foreground brush is shared, not copied, by the table and all its rows.
            if (IsLoading) return;
            this.TableHeaderRow.Foreground = newValue;
            this.TableItemRowLayout.Foreground = newValue;
            foreach (var row in this.TableItemFooterRows)
            {
                row.Foreground = newValue;
            }
            this.TableFooterRow.Foreground = newValue;
        }

        /// <summary>
        /// フォントスタイルテーマを値に適用するかの変更が行われた時に実行される処理を定義する。
        /// </summary>
        protected virtual void OnIsUseFontThemeChanged()
        {
            // The font theme flag is passed to every row, as the background theme flag is.
            if (IsLoading) return;
            this.TableHeaderRow.IsUseFontTheme = this.IsUseFontTheme;
            this.TableItemRowLayout.IsUseFontTheme = this.IsUseFontTheme;
            foreach (var row in this.TableItemFooterRows)
            {
                row.IsUseFontTheme = this.IsUseFontTheme;
            }
            this.TableFooterRow.IsUseFontTheme = this.IsUseFontTheme;
        }

        /// <summary>
        /// 内容情報を変更した際に行われる共通処理
        /// </summary>
        protected override void OnParentContentChanged()
        {
            // After the parent content changes, every column and row is initialized again so each
            // one points at the new content.
            base.OnParentContentChanged();
            // 表列
            if (TableColumns != null)
            {
                // Each main column is initialized again against the new parent content.
                foreach (TableColumnViewModel col in TableColumns)
                {
                    InitializeChild(col);
                }
            }
            // 表フッタ列
            if (TableFooterColumns != null)
            {
                // Footer columns are initialized again in the same way.
                foreach (TableColumnViewModel col in TableFooterColumns)
                {
                    InitializeChild(col);
                }
            }
            // 表行
            if (TableHeaderRow != null)
            {
                // Rows are initialized again after the columns; the display rows in
                // DisplayFormItems are not included here.
                InitializeChild(TableHeaderRow);
            }
            if (TableItemRowLayout != null)
            {
                InitializeChild(TableItemRowLayout);
            }
            if (TableItemFooterRows != null)
            {
                // Each item-footer row is initialized again individually.
                foreach (TableItemFooterRowViewModel row in TableItemFooterRows)
                {
                    InitializeChild(row);
                }
            }
            if (TableFooterRow != null)
            {
                InitializeChild(TableFooterRow);
            }
        }

        /// <summary>
        /// 子オブジェクトを初期化する。
        /// </summary>
        protected override void InitializeChild(FormEditChildViewModel child)
        {
            // The base initialization runs first, then the Table link is set.
            base.InitializeChild(child);

            // Only table content gets a back-reference to this table. The cells and columns use it
            // to reach the layout and borders.
            if (child is TableContentViewModel)
            {
                ((TableContentViewModel)child).Table = this;
            }
        }

        #region Command:UIActions

        /// <summary>
        /// 指定したViewModelを削除するコマンド
        /// </summary>
        public ICommand DeleteControlCommand { get; private set; }

        /// <summary>
        /// フッタ表示を切り替えるコマンド
        /// </summary>
        public ICommand ChangeFooterVisibilityCommand { get; private set; }

        /// <summary>
        /// 明細行を追加するコマンド
        /// </summary>
        public ICommand DetailItemAddCommand { get; private set; }

        /// <summary>
        /// 明細行を削除するコマンド
        /// </summary>
        public ICommand DetailItemDeleteCommand { get; private set; }

        /// <summary>
        /// 明細フッタ行を追加するコマンド
        /// </summary>
        public ICommand DetailFooterAddCommand { get; private set; }

        /// <summary>
        /// 明細フッタ行を削除するコマンド
        /// </summary>
        public ICommand DetailFooterDeleteCommand { get; private set; }

        /// <summary>
        /// 左側にヘッダ列を追加するコマンド
        /// </summary>
        public ICommand HeaderLeftColumnAddCommand { get; private set; }

        /// <summary>
        /// 右側にヘッダ列を追加するコマンド
        /// </summary>
        public ICommand HeaderRightColumnAddCommand { get; private set; }

        /// <summary>
        /// ヘッダ列を削除するコマンド
        /// </summary>
        public ICommand HeaderColumnDeleteCommand { get; private set; }

        /// <summary>
        /// 左側にフッタ列を追加するコマンド
        /// </summary>
        public ICommand FooterLeftColumnAddCommand { get; private set; }

        /// <summary>
        /// 右側にフッタ列を追加するコマンド
        /// </summary>
        public ICommand FooterRightColumnAddCommand { get; private set; }

        /// <summary>
        /// フッタ列を削除するコマンド
        /// </summary>
        public ICommand FooterColumnDeleteCommand { get; private set; }

        /// <summary>
        /// フッタ行から直接入力のラベルを削除するコマンド
        /// </summary>
        public ICommand FooterCellDeleteCommand { get; private set; }

        #endregion Command:UIActions

        /// <summary>
        /// レイアウトが更新された時に発生するイベント
        /// </summary>
        public event EventHandler LayoutUpdated;

        /// <summary>
        /// レイアウト更新イベントを発生させる。
        /// </summary>
        protected void OnLayoutUpdated()
        {
            // The handler is copied to a local first, so the check and the call use the same
            // delegate even if a listener unsubscribes in between.
            EventHandler handler = LayoutUpdated;
            if (handler == null)
            {
                return;
            }
            handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// レイアウトを更新する。
        /// </summary>
        public void UpdateLayout()
        {
            // Passing false only raises LayoutUpdated; columns and cells are not rebuilt.
            UpdateLayout(false);
        }

        /// <summary>
        /// レイアウトを更新する。
        /// </summary>
        /// <param name="isAlsoRefreshLayout">表の構成も更新するか</param>
        public void UpdateLayout(bool isAlsoRefreshLayout)
        {
            if (isAlsoRefreshLayout)
            {
                // RefreshLayout runs before the event, so listeners see the reconciled structure.
                RefreshLayout();
            }
            OnLayoutUpdated();
        }

        /// <summary>
        /// レイアウトを更新する。
        /// </summary>
        /// <param name="isAlsoRefreshLayout">表の構成も更新するか</param>
        /// <param name="isExpand">列を拡張するか</param>
        public void UpdateLayout(bool isAlsoRefreshLayout, bool isExpand)
        {
            if (isAlsoRefreshLayout)
            {
                RefreshLayout();
            }
            // The same local copy of the handler is used as in OnLayoutUpdated.
            EventHandler handler = LayoutUpdated;
            if (handler == null)
            {
                return;
            }
            // This overload passes ColumnExpandEventArgs, so listeners can tell that a column was
            // added.
            handler(this, new ColumnExpandEventArgs() { IsExpand = isExpand });
        }

        /// <summary>
        /// 同じページの他の表と明細行数を合わせる。
        /// </summary>
        internal void SyncItemRowCount()
        {
            // Nothing is synchronized when there is no parent content.
            var content = ParentContent;
            if (content == null)
            {
                return;
            }
            // Only controls of CurrentPage are checked, while SyncItemFooterRow goes through
            // GetChildControls.
            foreach (TableViewModel table in content.CurrentPage.Controls.OfType<TableViewModel>())
            {
                // Only tables on the current page whose row count differs are changed. Each of
                // them then refreshes its display.
                if (this != table && table.TableLayout.RowCount != TableLayout.RowCount)
                {
                    // UpdateLayout without arguments only raises LayoutUpdated on the other table;
                    // its columns and cells are not rebuilt here.
                    table.TableLayout.RowCount = TableLayout.RowCount;
                    table.UpdateLayout();
                }
            }
        }

        /// <summary>
        /// 他の表と明細フッタ行を合わせる。
        /// </summary>
        internal void SyncItemFooterRow()
        {
            // Nothing is synchronized when there is no parent content.
            var content = ParentContent;
            if (content == null)
            {
                return;
            }
            // GetChildControls is searched here, so tables beyond the current page are also
            // aligned.
            foreach (TableViewModel table in content.GetChildControls().OfType<TableViewModel>())
            {
                if (this != table)
                {
                    // The row count is set first and the layout refreshed, which creates or trims
                    // the other table's item-footer rows. Text and type are then copied by index.
                    table.TableLayout.ItemFooterRowCount = TableLayout.ItemFooterRowCount;
                    // UpdateLayout(true) runs RefreshLayout on the other table, which adds or
                    // trims its item-footer rows to exactly the new count before the copy.
                    table.UpdateLayout(true);
                    for (int i = 0; i < TableLayout.ItemFooterRowCount; i++)
                    {
                        // Stops at the shorter list, so an index missing from this table is never
                        // read.
                        if (i >= TableItemFooterRows.Count)
                        {
                            break;
                        }
                        // Index i exists on the other table because its refresh gave it exactly
                        // ItemFooterRowCount rows.
                        TableItemFooterRowViewModel dstRow = table.TableItemFooterRows[i];
                        TableItemFooterRowViewModel srcRow = TableItemFooterRows[i];
                        // Only Text and ItemFooterType are copied; cells and layout come from the
                        // other table's own refresh.
                        dstRow.Text = srcRow.Text;
                        dstRow.ItemFooterType = srcRow.ItemFooterType;
                    }
                }
            }
        }

        /// <summary>
        /// 他の表から明細行数と明細フッタ行を同期させる。
        /// </summary>
        internal void SyncToOtherTableInTheSamePage()
        {
            // Nothing is synchronized when there is no parent content.
            var content = ParentContent;
            if (content == null)
            {
                return;
            }
            foreach (TableViewModel table in content.CurrentPage.Controls.OfType<TableViewModel>())
            {
                // The first other table found pushes its own row count and footers to every table,
                // this one included. This table therefore adopts its values. The whole-document
                // search runs only when the current page has no other table.
                if (this != table)
                {
                    // For example, if the page holds this table with 20 rows and another with 15,
                    // the other table pushes 15 to this one.
                    table.SyncItemRowCount();
                    table.SyncItemFooterRow();
                    return;
                }
            }
            // The fallback searches all child controls; if no other table exists anywhere, nothing
            // changes.
            foreach (TableViewModel table in content.GetChildControls().OfType<TableViewModel>())
            {
                if (this != table)
                {
                    table.SyncItemRowCount();
                    table.SyncItemFooterRow();
                    return;
                }
            }
        }

        /// <summary>
        /// 明細行と明細フッタ行の高さと段数を指定した行に合わせる。
        /// </summary>
        /// <param name="row">基準の行レイアウト</param>
        internal void SyncItemRowAndItemFooterRowHeightBy(TableRowLayoutArgsViewModel row)
        {
            // Only the item row layout drives this sync. Changes to the header or footer row
            // height are ignored.
            if (TableFooterRow.TableRowLayout == row || TableHeaderRow.TableRowLayout == row)
            {
                // When the given layout belongs to the header or footer row, nothing changes.
                return;
            }
            // A later RefreshLayout uses the new SectionCount to add or remove item cells per
            // section.
            TableItemRowLayout.TableRowLayout.RowHeight = row.RowHeight;
            TableItemRowLayout.TableRowLayout.SectionCount = row.SectionCount;
            foreach (TableItemFooterRowViewModel footerRow in TableItemFooterRows)
            {
                // Each item-footer row gets the same height and section count as the item row.
                footerRow.TableRowLayout.RowHeight = row.RowHeight;
                footerRow.TableRowLayout.SectionCount = row.SectionCount;
            }
        }

        /// <summary>
        /// 明細フッタ行を追加できるか。
        /// </summary>
        /// <returns>追加できる場合はtrue</returns>
        public bool CanAddItemFooter()
        {
            // ParentContent is used without a null check, and each table is compared against its
            // own RowCount.
            foreach (TableViewModel table in ParentContent.GetChildControls().OfType<TableViewModel>())
            {
                // Adding stops as soon as any table's item-footer count reaches RowCount - 1, so
                // at least one line stays for data. For example, 20 rows allow at most 19 item
                // footers.
                if (table.TableItemFooterRows.Count == table.TableLayout.RowCount - 1)
                {
                    return false;
                }
            }
            // True means no table has reached its limit yet.
            return true;
        }

        /// <summary>
        /// リソースを開放する。
        /// </summary>
        protected override void OnDispose()
        {
            // Children are disposed and their references cleared, so no binding keeps them alive
            // after the table goes.
            base.OnDispose();

            // 表列
            if (TableColumns != null)
            {
                // Each column is disposed before the collection is cleared, so none stays
                // referenced by the table.
                foreach (TableColumnViewModel innerTableColumns in TableColumns)
                {
                    innerTableColumns.Dispose();
                }
                TableColumns.Clear();
            }

            // 表ヘッダ行
            if (TableHeaderRow != null)
            {
                this.TableHeaderRow.Dispose();
                // Setting the property to null raises its change notification, so bindings release
                // the disposed row.
                this.TableHeaderRow = null;
            }

            // 表明細行
            if (TableItemRowLayout != null)
            {
                TableItemRowLayout.Dispose();
                // The item layout row is disposed and released in the same way.
                TableItemRowLayout = null;
            }

            // 表フッタ明細行
            if (TableItemFooterRows != null)
            {
                foreach (TableItemFooterRowViewModel row in TableItemFooterRows)
                {
                    row.Dispose();
                }
                // Each item-footer row is disposed before the collection is cleared.
                TableItemFooterRows.Clear();
            }

            // 表フッタ列
            if (TableFooterColumns != null)
            {
                foreach (TableColumnViewModel fcol in TableFooterColumns)
                {
                    fcol.Dispose();
                }
                // Footer columns are disposed and cleared like the main columns.
                TableFooterColumns.Clear();
            }

            // 表フッタ行
            if (TableFooterRow != null)
            {
                this.TableFooterRow.Dispose();
                // The footer row is disposed only when it exists, since it is optional.
                this.TableFooterRow = null;
            }

            // 表レイアウト
            if (TableLayout != null)
            {
                TableLayout.Dispose();
                // The layout object is disposed and its reference cleared.
                TableLayout = null;
            }

            // 表罫線
            if (TableBorder != null)
            {
                TableBorder.Dispose();
                // The border object is disposed and its reference cleared.
                TableBorder = null;
            }

            // 表示情報
            if (DisplayFormItems != null)
            {
                foreach (TableItemRowViewModel item in DisplayFormItems)
                {
                    item.Dispose();
                }
                // Display rows are disposed and cleared like the other child collections.
                DisplayFormItems.Clear();
            }

            // 背景縞　
            if (BackgroundStripe != null)
            {
                BackgroundStripe.Dispose();
                // The stripe object is disposed and its reference cleared.
                BackgroundStripe = null;
            }

            // 罫線
            if (LineArgs != null)
            {
                LineArgs.Dispose();
                // The line settings are disposed last and their reference cleared.
                LineArgs = null;
            }
        }

        #endregion メソッド
    }
}
