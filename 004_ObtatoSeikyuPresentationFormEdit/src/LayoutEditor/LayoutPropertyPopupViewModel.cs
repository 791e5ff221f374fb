using System;
using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;

using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.ViewModels;
using Obtato.Seikyu.Presentation.FormEdit.Common;
using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;
using Obtato.Seikyu.Presentation.FormEdit.Arguments;


namespace Obtato.Seikyu.Presentation.FormEdit.LayoutEditor
{
    public partial class LayoutPropertyPopupViewModel : ChildViewModelBase
    {
        #region Property

        #region Head

        // Founder
        private FormEditViewModel _founder;
        /// <summary>
        /// The event-args fields are static, so one instance is shared by every popup view model
        /// and is never tied to a single instance. Keep each one read-only in use, because a change
        /// to one would affect every instance.
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs _founderChangeArgs;


        // ParentContent
        private MainContentViewModel _parentContent;
        private static System.ComponentModel.PropertyChangedEventArgs _parentContentChangeArgs;


        // IsLayoutPropertyOpened
        private bool _isLayoutPropertyOpened;
        /// <summary>
        /// This flag and the one below are plain bools, so they always hold true or false. They
        /// never take the third, unset state that the nullable value fields further down can hold.
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs _isLayoutPropertyOpenedChangeArgs;


        // IsLoading
        private bool _isLoading;
        private static System.ComponentModel.PropertyChangedEventArgs _isLoadingChangeArgs;
        #endregion


        #region SelectedControls

        // SelectedControls
        private IEnumerable<ISelectable> _selectedControls;
        /// <summary>
        /// This field holds a lazy sequence type rather than a list. Code that reads it more than
        /// once may enumerate the source again. When it is null or empty, there are no selected
        /// elements to describe.
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs _selectedControlsChangeArgs;
        #endregion


        #region Value

        #region Data

        // IsUseData
        private bool _isUseData;
        /// <summary>
        /// Most values below come in pairs: a non-nullable IsUse flag and a value field. A
        /// maintainer adding a property should keep to this pattern, with a bool flag, a value
        /// field and its own static change-args field.
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs _isUseDataChangeArgs;


        // IsEditData
        private bool _isEditData;
        private static System.ComponentModel.PropertyChangedEventArgs _isEditDataChangeArgs;


        // DataText
        private string _dataText;
        private static System.ComponentModel.PropertyChangedEventArgs _dataTextChangeArgs;


        // FormatExample
        private string _formatExample;
        private static System.ComponentModel.PropertyChangedEventArgs _formatExampleChangeArgs;


        // IsUseStringFormat
        private bool _isUseStringFormat;
        private static System.ComponentModel.PropertyChangedEventArgs _isUseStringFormatChangeArgs;


        // StringPrefix
        private string _stringPrefix;
        private static System.ComponentModel.PropertyChangedEventArgs _stringPrefixChangeArgs;


        // StringSuffix
        private string _stringSuffix;
        private static System.ComponentModel.PropertyChangedEventArgs _stringSuffixChangeArgs;


        // IsUseNumFormat
        private bool _isUseNumFormat;
        private static System.ComponentModel.PropertyChangedEventArgs _isUseNumFormatChangeArgs;


        // IsDisplayComma
        private bool? _isDisplayComma;
        /// <summary>
        /// Comma display is a nullable bool. Besides on and off, it can hold null, which is a value
        /// a plain checkbox binding cannot produce by itself.
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs _isDisplayCommaChangeArgs;


        // NumberPrefix
        private NumberPrefix? _numberPrefix;
        /// <summary>
        /// Prefix, suffix and negate formats are nullable enums. Null is a legal state here, so
        /// readers must handle it rather than assume an enum member.
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs _numberPrefixChangeArgs;


        // NumberSuffix
        private NumberSuffix? _numberSuffix;
        private static System.ComponentModel.PropertyChangedEventArgs _numberSuffixChangeArgs;


        // NumberNegate
        private NegateFormat? _numberNegate;
        private static System.ComponentModel.PropertyChangedEventArgs _numberNegateChangeArgs;


        // IsUseDateFormat
        private bool _isUseDateFormat;
        private static System.ComponentModel.PropertyChangedEventArgs _isUseDateFormatChangeArgs;


        // DateFormatString
        private string _dateFormatString;
        private static System.ComponentModel.PropertyChangedEventArgs _dateFormatStringChangeArgs;


        // IsUsePageFormat
        private bool _isUsePageFormat;
        private static System.ComponentModel.PropertyChangedEventArgs _isUsePageFormatChangeArgs;

        // NumberOfPagesFormat
        private NumberOfPagesFormat? _numberOfPagesFormat;
        /// <summary>
        /// This is the only format choice in the page-format group. It is nullable, like the number
        /// formats above.
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs _numberOfPagesFormatChangeArgs;


        // IsUseHideIfGensenEmpty
        private bool _isUseHideIfGensenEmpty;
        private static System.ComponentModel.PropertyChangedEventArgs _isUseHideIfGensenEmptyChangeArgs;


        // HideIfGensenEmpty
        private bool? _hideIfGensenEmpty;
        /// <summary>
        /// The hide setting is nullable, while its IsUse flag above is not. Only the value side can
        /// be left unset.
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs _hideIfGensenEmptyChangeArgs;


        // IsUseTable
        private bool _isUseTable;
        private static System.ComponentModel.PropertyChangedEventArgs _isUseTableChangeArgs;


        // IsUseTableColumn
        private bool _isUseTableColumn;
        private static System.ComponentModel.PropertyChangedEventArgs _isUseTableColumnChangeArgs;


        // IsUseTableRow
        private bool _isUseTableRow;
        private static System.ComponentModel.PropertyChangedEventArgs _isUseTableRowChangeArgs;


        // IsUseTableFooter
        private bool _isUseTableFooter;
        private static System.ComponentModel.PropertyChangedEventArgs _isUseTableFooterChangeArgs;


        // TableColumnCount
        private int? _tableColumnCount;
        /// <summary>
        /// Table counts are nullable ints. Zero and null are distinct states, so code that sums or
        /// compares them must not treat null as zero.
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs _tableColumnCountChangeArgs;


        // TableItemRowCount
        private int? _tableItemRowCount;
        private static System.ComponentModel.PropertyChangedEventArgs _tableItemRowCountChangeArgs;


        // TableItemFooterRowCount
        private int? _tableItemFooterRowCount;
        private static System.ComponentModel.PropertyChangedEventArgs _tableItemFooterRowCountChangeArgs;


        // IsShowTableFooter
        private bool? _isShowTableFooter;
        private static System.ComponentModel.PropertyChangedEventArgs _isShowTableFooterChangeArgs;


        // TableFooterColumnCount
        private int? _tableFooterColumnCount;
        private static System.ComponentModel.PropertyChangedEventArgs _tableFooterColumnCountChangeArgs;


        // IsUseColumn
        private bool _isUseColumn;
        private static System.ComponentModel.PropertyChangedEventArgs _isUseColumnChangeArgs;


        // ColumnWidth
        private double? _columnWidth;
        /// <summary>
        /// Column width is a nullable double, so an unset width stays distinct from a width of
        /// zero.
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs _columnWidthChangeArgs;


        // IsUseColumnHideIfGensenEmpty
        private bool _isUseColumnHideIfGensenEmpty;
        private static System.ComponentModel.PropertyChangedEventArgs _isUseColumnHideIfGensenEmptyChangeArgs;


        // ColumnHideIfGensenEmpty
        private bool? _columnHideIfGensenEmpty;
        private static System.ComponentModel.PropertyChangedEventArgs _columnHideIfGensenEmptyChangeArgs;


        // IsUseTableRowPanel
        private bool _isUseTableRowPanel;
        private static System.ComponentModel.PropertyChangedEventArgs _isUseTableRowPanelChangeArgs;


        // IsUseRow
        private bool _isUseRow;
        private static System.ComponentModel.PropertyChangedEventArgs _isUseRowChangeArgs;


        // TableRowSectionCount
        private int? _tableRowSectionCount;
        private static System.ComponentModel.PropertyChangedEventArgs _tableRowSectionCountChangeArgs;


        // TableRowHeight
        private double? _tableRowHeight;
        /// <summary>
        /// Row height follows the same rule as column width. Null is unset and is not the same as
        /// zero.
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs _tableRowHeightChangeArgs;


        // IsUseItemRowFooter
        private bool _isUseItemRowFooter;
        private static System.ComponentModel.PropertyChangedEventArgs _isUseItemRowFooterChangeArgs;


        // TableItemFooterType
        private ItemFooterType? _tableItemFooterType;
        private static System.ComponentModel.PropertyChangedEventArgs _tableItemFooterTypeChangeArgs;


        // TableItemFooterText
        private string _tableItemFooterText;
        private static System.ComponentModel.PropertyChangedEventArgs _tableItemFooterTextChangeArgs;


        // IsUseSeal
        private bool _isUseSeal;
        private static System.ComponentModel.PropertyChangedEventArgs _isUseSealChangeArgs;


        // SealCount
        private int? _sealCount;
        private static System.ComponentModel.PropertyChangedEventArgs _sealCountChangeArgs;


        // StringOrientation
        private StringOrientation? _stringOrientation;
        private static System.ComponentModel.PropertyChangedEventArgs _stringOrientationChangeArgs;


        // IsUseBackground
        private bool _isUseBackground;
        private static System.ComponentModel.PropertyChangedEventArgs _isUseBackgroundChangeArgs;


        // Background
        private Brush _background;
        /// <summary>
        /// Brush fields are reference types and can be null with no extra wrapper. A null brush is
        /// a possible state for every brush below.
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs _backgroundChangeArgs;


        // IsUseBackgroundTheme
        private bool? _isUseBackgroundTheme;
        /// <summary>
        /// Each theme flag is a nullable bool paired with a brush. The flag and the brush are
        /// separate fields, so a change to one does not change the other.
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs _isUseBackgroundThemeChangeArgs;


        // IsUseBackgroundStripe
        private bool _isUseBackgroundStripe;
        private static System.ComponentModel.PropertyChangedEventArgs _isUseBackgroundStripeChangeArgs;


        // IsBackgroundStripe
        private bool? _isBackgroundStripe;
        private static System.ComponentModel.PropertyChangedEventArgs _isBackgroundStripeChangeArgs;


        // BackgroundStripe
        private Brush _backgroundStripe;
        private static System.ComponentModel.PropertyChangedEventArgs _backgroundStripeChangeArgs;


        // IsUseLine
        private bool _isUseLine;
        private static System.ComponentModel.PropertyChangedEventArgs _isUseLineChangeArgs;


        // LineBrush
        private Brush _lineBrush;
        private static System.ComponentModel.PropertyChangedEventArgs _lineBrushChangeArgs;


        // IsUseLineTheme
        private bool? _isUseLineTheme;
        private static System.ComponentModel.PropertyChangedEventArgs _isUseLineThemeChangeArgs;


        // LineType
        private LineType? _lineType;
        private static System.ComponentModel.PropertyChangedEventArgs _lineTypeChangeArgs;


        // IsUseBoxBorder
        private bool _isUseBoxBorder;
        /// <summary>
        /// The box border uses four sides and four corners. Each has a bool set-flag, a brush, a
        /// nullable line type and, further down, a nullable theme flag. A new edge needs all four
        /// fields to stay consistent with the rest.
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs _isUseBoxBorderChangeArgs;


        // IsSetLeftLine
        private bool _isSetLeftLine;
        private static System.ComponentModel.PropertyChangedEventArgs _isSetLeftLineChangeArgs;


        // LeftLineBrush
        private Brush _leftLineBrush;
        private static System.ComponentModel.PropertyChangedEventArgs _leftLineBrushChangeArgs;


        // LeftLineType
        private LineType? _leftLineType;
        private static System.ComponentModel.PropertyChangedEventArgs _leftLineTypeChangeArgs;


        // IsSetTopLine
        private bool _isSetTopLine;
        private static System.ComponentModel.PropertyChangedEventArgs _isSetTopLineChangeArgs;


        // TopLineBrush
        private Brush _topLineBrush;
        private static System.ComponentModel.PropertyChangedEventArgs _topLineBrushChangeArgs;


        // TopLineType
        private LineType? _topLineType;
        private static System.ComponentModel.PropertyChangedEventArgs _topLineTypeChangeArgs;


        // IsSetRightLine
        private bool _isSetRightLine;
        private static System.ComponentModel.PropertyChangedEventArgs _isSetRightLineChangeArgs;


        // RightLineBrush
        private Brush _rightLineBrush;
        private static System.ComponentModel.PropertyChangedEventArgs _rightLineBrushChangeArgs;


        // RightLineType
        private LineType? _rightLineType;
        private static System.ComponentModel.PropertyChangedEventArgs _rightLineTypeChangeArgs;


        // IsSetBottomLine
        private bool _isSetBottomLine;
        private static System.ComponentModel.PropertyChangedEventArgs _isSetBottomLineChangeArgs;


        // BottomLineBrush
        private Brush _bottomLineBrush;
        private static System.ComponentModel.PropertyChangedEventArgs _bottomLineBrushChangeArgs;


        // BottomLineType
        private LineType? _bottomLineType;
        private static System.ComponentModel.PropertyChangedEventArgs _bottomLineTypeChangeArgs;


        // IsSetTopLeftCornerLine
        private bool _isSetTopLeftCornerLine;
        private static System.ComponentModel.PropertyChangedEventArgs _isSetTopLeftCornerLineChangeArgs;


        // TopLeftCornerLineBrush
        private Brush _topLeftCornerLineBrush;
        private static System.ComponentModel.PropertyChangedEventArgs _topLeftCornerLineBrushChangeArgs;


        // TopLeftCornerLineType
        private LineType? _topLeftCornerLineType;
        private static System.ComponentModel.PropertyChangedEventArgs _topLeftCornerLineTypeChangeArgs;


        // IsSetTopRightCornerLine
        private bool _isSetTopRightCornerLine;
        private static System.ComponentModel.PropertyChangedEventArgs _isSetTopRightCornerLineChangeArgs;


        // TopRightCornerLineBrush
        private Brush _topRightCornerLineBrush;
        private static System.ComponentModel.PropertyChangedEventArgs _topRightCornerLineBrushChangeArgs;


        // TopRightCornerLineType
        private LineType? _topRightCornerLineType;
        private static System.ComponentModel.PropertyChangedEventArgs _topRightCornerLineTypeChangeArgs;


        // IsSetBottomRightCornerLine
        private bool _isSetBottomRightCornerLine;
        private static System.ComponentModel.PropertyChangedEventArgs _isSetBottomRightCornerLineChangeArgs;


        // BottomRightCornerLineBrush
        private Brush _bottomRightCornerLineBrush;
        private static System.ComponentModel.PropertyChangedEventArgs _bottomRightCornerLineBrushChangeArgs;


        // BottomRightCornerLineType
        private LineType? _bottomRightCornerLineType;
        private static System.ComponentModel.PropertyChangedEventArgs _bottomRightCornerLineTypeChangeArgs;


        // IsSetBottomLeftCornerLine
        private bool _isSetBottomLeftCornerLine;
        private static System.ComponentModel.PropertyChangedEventArgs _isSetBottomLeftCornerLineChangeArgs;


        // BottomLeftCornerLineBrush
        private Brush _bottomLeftCornerLineBrush;
        private static System.ComponentModel.PropertyChangedEventArgs _bottomLeftCornerLineBrushChangeArgs;


        // BottomLeftCornerLineType
        private LineType? _bottomLeftCornerLineType;
        private static System.ComponentModel.PropertyChangedEventArgs _bottomLeftCornerLineTypeChangeArgs;


        // IsSetVerticalLine
        private bool _isSetVerticalLine;
        /// <summary>
        /// Two separate bools govern the vertical line: a set-flag and an IsUse flag. Unlike the
        /// edges above, they are stored independently.
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs _isSetVerticalLineChangeArgs;


        // IsUseVerticalLine
        private bool _isUseVerticalLine;
        private static System.ComponentModel.PropertyChangedEventArgs _isUseVerticalLineChangeArgs;


        // VerticalLineBrush
        private Brush _verticalLineBrush;
        private static System.ComponentModel.PropertyChangedEventArgs _verticalLineBrushChangeArgs;


        // VerticalLineType
        private LineType? _verticalLineType;
        private static System.ComponentModel.PropertyChangedEventArgs _verticalLineTypeChangeArgs;


        // IsUseTableBorder
        private bool _isUseTableBorder;
        /// <summary>
        /// The table border lines (header bottom, item horizontal and footer top) follow the same
        /// set, brush, type and theme pattern as the box edges.
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs _isUseTableBorderChangeArgs;


        // IsSetHeaderBottomLine
        private bool _isSetHeaderBottomLine;
        private static System.ComponentModel.PropertyChangedEventArgs _isSetHeaderBottomLineChangeArgs;


        // HeaderBottomLineBrush
        private Brush _headerBottomLineBrush;
        private static System.ComponentModel.PropertyChangedEventArgs _headerBottomLineBrushChangeArgs;


        // HeaderBottomLineType
        private LineType? _headerBottomLineType;
        private static System.ComponentModel.PropertyChangedEventArgs _headerBottomLineTypeChangeArgs;


        // IsSetItemHorizontalLine
        private bool _isSetItemHorizontalLine;
        private static System.ComponentModel.PropertyChangedEventArgs _isSetItemHorizontalLineChangeArgs;


        // ItemHorizontalLineBrush
        private Brush _itemHorizontalLineBrush;
        private static System.ComponentModel.PropertyChangedEventArgs _itemHorizontalLineBrushChangeArgs;


        // ItemHorizontalLineType
        private LineType? _itemHorizontalLineType;
        private static System.ComponentModel.PropertyChangedEventArgs _itemHorizontalLineTypeChangeArgs;


        // IsSetFooterTopLine
        private bool _isSetFooterTopLine;
        private static System.ComponentModel.PropertyChangedEventArgs _isSetFooterTopLineChangeArgs;


        // FooterTopLineBrush
        private Brush _footerTopLineBrush;
        private static System.ComponentModel.PropertyChangedEventArgs _footerTopLineBrushChangeArgs;


        // FooterTopLineType
        private LineType? _footerTopLineType;
        private static System.ComponentModel.PropertyChangedEventArgs _footerTopLineTypeChangeArgs;


        // IsUseLeftLineTheme
        private bool? _isUseLeftLineTheme;
        /// <summary>
        /// The per-edge theme flags are grouped here instead of next to their edges. They are
        /// nullable, while the set-flags are not.
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs _isUseLeftLineThemeChangeArgs;


        // IsUseTopLineTheme
        private bool? _isUseTopLineTheme;
        private static System.ComponentModel.PropertyChangedEventArgs _isUseTopLineThemeChangeArgs;


        // IsUseRightLineTheme
        private bool? _isUseRightLineTheme;
        private static System.ComponentModel.PropertyChangedEventArgs _isUseRightLineThemeChangeArgs;


        // IsUseBottomLineTheme
        private bool? _isUseBottomLineTheme;
        private static System.ComponentModel.PropertyChangedEventArgs _isUseBottomLineThemeChangeArgs;


        // IsUseTopLeftCornerLineTheme
        private bool? _isUseTopLeftCornerLineTheme;
        private static System.ComponentModel.PropertyChangedEventArgs _isUseTopLeftCornerLineThemeChangeArgs;


        // IsUseTopRightCornerLineTheme
        private bool? _isUseTopRightCornerLineTheme;
        private static System.ComponentModel.PropertyChangedEventArgs _isUseTopRightCornerLineThemeChangeArgs;


        // IsUseBottomRightCornerLineTheme
        private bool? _isUseBottomRightCornerLineTheme;
        private static System.ComponentModel.PropertyChangedEventArgs _isUseBottomRightCornerLineThemeChangeArgs;


        // IsUseBottomLeftCornerLineTheme
        private bool? _isUseBottomLeftCornerLineTheme;
        private static System.ComponentModel.PropertyChangedEventArgs _isUseBottomLeftCornerLineThemeChangeArgs;


        // IsUseVerticalLineTheme
        private bool? _isUseVerticalLineTheme;
        private static System.ComponentModel.PropertyChangedEventArgs _isUseVerticalLineThemeChangeArgs;


        // IsUseHeaderBottomLineTheme
        private bool? _isUseHeaderBottomLineTheme;
        private static System.ComponentModel.PropertyChangedEventArgs _isUseHeaderBottomLineThemeChangeArgs;


        // IsUseItemHorizontalLineTheme
        private bool? _isUseItemHorizontalLineTheme;
        private static System.ComponentModel.PropertyChangedEventArgs _isUseItemHorizontalLineThemeChangeArgs;


        // IsUseFooterTopLineTheme
        private bool? _isUseFooterTopLineTheme;
        private static System.ComponentModel.PropertyChangedEventArgs _isUseFooterTopLineThemeChangeArgs;


        // IsUseTextStyle
        private bool _isUseTextStyle;
        private static System.ComponentModel.PropertyChangedEventArgs _isUseTextStyleChangeArgs;


        // SystemFontFamilies
        private IEnumerable<FontFamily> _systemFontFamilies;


        // FontFamily
        private FontFamily _fontFamily;
        private static System.ComponentModel.PropertyChangedEventArgs _fontFamilyChangeArgs;


        // FontSize
        private double? _fontSize;
        private static System.ComponentModel.PropertyChangedEventArgs _fontSizeChangeArgs;


        // IsBold
        private bool? _isBold;
        private static System.ComponentModel.PropertyChangedEventArgs _isBoldChangeArgs;


        // IsItalic
        private bool? _isItalic;
        private static System.ComponentModel.PropertyChangedEventArgs _isItalicChangeArgs;


        // IsUnderline
        private bool? _isUnderline;
        private static System.ComponentModel.PropertyChangedEventArgs _isUnderlineChangeArgs;


        // HorizontalAlignment
        private Obtato.Seikyu.Model.HorizontalAlignment? _horizontalAlignment;
        /// <summary>
        /// The alignment fields are written with the full model namespace because System.Windows
        /// also defines HorizontalAlignment and VerticalAlignment. A short name would be ambiguous
        /// with both namespaces imported.
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs _horizontalAlignmentChangeArgs;


        // VerticalAlignment
        private Obtato.Seikyu.Model.VerticalAlignment? _verticalAlignment;
        private static System.ComponentModel.PropertyChangedEventArgs _verticalAlignmentChangeArgs;


        // Foreground
        private Brush _foreground;
        private static System.ComponentModel.PropertyChangedEventArgs _foregroundChangeArgs;


        // IsUseFontTheme
        private bool? _isUseFontTheme;
        private static System.ComponentModel.PropertyChangedEventArgs _isUseFontThemeChangeArgs;
        #endregion


        #region Layout

        // IsUseLayout
        private bool _isUseLayout;
        private static System.ComponentModel.PropertyChangedEventArgs _isUseLayoutChangeArgs;


        // IsUseCoordinate
        private bool _isUseCoordinate;
        private static System.ComponentModel.PropertyChangedEventArgs _isUseCoordinateChangeArgs;


        // X
        private double? _x;
        /// <summary>
        /// Coordinates and sizes are nullable doubles, so an unset X, Y, width or height stays
        /// distinct from zero.
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs _xChangeArgs;


        // Y
        private double? _y;
        private static System.ComponentModel.PropertyChangedEventArgs _yChangeArgs;


        // IsUseHeight
        private bool _isUseHeight;
        private static System.ComponentModel.PropertyChangedEventArgs _isUseHeightChangeArgs;


        // Height
        private double? _height;
        private static System.ComponentModel.PropertyChangedEventArgs _heightChangeArgs;


        // IsUseWidth
        private bool _isUseWidth;
        private static System.ComponentModel.PropertyChangedEventArgs _isUseWidthChangeArgs;


        // Width
        private double? _width;
        private static System.ComponentModel.PropertyChangedEventArgs _widthChangeArgs;


        // IsUsePageOnly
        private bool _isUsePageOnly;
        private static System.ComponentModel.PropertyChangedEventArgs _isUsePageOnlyChangeArgs;


        // IsFirstPageOnly
        private bool? _isFirstPageOnly;
        /// <summary>
        /// The first-page and last-page flags are separate nullable bools, so both can be true at
        /// the same time.
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs _isFirstPageOnlyChangeArgs;


        // IsLastPageOnly
        private bool? _isLastPageOnly;
        private static System.ComponentModel.PropertyChangedEventArgs _isLastPageOnlyChangeArgs;


        // IsUseImage
        private bool _isUseImage;
        private static System.ComponentModel.PropertyChangedEventArgs _isUseImageChangeArgs;


        // ImageId
        private Guid? _imageId;
        /// <summary>
        /// The image id is a nullable Guid. Null means no image id is held, which is distinct from
        /// any Guid value.
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs _imageIdChangeArgs;
        #endregion


        #region Form
        // IsUseForm
        private bool _isUseForm;
        private static System.ComponentModel.PropertyChangedEventArgs _isUseFormChangeArgs;


        // IsSupplyForm
        private bool _isSupplyForm;
        private static System.ComponentModel.PropertyChangedEventArgs _isSupplyFormChangeArgs;


        // PageSize
        private PageSize _pageSize;
        /// <summary>
        /// PageSize is stored without a Nullable wrapper. Whether it can be null depends on whether
        /// it is a class or a struct.
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs _pageSizeChangeArgs;


        // PageHeight
        private double? _pageHeight;
        private static System.ComponentModel.PropertyChangedEventArgs _pageHeightChangeArgs;


        // PageWidth
        private double? _pageWidth;
        private static System.ComponentModel.PropertyChangedEventArgs _pageWidthChangeArgs;


        // IsUseSection
        private bool _isUseSection;
        private static System.ComponentModel.PropertyChangedEventArgs _isUseSectionChangeArgs;


        // IsUseRestPage
        private bool _isUseRestPage;
        private static System.ComponentModel.PropertyChangedEventArgs _isUseRestPageChangeArgs;


        // SectionCount
        private int _sectionCount;
        /// <summary>
        /// The section, column and row counts are plain ints. They default to zero and have no
        /// unset state, unlike the nullable table counts above.
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs _sectionCountChangeArgs;


        // IsUseTile
        private bool _isUseTile;
        private static System.ComponentModel.PropertyChangedEventArgs _isUseTileChangeArgs;


        // TopBottomMargin
        private double? _topBottomMargin;
        /// <summary>
        /// The tile margins are nullable doubles, while the tile column and row counts below are
        /// not.
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs _topBottomMarginChangeArgs;


        // RightLeftMargin
        private double? _rightLeftMargin;
        private static System.ComponentModel.PropertyChangedEventArgs _rightLeftMarginChangeArgs;


        // ColumnCount
        private int _columnCount;
        private static System.ComponentModel.PropertyChangedEventArgs _columnCountChangeArgs;


        // RowCount
        private int _rowCount;
        private static System.ComponentModel.PropertyChangedEventArgs _rowCountChangeArgs;
        #endregion
        #endregion
        #endregion


        #region Private Field

        private bool isExpand;
        #endregion
    }
}
