/*
 * Handlers in this part of the popup view model copy each edited property onto the current
 * selection. Most of them return at once while IsLoading is set, so values written by code do not
 * echo back as edits. Otherwise they write the popup's value to every selected control of the
 * matching kind (ITableBorder, ITextStyle or ILayout), or to every page of ParentContent. The
 * "Changing" handlers check the range first; on a bad value they show an error dialog through the
 * IDialogService resolved from the Unity container and queue a rollback to the old value on the
 * dispatcher, with IsLoading set around it. The header, item and footer line toggles take their
 * brush from the line theme or LineBrush, may refuse an uncheck, and then redraw the table layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.FormEdit.Common;
using Obtato.Seikyu.BizLogic.Conversion;
using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;
using Obtato.Seikyu.Presentation.Properties;
using System.Windows.Media;
using Obtato.Seikyu.Model.Helpers;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.BizLogic.DI;
using System.Windows;
using Obtato.Seikyu.Presentation.ViewModels;
using Unity;

namespace Obtato.Seikyu.Presentation.FormEdit.LayoutEditor
{
    public partial class LayoutPropertyPopupViewModel : ChildViewModelBase
    {







































        /// <summary>
        /// Applies or clears the line under the table header on the selected table controls, then
        /// redraws the page so the table layout reflects the change.
        /// </summary>
        protected virtual void OnIsSetHeaderBottomLineChanged()
        {
            // Skipped while values are being loaded or rolled back, so code that sets
            // IsSetHeaderBottomLine does not restyle the controls.
            if (IsLoading)
            {
                return;
            }

            // With the line theme on, the brush is the parent layout's LineTheme; otherwise it is
            // LineBrush, or black when LineBrush is null.
            Brush headerBrush = IsUseLineTheme.Value ? (ParentContent as LayoutViewModel).LineTheme : LineBrush == null ? Brushes.Black : LineBrush;
            if (IsSetHeaderBottomLine == true)
            {
                HeaderBottomLineBrush = headerBrush;
                // A checked line must be visible, so a popup LineType of No is turned into Solid;
                // any other type is copied as it is.
                HeaderBottomLineType = LineType.Value == Model.LineType.No ? Model.LineType.Solid : LineType.Value;
            }
            else
            {
                // An uncheck only goes through when the header line still matches the popup's
                // brush and TickedLineType. If it was styled differently (for example a red header
                // line while the popup brush is black), the box is ticked again and nothing else
                // changes.
                if (!(IsBrushEquals(headerBrush as SolidColorBrush, HeaderBottomLineBrush as SolidColorBrush) && TickedLineType.Equals(HeaderBottomLineType)))
                {
                    // The re-tick is queued on the dispatcher so it runs after the current change
                    // has finished. IsLoading is set around it so this handler returns early
                    // instead of restyling the controls.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        IsLoading = true;
                        IsSetHeaderBottomLine = true;
                        IsLoading = false;
                    }));
                    return;
                }

                // An allowed uncheck resets the line to black with type No, and those values are
                // then pushed to the controls below.
                HeaderBottomLineBrush = Brushes.Black;
                HeaderBottomLineType = Model.LineType.No;
            }
            foreach (var control in SelectedControls.OfType<ITableBorder>())
            {
                control.TableBorder.HeaderBottomLine.LineBrush = HeaderBottomLineBrush;
                // A control's line follows the theme only when the popup has a real line type and
                // the theme option is on.
                control.TableBorder.HeaderBottomLine.IsUseLineTheme = LineType != Model.LineType.No && IsUseLineTheme.Value;
                control.TableBorder.HeaderBottomLine.LineType = HeaderBottomLineType.Value;
            }

            //ページとテーブル配置の再描画
            UpdateTableLayoutInPage();
        }

        /// <summary>
        /// Same check, uncheck and apply sequence as the header line handler, applied to the
        /// horizontal lines between item rows.
        /// </summary>
        protected virtual void OnIsSetItemHorizontalLineChanged()
        {
            if (IsLoading)
            {
                return;
            }

            Brush lineBrush = IsUseLineTheme.Value ? (ParentContent as LayoutViewModel).LineTheme : LineBrush == null ? Brushes.Black : LineBrush;
            if (IsSetItemHorizontalLine == true)
            {
                ItemHorizontalLineBrush = lineBrush;
                ItemHorizontalLineType = LineType.Value == Model.LineType.No ? Model.LineType.Solid : LineType.Value;
            }
            else
            {
                // An uncheck is reverted when the item lines no longer match the popup's brush and
                // TickedLineType, so differing line styling is not silently lost.
                if (!(IsBrushEquals(lineBrush as SolidColorBrush, ItemHorizontalLineBrush as SolidColorBrush) && TickedLineType.Equals(ItemHorizontalLineType)))
                {
                    // The re-tick is deferred and wrapped in IsLoading, so this handler ignores
                    // the value it restores.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        IsLoading = true;
                        IsSetItemHorizontalLine = true;
                        IsLoading = false;
                    }));
                    return;
                }

                ItemHorizontalLineBrush = Brushes.Black;
                ItemHorizontalLineType = Model.LineType.No;
            }

            // Copies the resolved item line brush, theme flag and type to each selected table,
            // then redraws the page layout.
            foreach (var control in SelectedControls.OfType<ITableBorder>())
            {
                control.TableBorder.ItemHorizontalLine.LineBrush = ItemHorizontalLineBrush;
                control.TableBorder.ItemHorizontalLine.IsUseLineTheme = LineType != Model.LineType.No && IsUseLineTheme.Value;
                control.TableBorder.ItemHorizontalLine.LineType = ItemHorizontalLineType.Value;
            }


            //ページとテーブル配置の再描画
            UpdateTableLayoutInPage();
        }

        /// <summary>
        /// Same check, uncheck and apply sequence as the header line handler, applied to the line
        /// above the table footer.
        /// </summary>
        protected virtual void OnIsSetFooterTopLineChanged()
        {
            if (IsLoading)
            {
                return;
            }

            Brush footerBrush = IsUseLineTheme.Value ? (ParentContent as LayoutViewModel).LineTheme : LineBrush == null ? Brushes.Black : LineBrush;
            if (IsSetFooterTopLine == true)
            {
                FooterTopLineBrush = footerBrush;
                FooterTopLineType = LineType.Value == Model.LineType.No ? Model.LineType.Solid : LineType.Value;
            }
            else
            {
                // An uncheck is reverted when the footer line differs from the popup's brush or
                // TickedLineType.
                if (!(IsBrushEquals(footerBrush as SolidColorBrush, FooterTopLineBrush as SolidColorBrush) && TickedLineType.Equals(FooterTopLineType)))
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        IsLoading = true;
                        IsSetFooterTopLine = true;
                        IsLoading = false;
                    }));
                    return;
                }

                FooterTopLineBrush = Brushes.Black;
                FooterTopLineType = Model.LineType.No;
            }

            // Copies the resolved footer line settings to each selected table, then redraws the
            // page layout.
            foreach (var control in SelectedControls.OfType<ITableBorder>())
            {
                control.TableBorder.FooterTopLine.LineBrush = FooterTopLineBrush;
                control.TableBorder.FooterTopLine.IsUseLineTheme = LineType != Model.LineType.No && IsUseLineTheme.Value;
                control.TableBorder.FooterTopLine.LineType = FooterTopLineType.Value;
            }

            //ページとテーブル配置の再描画
            UpdateTableLayoutInPage();
        }

        /// <summary>
        /// Copies the chosen font family to every selected control that has text styling; other
        /// selected controls are left alone.
        /// </summary>
        protected virtual void OnFontFamilyChanged()
        {
            if (IsLoading)
            {
                return;
            }
            foreach (var control in SelectedControls.OfType<ITextStyle>())
            {
                control.FontFamily = FontFamily;
            }
        }

        /// <summary>
        /// Checks the new font size before it reaches the controls, so an invalid value never
        /// reaches the selection.
        /// </summary>
        protected virtual void OnFontSizeChanging(double? oldValue, double? newValue)
        {
            if (IsLoading)
            {
                return;
            }

            // Accepted sizes run from 1 to 399.9 inclusive, and an empty value counts as invalid.
            // For example, 400 fails the upper bound, shows the range error and is rolled back.
            if (!newValue.HasValue || newValue.Value < 1 || newValue.Value > 399.9)
            {
                var dialogService = UnitySingleton.Instance.Container.Resolve<IDialogService>();
                dialogService.Show(GetMainWindow(), GetRangeErrorMessage("サイズ", "1", "399.9"), MessageBoxButton.OK, MessageBoxImage.Error);

                //値のロールバック
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    IsLoading = true;
                    FontSize = oldValue;
                    IsLoading = false;
                }));
                return;
            }

            // The value has passed the range check here, so reading newValue.Value cannot find it
            // empty.
            foreach (var control in SelectedControls.OfType<ITextStyle>())
            {
                control.FontSize = newValue.Value;
            }
        }

        /// <summary>
        /// Bold, italic, underline and the two alignments below all follow one pattern: ignore the
        /// change during loading, otherwise copy the popup value to each text-styled control.
        /// </summary>
        protected virtual void OnIsBoldChanged()
        {
            if (IsLoading)
            {
                return;
            }
            foreach (var control in SelectedControls.OfType<ITextStyle>())
            {
                control.IsBold = IsBold.Value;
            }
        }

        protected virtual void OnIsItalicChanged()
        {
            if (IsLoading)
            {
                return;
            }
            foreach (var control in SelectedControls.OfType<ITextStyle>())
            {
                control.IsItalic = IsItalic.Value;
            }
        }

        protected virtual void OnIsUnderlineChanged()
        {
            if (IsLoading)
            {
                return;
            }
            foreach (var control in SelectedControls.OfType<ITextStyle>())
            {
                control.IsUnderline = IsUnderline.Value;
            }
        }

        /// <summary>
        /// Sets the horizontal text alignment on every selected text-styled control.
        /// </summary>
        protected virtual void OnHorizontalAlignmentChanged()
        {
            if (IsLoading)
            {
                return;
            }
            foreach (var control in SelectedControls.OfType<ITextStyle>())
            {
                control.HorizontalAlignment = HorizontalAlignment.Value;
            }
        }

        /// <summary>
        /// Sets the vertical text alignment on every selected text-styled control.
        /// </summary>
        protected virtual void OnVerticalAlignmentChanged()
        {
            if (IsLoading)
            {
                return;
            }
            foreach (var control in SelectedControls.OfType<ITextStyle>())
            {
                control.VerticalAlignment = VerticalAlignment.Value;
            }
        }

        /// <summary>
        /// Choosing a text color by hand turns the font theme off before the color is pushed to the
        /// controls, so the explicit color is not replaced by the theme.
        /// </summary>
        protected virtual void OnForegroundChanged()
        {
            if (IsLoading)
            {
                return;
            }
            IsUseFontTheme = false;
            foreach (var control in SelectedControls.OfType<ITextStyle>())
            {
                control.Foreground = Foreground;
            }
        }

        /// <summary>
        /// Turns the font theme on or off for the selected text controls, and when it is on also
        /// replaces their color with the parent layout's FontTheme.
        /// </summary>
        protected virtual void OnIsUseFontThemeChanged()
        {
            if (IsLoading)
            {
                return;
            }

            var fontTheme = (ParentContent as LayoutViewModel).FontTheme;
            if (IsUseFontTheme.Value)
            {
                // Foreground is set under IsLoading so OnForegroundChanged returns early and does
                // not switch the theme back off.
                IsLoading = true;
                Foreground = fontTheme;
                IsLoading = false;
            }

            foreach (var control in SelectedControls.OfType<ITextStyle>())
            {
                control.IsUseFontTheme = IsUseFontTheme.Value;
                // Turning the theme off keeps each control's current color; only turning it on
                // overwrites the color.
                if (IsUseFontTheme.Value == true)
                {
                    control.Foreground = fontTheme;
                }
            }
        }

        /// <summary>
        /// X is held in pixels while the limits are given in centimetres. Both bounds are converted
        /// with DoubleHelper.CmToPixcel, and the error message shows them in cm.
        /// </summary>
        protected virtual void OnXChanging(double? oldValue, double? newValue)
        {
            if (IsLoading)
            {
                return;
            }

            // Positions from -99.99 cm to 99.99 cm are accepted, both ends included.
            if (!newValue.HasValue || newValue.Value < DoubleHelper.CmToPixcel(-99.99) || newValue.Value > DoubleHelper.CmToPixcel(99.99))
            {
                var dialogService = UnitySingleton.Instance.Container.Resolve<IDialogService>();
                dialogService.Show(GetMainWindow(), GetRangeErrorMessage("横座標(cm)", "-99.99", "99.99"), MessageBoxButton.OK, MessageBoxImage.Error);

                //値のロールバック
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    IsLoading = true;
                    X = oldValue;
                    IsLoading = false;
                }));
                return;
            }

            // The same X is written to every selected control that has layout, so a
            // multi-selection gets one shared X.
            foreach (var control in SelectedControls.OfType<ILayout>())
            {
                control.X = newValue.Value;
            }
        }

        /// <summary>
        /// Same range rule and rollback as X, applied to the vertical position.
        /// </summary>
        protected virtual void OnYChanging(double? oldValue, double? newValue)
        {
            if (IsLoading)
            {
                return;
            }

            if (!newValue.HasValue || newValue.Value < DoubleHelper.CmToPixcel(-99.99) || newValue.Value > DoubleHelper.CmToPixcel(99.99))
            {
                var dialogService = UnitySingleton.Instance.Container.Resolve<IDialogService>();
                dialogService.Show(GetMainWindow(), GetRangeErrorMessage("縦座標(cm)", "-99.99", "99.99"), MessageBoxButton.OK, MessageBoxImage.Error);

                //値のロールバック
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    IsLoading = true;
                    Y = oldValue;
                    IsLoading = false;
                }));
                return;
            }

            foreach (var control in SelectedControls.OfType<ILayout>())
            {
                control.Y = newValue.Value;
            }
        }

        /// <summary>
        /// Height must lie between 0.5 cm and 99.99 cm, converted to pixels, so a control cannot
        /// shrink below half a centimetre.
        /// </summary>
        protected virtual void OnHeightChanging(double? oldValue, double? newValue)
        {
            if (IsLoading)
            {
                return;
            }

            if (!newValue.HasValue || newValue.Value < DoubleHelper.CmToPixcel(0.5) || newValue.Value > DoubleHelper.CmToPixcel(99.99))
            {
                var dialogService = UnitySingleton.Instance.Container.Resolve<IDialogService>();
                dialogService.Show(GetMainWindow(), GetRangeErrorMessage("高さ(cm)", "0.5", "99.99"), MessageBoxButton.OK, MessageBoxImage.Error);

                //値のロールバック
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    IsLoading = true;
                    Height = oldValue;
                    IsLoading = false;
                }));
                return;
            }

            foreach (var control in SelectedControls.OfType<ILayout>())
            {
                control.Height = newValue.Value;
            }
        }

        /// <summary>
        /// Width uses the same 0.5 cm to 99.99 cm rule and rollback as Height.
        /// </summary>
        protected virtual void OnWidthChanging(double? oldValue, double? newValue)
        {
            if (IsLoading)
            {
                return;
            }

            if (!newValue.HasValue || newValue.Value < DoubleHelper.CmToPixcel(0.5) || newValue.Value > DoubleHelper.CmToPixcel(99.99))
            {
                var dialogService = UnitySingleton.Instance.Container.Resolve<IDialogService>();
                dialogService.Show(GetMainWindow(), GetRangeErrorMessage("幅(cm)", "0.5", "99.99"), MessageBoxButton.OK, MessageBoxImage.Error);

                //値のロールバック
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    IsLoading = true;
                    Width = oldValue;
                    IsLoading = false;
                }));
                return;
            }

            foreach (var control in SelectedControls.OfType<ILayout>())
            {
                control.Width = newValue.Value;
            }
        }

        /// <summary>
        /// First-page-only and last-page-only exclude each other: setting this one clears
        /// IsLastPageOnly before the flag reaches the controls.
        /// </summary>
        protected virtual void OnIsFirstPageOnlyChanged()
        {
            if (IsLoading)
            {
                return;
            }

            if (IsFirstPageOnly.Value) IsLastPageOnly = false;
            foreach (var control in SelectedControls.OfType<ILayout>())
            {
                control.IsFirstPageOnly = IsFirstPageOnly.Value;
            }
        }

        /// <summary>
        /// Mirror of OnIsFirstPageOnlyChanged: setting last-page-only clears IsFirstPageOnly first.
        /// </summary>
        protected virtual void OnIsLastPageOnlyChanged()
        {
            if (IsLoading)
            {
                return;
            }

            if (IsLastPageOnly.Value) IsFirstPageOnly = false;
            foreach (var control in SelectedControls.OfType<ILayout>())
            {
                control.IsLastPageOnly = IsLastPageOnly.Value;
            }
        }

        /// <summary>
        /// Handles a page size change for every page of the parent content.
        /// </summary>
        protected virtual void OnPageSizeChanged()
        {
            if (IsLoading)
            {
                return;
            }

            // A preset size fills in height and width from PageSizeHelper; with Other, the custom
            // height and width the user entered are kept.
            if (PageSize != PageSize.Other)
            {
                PageHeight = PageSizeHelper.ToSize(PageSize).Height;
                PageWidth = PageSizeHelper.ToSize(PageSize).Width;
            }

            foreach (PageViewModel content in ParentContent.Pages)
            {
                content.PageSize = this.PageSize;
            }
        }

        /// <summary>
        /// Checks a new page height and then applies it to every page of the parent content.
        /// </summary>
        protected virtual void OnPageHeightChanging(double? oldValue, double? newValue)
        {
            if (IsLoading)
            {
                return;
            }

            // Page heights from 1 cm to 99.99 cm are accepted; anything else, including an empty
            // value, is rolled back after the error dialog.
            if (!newValue.HasValue || newValue.Value < DoubleHelper.CmToPixcel(1) || newValue.Value > DoubleHelper.CmToPixcel(99.99))
            {
                var dialogService = UnitySingleton.Instance.Container.Resolve<IDialogService>();
                dialogService.Show(GetMainWindow(), GetRangeErrorMessage("縦(cm)", "1", "99.99"), MessageBoxButton.OK, MessageBoxImage.Error);

                //値のロールバック
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    IsLoading = true;
                    PageHeight = oldValue;
                    IsLoading = false;
                }));
                return;
            }

            // In tile mode the top and bottom margins must leave at least 1 cm between them. A
            // height of 10 cm allows up to (10 - 1) / 2 = 4.5 cm; a 5 cm margin shows the message
            // and resets the margin to 0, while the new height is still applied.
            if (IsUseTile)
            {
                if (TopBottomMargin.Value > (newValue - DoubleHelper.CmToPixcel(1)) / 2)
                {
                    var dialogService = UnitySingleton.Instance.Container.Resolve<IDialogService>();
                    dialogService.Show(GetMainWindow(), Resources.Message004_M028, MessageBoxButton.OK, MessageBoxImage.Error);
                    TopBottomMargin = 0;
                }
            }

            foreach (PageViewModel content in ParentContent.Pages)
            {
                content.PageHeight = newValue.Value;
            }
        }

        /// <summary>
        /// Checks a new page width the same way as page height and applies it to every page.
        /// </summary>
        protected virtual void OnPageWidthChanging(double? oldValue, double? newValue)
        {
            if (IsLoading)
            {
                return;
            }

            if (!newValue.HasValue || newValue.Value < DoubleHelper.CmToPixcel(1) || newValue.Value > DoubleHelper.CmToPixcel(99.99))
            {
                var dialogService = UnitySingleton.Instance.Container.Resolve<IDialogService>();
                dialogService.Show(GetMainWindow(), GetRangeErrorMessage("横(cm)", "1", "99.99"), MessageBoxButton.OK, MessageBoxImage.Error);

                //値のロールバック
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    IsLoading = true;
                    PageWidth = oldValue;
                    IsLoading = false;
                }));
                return;
            }

            // In tile mode the left and right margin is limited to half of the width minus 1 cm; a
            // larger margin is reset to 0 and the new width is kept.
            if (IsUseTile)
            {
                if (RightLeftMargin.Value > (newValue - DoubleHelper.CmToPixcel(1)) / 2)
                {
                    var dialogService = UnitySingleton.Instance.Container.Resolve<IDialogService>();
                    dialogService.Show(GetMainWindow(), Resources.Message004_M028, MessageBoxButton.OK, MessageBoxImage.Error);
                    RightLeftMargin = 0;
                }
            }

            foreach (PageViewModel content in ParentContent.Pages)
            {
                content.PageWidth = newValue.Value;
            }
        }

        /// <summary>
        /// Passes the rest-page option to the parent layout. Unlike the other handlers it has no
        /// IsLoading check, and it does nothing when ParentContent is not a LayoutViewModel.
        /// </summary>
        protected virtual void OnIsUseRestPageChanged()
        {
            LayoutViewModel layout = ParentContent as LayoutViewModel;
            if (layout == null)
            {
                return;
            }

            layout.IsUseRestPage = IsUseRestPage;
        }


        /// <summary>
        /// Copies the section count to each page of the parent content that implements
        /// IFormSection; other pages are left alone.
        /// </summary>
        protected virtual void OnSectionCountChanged()
        {
            if (IsLoading)
            {
                return;
            }

            foreach (var control in ParentContent.Pages.OfType<IFormSection>())
            {
                control.SectionCount = SectionCount;
            }
        }
    }
}
