/*
 * Holds the cached PropertyChangedEventArgs for the popup's border lines, line themes, text style,
 * position and size, page, image, form, section and tile settings. Each static field is built
 * once, when the type is first initialized, from a lambda that names one property, so renaming a
 * property without updating its lambda fails to compile. The setters declared next to the data and
 * table properties show how such args are used: a setter stores the new value and hands the
 * matching cached instance to NotifyPropertyChanged, so no args object is allocated per
 * notification. Each field stands alone, and none reads another.
 */
namespace Obtato.Seikyu.Presentation.FormEdit.LayoutEditor
{
    using System.Linq.Expressions;
    using Obtato.Seikyu.Presentation.ViewModels;
    using Obtato.Seikyu.Presentation.Dialog;
    using System.Windows;
    using System.Windows.Media;
    using System.ComponentModel;
    using Obtato.CommonApp.Print.Xps;
    /// <summary>
    /// レイアウトプロパティポップアップのビューモデルです。
    /// </summary>
    public partial class LayoutPropertyPopupViewModel : ChildViewModelBase
    {































































        /// <summary>
        /// TopLineType's args sit here, while IsSetTopLine and TopLineBrush use static readonly
        /// args declared next to their setters, so the top edge's trio is split across two places.
        /// </summary>
        private static PropertyChangedEventArgs _topLineTypeChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.TopLineType);

        /// <summary>
        /// The right edge trio begins here. The flag, the brush and the line type each get their
        /// own args, so raising only the flag does not refresh a binding on the brush.
        /// </summary>
        private static PropertyChangedEventArgs _isSetRightLineChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsSetRightLine);

        /// <summary>
        /// Created from the lambda x =&gt; x.RightLineBrush; renaming RightLineBrush without
        /// editing this lambda stops the build instead of leaving a stale name behind.
        /// </summary>
        private static PropertyChangedEventArgs _rightLineBrushChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.RightLineBrush);

        /// <summary>
        /// Last of the right edge trio. Like every field here it is assigned once during type
        /// initialization, and the same instance serves every popup.
        /// </summary>
        private static PropertyChangedEventArgs _rightLineTypeChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.RightLineType);

        /// <summary>
        /// The bottom edge trio uses the same flag, brush, type order as the right edge.
        /// </summary>
        private static PropertyChangedEventArgs _isSetBottomLineChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsSetBottomLine);

        /// <summary>
        /// Brush args for the bottom edge, separate from BottomLineType so the two are announced
        /// independently.
        /// </summary>
        private static PropertyChangedEventArgs _bottomLineBrushChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.BottomLineBrush);

        private static PropertyChangedEventArgs _bottomLineTypeChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.BottomLineType);

        /// <summary>
        /// The four corner lines follow the same trio as the edges.
        /// </summary>
        private static PropertyChangedEventArgs _isSetTopLeftCornerLineChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsSetTopLeftCornerLine);

        /// <summary>
        /// The corner groups run clockwise from top-left: top-right, bottom-right, then
        /// bottom-left.
        /// </summary>
        private static PropertyChangedEventArgs _topLeftCornerLineBrushChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.TopLeftCornerLineBrush);

        private static PropertyChangedEventArgs _topLeftCornerLineTypeChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.TopLeftCornerLineType);

        /// <summary>
        /// Top-right corner trio; a corner's args are independent of the edge args that share a
        /// side name, so raising TopLineType does nothing for TopRightCornerLineType bindings.
        /// </summary>
        private static PropertyChangedEventArgs _isSetTopRightCornerLineChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsSetTopRightCornerLine);

        private static PropertyChangedEventArgs _topRightCornerLineBrushChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.TopRightCornerLineBrush);

        private static PropertyChangedEventArgs _topRightCornerLineTypeChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.TopRightCornerLineType);

        /// <summary>
        /// Bottom-right corner trio, third in the clockwise order.
        /// </summary>
        private static PropertyChangedEventArgs _isSetBottomRightCornerLineChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsSetBottomRightCornerLine);

        private static PropertyChangedEventArgs _bottomRightCornerLineBrushChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.BottomRightCornerLineBrush);

        private static PropertyChangedEventArgs _bottomRightCornerLineTypeChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.BottomRightCornerLineType);

        /// <summary>
        /// Bottom-left corner trio closes the corners; nothing here ties a corner's args to the
        /// neighbouring edge args.
        /// </summary>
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

        /// <summary>
        /// Args for IsUseVerticalLine, paired with the IsSetVerticalLine args above; only the one
        /// whose property changed should be raised.
        /// </summary>
        private static PropertyChangedEventArgs _isUseVerticalLineChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseVerticalLine);

        /// <summary>
        /// The vertical line's brush and type follow the same brush-then-type order as the edges.
        /// </summary>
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

        /// <summary>
        /// Header bottom line trio, first of the three table lines.
        /// </summary>
        private static PropertyChangedEventArgs _isSetHeaderBottomLineChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsSetHeaderBottomLine);

        private static PropertyChangedEventArgs _headerBottomLineBrushChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.HeaderBottomLineBrush);

        private static PropertyChangedEventArgs _headerBottomLineTypeChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.HeaderBottomLineType);

        /// <summary>
        /// Item horizontal line trio, the middle table line.
        /// </summary>
        private static PropertyChangedEventArgs _isSetItemHorizontalLineChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsSetItemHorizontalLine);

        private static PropertyChangedEventArgs _itemHorizontalLineBrushChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.ItemHorizontalLineBrush);

        private static PropertyChangedEventArgs _itemHorizontalLineTypeChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.ItemHorizontalLineType);

        /// <summary>
        /// Footer top line trio, last of the table lines.
        /// </summary>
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

        /// <summary>
        /// The theme flags run left, top, right, bottom, then the corners clockwise from top-left,
        /// then the vertical line and the three table lines.
        /// </summary>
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

        /// <summary>
        /// Vertical line theme flag; the table line theme flags follow in header, item, footer
        /// order.
        /// </summary>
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

        /// <summary>
        /// FontFamily args. Font, size and the three style flags each notify separately, so
        /// toggling IsBold alone does not refresh a size binding.
        /// </summary>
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

        /// <summary>
        /// The two alignment args are separate, so horizontal alignment can be raised without
        /// vertical alignment and the other way round.
        /// </summary>
        private static PropertyChangedEventArgs _horizontalAlignmentChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.HorizontalAlignment);

        private static PropertyChangedEventArgs _verticalAlignmentChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.VerticalAlignment);

        private static PropertyChangedEventArgs _foregroundChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.Foreground);

        /// <summary>
        /// IsUseFontTheme is the text style's own theme flag and is separate from the per-line
        /// theme flags above.
        /// </summary>
        private static PropertyChangedEventArgs _isUseFontThemeChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseFontTheme);

        /// <summary>
        /// IsUseLayout's args stand alone ahead of the coordinate and size group.
        /// </summary>
        private static PropertyChangedEventArgs _isUseLayoutChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseLayout);

        /// <summary>
        /// X and Y share the IsUseCoordinate flag, while Height and Width each have their own IsUse
        /// flag.
        /// </summary>
        private static PropertyChangedEventArgs _isUseCoordinateChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseCoordinate);

        /// <summary>
        /// X and Y each have their own args even though they share one IsUse flag, so X can be
        /// raised without Y.
        /// </summary>
        private static PropertyChangedEventArgs _xChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.X);

        private static PropertyChangedEventArgs _yChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.Y);

        /// <summary>
        /// Height has its own IsUse flag. RestoreImageSize copies an image's size into Height and
        /// Width only when IsUseHeight and IsUseWidth are both true.
        /// </summary>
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

        /// <summary>
        /// Image group. SelectImage reads ImageId, falling back to Guid.Empty when it is null,
        /// before opening the dialog, and assigns it after a successful pick.
        /// </summary>
        private static PropertyChangedEventArgs _isUseImageChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseImage);

        private static PropertyChangedEventArgs _imageIdChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.ImageId);

        /// <summary>
        /// IsUseForm and IsSupplyForm are announced separately, so raising one leaves the other's
        /// bindings as they are.
        /// </summary>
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

        /// <summary>
        /// Section settings: IsUseSection, IsUseRestPage and SectionCount each notify on their own.
        /// </summary>
        private static PropertyChangedEventArgs _isUseSectionChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseSection);

        /// <summary>
        /// CopyToRestPage does not read IsUseRestPage; it checks only ParentContent and the user's
        /// confirmation.
        /// </summary>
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

        /// <summary>
        /// Margins use two args, one for top and bottom together and one for right and left
        /// together.
        /// </summary>
        private static PropertyChangedEventArgs _topBottomMarginChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.TopBottomMargin);

        private static PropertyChangedEventArgs _rightLeftMarginChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.RightLeftMargin);

        /// <summary>
        /// Column and row counts close the tile group, each with its own args.
        /// </summary>
        private static PropertyChangedEventArgs _columnCountChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.ColumnCount);

        private static PropertyChangedEventArgs _rowCountChangeArgs =
            ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.RowCount);
    }
}
