namespace Obtato.Seikyu.Presentation.FormEdit.LayoutEditor
{
    using System.Linq.Expressions;
    using Obtato.Seikyu.Presentation.ViewModels;
    using Obtato.Seikyu.Presentation.Actions;
    using Obtato.Seikyu.Presentation.Dialog;
    using Obtato.Seikyu.Presentation.Common.Converters;
    using Obtato.Seikyu.Presentation.Common;
    using System.Windows;
    using Obtato.Seikyu.Form;
    using Obtato.Seikyu.Form.Controls;
    using Obtato.Seikyu.Presentation.FormEdit.MsgSettings;
    using Obtato.Seikyu.Form.Resources;
    using System.Windows.Media;
    using Obtato.Seikyu.Form.EventArgs;
    using Obtato.Seikyu.Form.Print;
    using Obtato.Seikyu.Form.Extensions;
    using System.ComponentModel;
    using Obtato.CommonApp.Print.Xps;
    /// <summary>
    /// レイアウトプロパティポップアップのビューモデルです。
    /// </summary>
    public partial class LayoutPropertyPopupViewModel : ChildViewModelBase
    {

        /// <summary>
        /// Each cached argument object is built once, when the type is first initialised, and
        /// shared by every instance. Raising a change with it then allocates nothing per call.
        /// Because the field is not readonly, reassigning it would change the notification for all
        /// open popups at once.
        /// </summary>
        private static PropertyChangedEventArgs _founderChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.Founder);

        /// <summary>
        /// The argument object is shared across instances and threads, so nothing should ever
        /// mutate it. Only the property name it carries is read by listeners.
        /// </summary>
        private static PropertyChangedEventArgs _parentContentChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.ParentContent);

        private static PropertyChangedEventArgs _isLayoutPropertyOpenedChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsLayoutPropertyOpened);

        private static PropertyChangedEventArgs _isLoadingChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsLoading);

        private static PropertyChangedEventArgs _selectedControlsChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.SelectedControls);

        /// <summary>
        /// The IsUse flags and the value properties each get their own argument object. A change to
        /// a value and a change to whether its section applies can then be raised independently of
        /// each other.
        /// </summary>
        private static PropertyChangedEventArgs _isUseDataChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseData);

        private static PropertyChangedEventArgs _isEditDataChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsEditData);

        private static PropertyChangedEventArgs _dataTextChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.DataText);

        private static PropertyChangedEventArgs _formatExampleChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.FormatExample);

        private static PropertyChangedEventArgs _isUseStringFormatChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseStringFormat);

        private static PropertyChangedEventArgs _stringPrefixChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.StringPrefix);

        private static PropertyChangedEventArgs _stringSuffixChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.StringSuffix);

        private static PropertyChangedEventArgs _isUseNumFormatChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseNumFormat);

        private static PropertyChangedEventArgs _isDisplayCommaChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsDisplayComma);

        private static PropertyChangedEventArgs _numberPrefixChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.NumberPrefix);

        private static PropertyChangedEventArgs _numberSuffixChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.NumberSuffix);

        private static PropertyChangedEventArgs _numberNegateChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.NumberNegate);

        private static PropertyChangedEventArgs _isUseDateFormatChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseDateFormat);

        private static PropertyChangedEventArgs _dateFormatStringChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.DateFormatString);

        private static PropertyChangedEventArgs _isUsePageFormatChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUsePageFormat);

        private static PropertyChangedEventArgs _numberOfPagesFormatChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.NumberOfPagesFormat);

        private static PropertyChangedEventArgs _isUseHideIfGensenEmptyChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseHideIfGensenEmpty);

        private static PropertyChangedEventArgs _hideIfGensenEmptyChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.HideIfGensenEmpty);

        /// <summary>
        /// The table group has one flag for the whole table and separate flags for the column, row
        /// and footer parts. Each needs its own notification so the matching part of the popup can
        /// be refreshed by itself.
        /// </summary>
        private static PropertyChangedEventArgs _isUseTableChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseTable);

        private static PropertyChangedEventArgs _isUseTableColumnChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseTableColumn);

        private static PropertyChangedEventArgs _isUseTableRowChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseTableRow);

        private static PropertyChangedEventArgs _isUseTableFooterChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseTableFooter);

        /// <summary>
        /// TableColumnCount, TableItemRowCount and TableItemFooterRowCount are distinct members
        /// with distinct arguments. Raising one does not refresh the others.
        /// </summary>
        private static PropertyChangedEventArgs _tableColumnCountChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.TableColumnCount);

        private static PropertyChangedEventArgs _tableItemRowCountChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.TableItemRowCount);

        private static PropertyChangedEventArgs _tableItemFooterRowCountChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.TableItemFooterRowCount);

        private static PropertyChangedEventArgs _isShowTableFooterChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsShowTableFooter);

        /// <summary>
        /// TableFooterColumnCount is separate from TableColumnCount. Raising one does not notify
        /// bindings of the other.
        /// </summary>
        private static PropertyChangedEventArgs _tableFooterColumnCountChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.TableFooterColumnCount);

        private static PropertyChangedEventArgs _isUseColumnChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseColumn);

        private static PropertyChangedEventArgs _columnWidthChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.ColumnWidth);

        private static PropertyChangedEventArgs _isUseColumnHideIfGensenEmptyChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseColumnHideIfGensenEmpty);

        private static PropertyChangedEventArgs _columnHideIfGensenEmptyChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.ColumnHideIfGensenEmpty);

        private static PropertyChangedEventArgs _isUseTableRowPanelChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseTableRowPanel);

        private static PropertyChangedEventArgs _isUseRowChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseRow);

        private static PropertyChangedEventArgs _tableRowSectionCountChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.TableRowSectionCount);

        private static PropertyChangedEventArgs _tableRowHeightChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.TableRowHeight);

        private static PropertyChangedEventArgs _isUseItemRowFooterChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseItemRowFooter);

        private static PropertyChangedEventArgs _tableItemFooterTypeChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.TableItemFooterType);

        private static PropertyChangedEventArgs _tableItemFooterTextChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.TableItemFooterText);

        private static PropertyChangedEventArgs _isUseSealChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseSeal);

        private static PropertyChangedEventArgs _sealCountChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.SealCount);

        private static PropertyChangedEventArgs _stringOrientationChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.StringOrientation);

        private static PropertyChangedEventArgs _isUseBackgroundChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseBackground);

        private static PropertyChangedEventArgs _backgroundChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.Background);

        private static PropertyChangedEventArgs _isUseBackgroundThemeChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseBackgroundTheme);

        private static PropertyChangedEventArgs _isUseBackgroundStripeChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseBackgroundStripe);

        private static PropertyChangedEventArgs _isBackgroundStripeChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsBackgroundStripe);

        private static PropertyChangedEventArgs _backgroundStripeChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.BackgroundStripe);

        /// <summary>
        /// The border settings follow one pattern per edge: an IsSet flag, a brush and a line type,
        /// plus an IsUse...Theme flag further down. Adding a new edge means adding all four
        /// argument fields together.
        /// </summary>
        private static PropertyChangedEventArgs _isUseLineChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseLine);

        private static PropertyChangedEventArgs _lineBrushChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.LineBrush);

        private static PropertyChangedEventArgs _isUseLineThemeChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseLineTheme);

        private static PropertyChangedEventArgs _lineTypeChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.LineType);

        private static PropertyChangedEventArgs _isUseBoxBorderChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseBoxBorder);

        /// <summary>
        /// The left, top, right and bottom edges each repeat the IsSet, Brush and Type trio.
        /// </summary>
        private static PropertyChangedEventArgs _isSetLeftLineChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsSetLeftLine);

        private static PropertyChangedEventArgs _leftLineBrushChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.LeftLineBrush);

        private static PropertyChangedEventArgs _leftLineTypeChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.LeftLineType);

        private static PropertyChangedEventArgs _isSetTopLineChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsSetTopLine);

        private static PropertyChangedEventArgs _topLineBrushChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.TopLineBrush);

        private static PropertyChangedEventArgs _topLineTypeChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.TopLineType);

        private static PropertyChangedEventArgs _isSetRightLineChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsSetRightLine);

        private static PropertyChangedEventArgs _rightLineBrushChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.RightLineBrush);

        private static PropertyChangedEventArgs _rightLineTypeChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.RightLineType);

        private static PropertyChangedEventArgs _isSetBottomLineChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsSetBottomLine);

        private static PropertyChangedEventArgs _bottomLineBrushChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.BottomLineBrush);

        private static PropertyChangedEventArgs _bottomLineTypeChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.BottomLineType);

        /// <summary>
        /// The four corner lines follow the same trio as the edges.
        /// </summary>
        private static PropertyChangedEventArgs _isSetTopLeftCornerLineChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsSetTopLeftCornerLine);

        private static PropertyChangedEventArgs _topLeftCornerLineBrushChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.TopLeftCornerLineBrush);

        private static PropertyChangedEventArgs _topLeftCornerLineTypeChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.TopLeftCornerLineType);

        private static PropertyChangedEventArgs _isSetTopRightCornerLineChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsSetTopRightCornerLine);

        private static PropertyChangedEventArgs _topRightCornerLineBrushChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.TopRightCornerLineBrush);

        private static PropertyChangedEventArgs _topRightCornerLineTypeChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.TopRightCornerLineType);

        private static PropertyChangedEventArgs _isSetBottomRightCornerLineChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsSetBottomRightCornerLine);

        private static PropertyChangedEventArgs _bottomRightCornerLineBrushChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.BottomRightCornerLineBrush);

        private static PropertyChangedEventArgs _bottomRightCornerLineTypeChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.BottomRightCornerLineType);

        private static PropertyChangedEventArgs _isSetBottomLeftCornerLineChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsSetBottomLeftCornerLine);

        private static PropertyChangedEventArgs _bottomLeftCornerLineBrushChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.BottomLeftCornerLineBrush);

        private static PropertyChangedEventArgs _bottomLeftCornerLineTypeChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.BottomLeftCornerLineType);

        /// <summary>
        /// Both IsSetVerticalLine and IsUseVerticalLine exist and are notified separately. Raising
        /// one does not notify bindings of the other.
        /// </summary>
        private static PropertyChangedEventArgs _isSetVerticalLineChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsSetVerticalLine);

        private static PropertyChangedEventArgs _isUseVerticalLineChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseVerticalLine);

        private static PropertyChangedEventArgs _verticalLineBrushChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.VerticalLineBrush);

        private static PropertyChangedEventArgs _verticalLineTypeChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.VerticalLineType);

        /// <summary>
        /// The table-specific lines (header bottom, item horizontal, footer top) repeat the IsSet,
        /// Brush and Type trio under the IsUseTableBorder flag.
        /// </summary>
        private static PropertyChangedEventArgs _isUseTableBorderChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseTableBorder);

        private static PropertyChangedEventArgs _isSetHeaderBottomLineChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsSetHeaderBottomLine);

        private static PropertyChangedEventArgs _headerBottomLineBrushChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.HeaderBottomLineBrush);

        private static PropertyChangedEventArgs _headerBottomLineTypeChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.HeaderBottomLineType);

        private static PropertyChangedEventArgs _isSetItemHorizontalLineChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsSetItemHorizontalLine);

        private static PropertyChangedEventArgs _itemHorizontalLineBrushChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.ItemHorizontalLineBrush);

        private static PropertyChangedEventArgs _itemHorizontalLineTypeChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.ItemHorizontalLineType);

        private static PropertyChangedEventArgs _isSetFooterTopLineChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsSetFooterTopLine);

        private static PropertyChangedEventArgs _footerTopLineBrushChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.FooterTopLineBrush);

        private static PropertyChangedEventArgs _footerTopLineTypeChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.FooterTopLineType);

        /// <summary>
        /// The per-line theme flags are kept apart from the brush and type arguments, so each
        /// line's theme choice raises its own notification.
        /// </summary>
        private static PropertyChangedEventArgs _isUseLeftLineThemeChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseLeftLineTheme);

        private static PropertyChangedEventArgs _isUseTopLineThemeChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseTopLineTheme);

        private static PropertyChangedEventArgs _isUseRightLineThemeChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseRightLineTheme);

        private static PropertyChangedEventArgs _isUseBottomLineThemeChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseBottomLineTheme);

        private static PropertyChangedEventArgs _isUseTopLeftCornerLineThemeChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseTopLeftCornerLineTheme);

        private static PropertyChangedEventArgs _isUseTopRightCornerLineThemeChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseTopRightCornerLineTheme);

        private static PropertyChangedEventArgs _isUseBottomRightCornerLineThemeChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseBottomRightCornerLineTheme);

        private static PropertyChangedEventArgs _isUseBottomLeftCornerLineThemeChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseBottomLeftCornerLineTheme);

        private static PropertyChangedEventArgs _isUseVerticalLineThemeChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseVerticalLineTheme);

        private static PropertyChangedEventArgs _isUseHeaderBottomLineThemeChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseHeaderBottomLineTheme);

        private static PropertyChangedEventArgs _isUseItemHorizontalLineThemeChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseItemHorizontalLineTheme);

        private static PropertyChangedEventArgs _isUseFooterTopLineThemeChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseFooterTopLineTheme);

        /// <summary>
        /// The text-style group covers font, size, weight, style, decoration, alignment and colour.
        /// Each member is notified on its own, with no combined notification.
        /// </summary>
        private static PropertyChangedEventArgs _isUseTextStyleChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseTextStyle);

        private static PropertyChangedEventArgs _fontFamilyChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.FontFamily);

        private static PropertyChangedEventArgs _fontSizeChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.FontSize);

        private static PropertyChangedEventArgs _isBoldChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsBold);

        private static PropertyChangedEventArgs _isItalicChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsItalic);

        private static PropertyChangedEventArgs _isUnderlineChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUnderline);

        private static PropertyChangedEventArgs _horizontalAlignmentChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.HorizontalAlignment);

        private static PropertyChangedEventArgs _verticalAlignmentChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.VerticalAlignment);

        private static PropertyChangedEventArgs _foregroundChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.Foreground);

        private static PropertyChangedEventArgs _isUseFontThemeChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseFontTheme);

        private static PropertyChangedEventArgs _isUseLayoutChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseLayout);

        /// <summary>
        /// X and Y share the IsUseCoordinate flag, while Height and Width each have their own IsUse
        /// flag.
        /// </summary>
        private static PropertyChangedEventArgs _isUseCoordinateChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseCoordinate);

        private static PropertyChangedEventArgs _xChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.X);

        private static PropertyChangedEventArgs _yChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.Y);

        private static PropertyChangedEventArgs _isUseHeightChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseHeight);

        private static PropertyChangedEventArgs _heightChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.Height);

        private static PropertyChangedEventArgs _isUseWidthChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseWidth);

        private static PropertyChangedEventArgs _widthChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.Width);

        /// <summary>
        /// IsFirstPageOnly and IsLastPageOnly are separate properties with separate notifications
        /// under IsUsePageOnly.
        /// </summary>
        private static PropertyChangedEventArgs _isUsePageOnlyChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUsePageOnly);

        private static PropertyChangedEventArgs _isFirstPageOnlyChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsFirstPageOnly);

        private static PropertyChangedEventArgs _isLastPageOnlyChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsLastPageOnly);

        private static PropertyChangedEventArgs _isUseImageChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseImage);

        private static PropertyChangedEventArgs _imageIdChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.ImageId);

        private static PropertyChangedEventArgs _isUseFormChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseForm);

        private static PropertyChangedEventArgs _isSupplyFormChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsSupplyForm);

        /// <summary>
        /// PageSize, PageHeight and PageWidth are notified separately. Raising PageSize alone does
        /// not refresh bindings on height or width.
        /// </summary>
        private static PropertyChangedEventArgs _pageSizeChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.PageSize);

        private static PropertyChangedEventArgs _pageHeightChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.PageHeight);

        private static PropertyChangedEventArgs _pageWidthChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.PageWidth);

        private static PropertyChangedEventArgs _isUseSectionChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseSection);

        private static PropertyChangedEventArgs _isUseRestPageChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseRestPage);

        private static PropertyChangedEventArgs _sectionCountChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.SectionCount);

        /// <summary>
        /// The tile settings cover margins and column and row counts, and each is notified on its
        /// own.
        /// </summary>
        private static PropertyChangedEventArgs _isUseTileChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseTile);

        private static PropertyChangedEventArgs _topBottomMarginChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.TopBottomMargin);

        private static PropertyChangedEventArgs _rightLeftMarginChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.RightLeftMargin);

        private static PropertyChangedEventArgs _columnCountChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.ColumnCount);

        private static PropertyChangedEventArgs _rowCountChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.RowCount);
    }
}
