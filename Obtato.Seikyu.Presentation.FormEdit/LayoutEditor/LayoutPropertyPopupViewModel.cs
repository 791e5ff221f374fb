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



        // ParentContent
        private MainContentViewModel _parentContent;



        // IsLayoutPropertyOpened
        private bool _isLayoutPropertyOpened;



        // IsLoading
        private bool _isLoading;

        #endregion


        #region SelectedControls

        // SelectedControls
        private IEnumerable<ISelectable> _selectedControls;

        #endregion


        #region Value

        #region Data

        // IsUseData
        private bool _isUseData;



        // IsEditData
        private bool _isEditData;



        // DataText
        private string _dataText;



        // FormatExample
        private string _formatExample;



        // IsUseStringFormat
        private bool _isUseStringFormat;



        // StringPrefix
        private string _stringPrefix;



        // StringSuffix
        private string _stringSuffix;



        // IsUseNumFormat
        private bool _isUseNumFormat;



        // IsDisplayComma
        private bool? _isDisplayComma;



        // NumberPrefix
        private NumberPrefix? _numberPrefix;



        // NumberSuffix
        private NumberSuffix? _numberSuffix;



        // NumberNegate
        private NegateFormat? _numberNegate;



        // IsUseDateFormat
        private bool _isUseDateFormat;



        // DateFormatString
        private string _dateFormatString;



        // IsUsePageFormat
        private bool _isUsePageFormat;


        // NumberOfPagesFormat
        private NumberOfPagesFormat? _numberOfPagesFormat;



        // IsUseHideIfGensenEmpty
        private bool _isUseHideIfGensenEmpty;



        // HideIfGensenEmpty
        private bool? _hideIfGensenEmpty;



        // IsUseTable
        private bool _isUseTable;



        // IsUseTableColumn
        private bool _isUseTableColumn;



        // IsUseTableRow
        private bool _isUseTableRow;



        // IsUseTableFooter
        private bool _isUseTableFooter;



        // TableColumnCount
        private int? _tableColumnCount;



        // TableItemRowCount
        private int? _tableItemRowCount;



        // TableItemFooterRowCount
        private int? _tableItemFooterRowCount;



        // IsShowTableFooter
        private bool? _isShowTableFooter;



        // TableFooterColumnCount
        private int? _tableFooterColumnCount;



        // IsUseColumn
        private bool _isUseColumn;



        // ColumnWidth
        private double? _columnWidth;



        // IsUseColumnHideIfGensenEmpty
        private bool _isUseColumnHideIfGensenEmpty;



        // ColumnHideIfGensenEmpty
        private bool? _columnHideIfGensenEmpty;



        // IsUseTableRowPanel
        private bool _isUseTableRowPanel;



        // IsUseRow
        private bool _isUseRow;



        // TableRowSectionCount
        private int? _tableRowSectionCount;



        // TableRowHeight
        private double? _tableRowHeight;



        // IsUseItemRowFooter
        private bool _isUseItemRowFooter;



        // TableItemFooterType
        private ItemFooterType? _tableItemFooterType;



        // TableItemFooterText
        private string _tableItemFooterText;



        // IsUseSeal
        private bool _isUseSeal;



        // SealCount
        private int? _sealCount;



        // StringOrientation
        private StringOrientation? _stringOrientation;



        // IsUseBackground
        private bool _isUseBackground;



        // Background
        private Brush _background;



        // IsUseBackgroundTheme
        private bool? _isUseBackgroundTheme;



        // IsUseBackgroundStripe
        private bool _isUseBackgroundStripe;



        // IsBackgroundStripe
        private bool? _isBackgroundStripe;



        // BackgroundStripe
        private Brush _backgroundStripe;



        // IsUseLine
        private bool _isUseLine;



        // LineBrush
        private Brush _lineBrush;



        // IsUseLineTheme
        private bool? _isUseLineTheme;



        // LineType
        private LineType? _lineType;



        // IsUseBoxBorder
        private bool _isUseBoxBorder;



        // IsSetLeftLine
        private bool _isSetLeftLine;



        // LeftLineBrush
        private Brush _leftLineBrush;



        // LeftLineType
        private LineType? _leftLineType;



        // IsSetTopLine
        private bool _isSetTopLine;



        // TopLineBrush
        private Brush _topLineBrush;



        // TopLineType
        private LineType? _topLineType;



        // IsSetRightLine
        private bool _isSetRightLine;



        // RightLineBrush
        private Brush _rightLineBrush;



        // RightLineType
        private LineType? _rightLineType;



        // IsSetBottomLine
        private bool _isSetBottomLine;



        // BottomLineBrush
        private Brush _bottomLineBrush;



        // BottomLineType
        private LineType? _bottomLineType;



        // IsSetTopLeftCornerLine
        private bool _isSetTopLeftCornerLine;



        // TopLeftCornerLineBrush
        private Brush _topLeftCornerLineBrush;



        // TopLeftCornerLineType
        private LineType? _topLeftCornerLineType;



        // IsSetTopRightCornerLine
        private bool _isSetTopRightCornerLine;



        // TopRightCornerLineBrush
        private Brush _topRightCornerLineBrush;



        // TopRightCornerLineType
        private LineType? _topRightCornerLineType;



        // IsSetBottomRightCornerLine
        private bool _isSetBottomRightCornerLine;



        // BottomRightCornerLineBrush
        private Brush _bottomRightCornerLineBrush;



        // BottomRightCornerLineType
        private LineType? _bottomRightCornerLineType;



        // IsSetBottomLeftCornerLine
        private bool _isSetBottomLeftCornerLine;



        // BottomLeftCornerLineBrush
        private Brush _bottomLeftCornerLineBrush;



        // BottomLeftCornerLineType
        private LineType? _bottomLeftCornerLineType;



        // IsSetVerticalLine
        private bool _isSetVerticalLine;



        // IsUseVerticalLine
        private bool _isUseVerticalLine;



        // VerticalLineBrush
        private Brush _verticalLineBrush;



        // VerticalLineType
        private LineType? _verticalLineType;



        // IsUseTableBorder
        private bool _isUseTableBorder;



        // IsSetHeaderBottomLine
        private bool _isSetHeaderBottomLine;



        // HeaderBottomLineBrush
        private Brush _headerBottomLineBrush;



        // HeaderBottomLineType
        private LineType? _headerBottomLineType;



        // IsSetItemHorizontalLine
        private bool _isSetItemHorizontalLine;



        // ItemHorizontalLineBrush
        private Brush _itemHorizontalLineBrush;



        // ItemHorizontalLineType
        private LineType? _itemHorizontalLineType;



        // IsSetFooterTopLine
        private bool _isSetFooterTopLine;



        // FooterTopLineBrush
        private Brush _footerTopLineBrush;



        // FooterTopLineType
        private LineType? _footerTopLineType;



        // IsUseLeftLineTheme
        private bool? _isUseLeftLineTheme;



        // IsUseTopLineTheme
        private bool? _isUseTopLineTheme;



        // IsUseRightLineTheme
        private bool? _isUseRightLineTheme;



        // IsUseBottomLineTheme
        private bool? _isUseBottomLineTheme;



        // IsUseTopLeftCornerLineTheme
        private bool? _isUseTopLeftCornerLineTheme;



        // IsUseTopRightCornerLineTheme
        private bool? _isUseTopRightCornerLineTheme;



        // IsUseBottomRightCornerLineTheme
        private bool? _isUseBottomRightCornerLineTheme;



        // IsUseBottomLeftCornerLineTheme
        private bool? _isUseBottomLeftCornerLineTheme;



        // IsUseVerticalLineTheme
        private bool? _isUseVerticalLineTheme;



        // IsUseHeaderBottomLineTheme
        private bool? _isUseHeaderBottomLineTheme;



        // IsUseItemHorizontalLineTheme
        private bool? _isUseItemHorizontalLineTheme;



        // IsUseFooterTopLineTheme
        private bool? _isUseFooterTopLineTheme;



        // IsUseTextStyle
        private bool _isUseTextStyle;



        // SystemFontFamilies
        private IEnumerable<FontFamily> _systemFontFamilies;


        // FontFamily
        private FontFamily _fontFamily;



        // FontSize
        private double? _fontSize;



        // IsBold
        private bool? _isBold;



        // IsItalic
        private bool? _isItalic;



        // IsUnderline
        private bool? _isUnderline;



        // HorizontalAlignment
        private Obtato.Seikyu.Model.HorizontalAlignment? _horizontalAlignment;



        // VerticalAlignment
        private Obtato.Seikyu.Model.VerticalAlignment? _verticalAlignment;



        // Foreground
        private Brush _foreground;



        // IsUseFontTheme
        private bool? _isUseFontTheme;

        #endregion


        #region Layout

        // IsUseLayout
        private bool _isUseLayout;



        // IsUseCoordinate
        private bool _isUseCoordinate;



        // X
        private double? _x;



        // Y
        private double? _y;



        // IsUseHeight
        private bool _isUseHeight;



        // Height
        private double? _height;



        // IsUseWidth
        private bool _isUseWidth;



        // Width
        private double? _width;



        // IsUsePageOnly
        private bool _isUsePageOnly;



        // IsFirstPageOnly
        private bool? _isFirstPageOnly;



        // IsLastPageOnly
        private bool? _isLastPageOnly;



        // IsUseImage
        private bool _isUseImage;



        // ImageId
        private Guid? _imageId;

        #endregion


        #region Form
        // IsUseForm
        private bool _isUseForm;



        // IsSupplyForm
        private bool _isSupplyForm;



        // PageSize
        private PageSize _pageSize;



        // PageHeight
        private double? _pageHeight;



        // PageWidth
        private double? _pageWidth;



        // IsUseSection
        private bool _isUseSection;



        // IsUseRestPage
        private bool _isUseRestPage;



        // SectionCount
        private int _sectionCount;



        // IsUseTile
        private bool _isUseTile;



        // TopBottomMargin
        private double? _topBottomMargin;



        // RightLeftMargin
        private double? _rightLeftMargin;



        // ColumnCount
        private int _columnCount;



        // RowCount
        private int _rowCount;

        #endregion
        #endregion
        #endregion


        #region Private Field

        /// <summary>
        /// A plain bool with no initializer, so it is false on each new instance. It sits under
        /// Private Field, apart from the Property region that holds the values shown in the popup.
        /// </summary>
        private bool isExpand;
        #endregion
    }
}
