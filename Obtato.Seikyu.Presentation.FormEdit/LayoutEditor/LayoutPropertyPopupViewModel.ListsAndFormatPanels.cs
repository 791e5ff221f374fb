/*
 * Part of the layout property popup view model that checks margin edits, copies margin, column and
 * row settings to every ITile page of ParentContent, fills the option lists, and loads the data
 * and format panels from the current selection. The IsLoading flag is shared by every handler
 * here: while it is true they return at once, which lets code set properties, including the queued
 * reverts of rejected margins, without running the checks again. SetDataPanel drives the panel
 * setters, and each setter turns its panel on only when every selected control implements the
 * matching interface. Each panel shows a value only when all selected controls agree on it;
 * otherwise it shows a blank or null.
 */
using Unity;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Obtato.Seikyu.BizLogic.Conversion;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.FormEdit.Arguments;
using Obtato.Seikyu.Presentation.FormEdit.Common;
using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;
using Obtato.Seikyu.Presentation.FormEdit.Helpers;
using Obtato.Seikyu.Presentation.MainWindow;
using Obtato.Seikyu.Presentation.Properties;
using Obtato.Seikyu.Presentation.ViewModels;

namespace Obtato.Seikyu.Presentation.FormEdit.LayoutEditor
{
    /// <summary>
    /// レイアウト項目プロパティポップアップ画面の ViewModel です。
    /// </summary>
    public partial class LayoutPropertyPopupViewModel : ChildViewModelBase
    {
        #region public

        /// <summary>
        /// 上下余白の値を変更する前に実行する処理です。
        /// </summary>
        /// <param name="oldValue">古い値。</param>
        /// <param name="newValue">新しい値。</param>
        protected virtual void OnTopBottomMarginChanging(double? oldValue, double? newValue)
        {
            // Returning here while IsLoading is set keeps the deferred revert below from being
            // checked again.
            if (IsLoading) return;

            // A cleared field arrives as null. It is rejected with the numeric-input message,
            // formatted with "数値", and then the old value is put back.
            if (!newValue.HasValue)
            {
                var dialogService = UnitySingleton.Instance.Container.Resolve<IDialogService>();
                dialogService.Show(GetMainWindow(), string.Format(Resources.Message004_M032, "数値"), MessageBoxButton.OK, MessageBoxImage.Hand);
                // The revert is queued on the dispatcher so it runs after the current change has
                // finished. IsLoading is raised around it so this handler skips the restored
                // value.
                _ = Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                  {
                      IsLoading = true;
                      TopBottomMargin = oldValue;
                      IsLoading = false;
                  }));
                return;
            }

            // Allowed range, read in cm as the trailing comment does: for a page height of 29.7 cm
            // the upper limit is (29.7 - 1) / 2 = 14.35 cm, and anything from 0 to 14.35 cm
            // passes.
            if (newValue.Value < DoubleHelper.CmToPixcel(0) || newValue.Value > ((PageHeight - DoubleHelper.CmToPixcel(1)) / 2)) // 0cm～(用紙縦－1cm)／2
            {
                var dialogService = UnitySingleton.Instance.Container.Resolve<IDialogService>();
                dialogService.Show(GetMainWindow(), Resources.Message004_M028, MessageBoxButton.OK, MessageBoxImage.Hand);
                _ = Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                  {
                      IsLoading = true;
                      TopBottomMargin = oldValue;
                      IsLoading = false;
                  }));
                return;
            }

            // Only pages that implement ITile get the margin, and all of them get the same value.
            foreach (var tile in ParentContent.Pages.OfType<ITile>())
            {
                tile.TopBottomMargin = newValue.Value;
            }
        }

        /// <summary>
        /// 左右余白の値を変更する前に実行する処理です。
        /// </summary>
        /// <param name="oldValue">古い値。</param>
        /// <param name="newValue">新しい値。</param>
        protected virtual void OnRightLeftMarginChanging(double? oldValue, double? newValue)
        {
            if (IsLoading) return;

            // Same null check and deferred revert as the top/bottom margin, but it restores
            // RightLeftMargin.
            if (!newValue.HasValue)
            {
                var dialogService = UnitySingleton.Instance.Container.Resolve<IDialogService>();
                dialogService.Show(GetMainWindow(), string.Format(Resources.Message004_M032, "数値"), MessageBoxButton.OK, MessageBoxImage.Hand);
                _ = Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                  {
                      IsLoading = true;
                      RightLeftMargin = oldValue;
                      IsLoading = false;
                  }));
                return;
            }

            // Same rule as the top/bottom margin, measured on PageWidth. For a width of 21 cm the
            // limit is (21 - 1) / 2 = 10 cm.
            if (newValue.Value < DoubleHelper.CmToPixcel(0) || newValue.Value > ((PageWidth - DoubleHelper.CmToPixcel(1)) / 2)) // 0cm～(用紙横－1cm)／2
            {
                var dialogService = UnitySingleton.Instance.Container.Resolve<IDialogService>();
                dialogService.Show(GetMainWindow(), Resources.Message004_M028, MessageBoxButton.OK, MessageBoxImage.Hand);
                _ = Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                  {
                      IsLoading = true;
                      RightLeftMargin = oldValue;
                      IsLoading = false;
                  }));
                return;
            }

            foreach (var tile in ParentContent.Pages.OfType<ITile>())
            {
                tile.RightLeftMargin = newValue.Value;
            }
        }

        /// <summary>
        /// 列数を変更した後に実行する処理です。
        /// </summary>
        protected virtual void OnColumnCountChanged()
        {
            // Unlike the margins, the count is not checked here. The value is taken from the
            // ColumnCount property, not passed in as a parameter.
            if (IsLoading) return;

            // Every ITile page gets the same column count. Pages of other types keep their own.
            foreach (var tile in ParentContent.Pages.OfType<ITile>())
            {
                tile.ColumnCount = ColumnCount;
            }
        }

        /// <summary>
        /// 行数を変更した後に実行する処理です。
        /// </summary>
        protected virtual void OnRowCountChanged()
        {
            // As with the column count, IsLoading stops this push while values are being set by
            // code.
            if (IsLoading) return;

            foreach (var tile in ParentContent.Pages.OfType<ITile>())
            {
                tile.RowCount = RowCount;
            }
        }

        #endregion

        #region private

        /// <summary>
        /// メイン・ウィンドウを取得します。
        /// </summary>
        /// <returns>メイン・ウィンドウ。</returns>
        private Window GetMainWindow()
            => Application.Current.Windows.Cast<Window>().SingleOrDefault(w => w.DataContext is MainWindowViewModel);

        /// <summary>
        /// 一覧を初期化します。
        /// </summary>
        private void InitializeList()
        {
            // Each initializer clears its list before adding, so calling this again rebuilds the
            // lists instead of adding duplicate entries.
            InitializeDateFormatStrings();
            InitializeNumberOfPagesFormats();
            InitializeTableItemFooterTypes();
            InitializeSealCounts();
            InitializeLineTypes();
            InitializeFontSizes();
            InitializePageSizes();
            InitializeSectionCounts();
            InitializeColumnCounts();
            InitializeRowCounts();
        }

        /// <summary>
        /// 日付書式の文字列一覧を初期化します。
        /// </summary>
        private void InitializeDateFormatStrings()
        {
            // The order added here is the order the choices appear in. Numeric forms come first,
            // then the 年月日 forms, then two forms that use runs of spaces instead of separators.
            DateFormatStrings.Clear();
            DateFormatStrings.Add("yyyy/MM/dd");
            DateFormatStrings.Add("yyyy/M/d");
            DateFormatStrings.Add("yy/MM/dd");
            DateFormatStrings.Add("yy/M/d");

            DateFormatStrings.Add("yyyy年MM月dd日");
            DateFormatStrings.Add("yyyy年M月d日");
            DateFormatStrings.Add("yy年MM月dd日");
            DateFormatStrings.Add("yy年M月d日");

            DateFormatStrings.Add("yyyy     MM      dd");
            DateFormatStrings.Add("yyyy      M      d");
        }

        /// <summary>
        /// ページ数書式一覧を初期化します。
        /// </summary>
        private void InitializeNumberOfPagesFormats()
        {
            NumberOfPagesFormats.Clear();
            // Three page-number layouts, in the order they are offered.
            NumberOfPagesFormats.Add(Arguments.NumberOfPagesFormat.CurrentSlashTotal);
            NumberOfPagesFormats.Add(Arguments.NumberOfPagesFormat.CurrentSlashTotalWithHyphen);
            NumberOfPagesFormats.Add(Arguments.NumberOfPagesFormat.Current);
        }

        /// <summary>
        /// 表属性行数一覧を初期化します。
        /// </summary>
        private void InitializeTableItemFooterTypes()
        {
            TableItemFooterTypes.Clear();
            // Table footer choices, with None first.
            TableItemFooterTypes.Add(ItemFooterType.None);
            TableItemFooterTypes.Add(ItemFooterType.TotalWdTax);
            TableItemFooterTypes.Add(ItemFooterType.ConsumptionTax);
            TableItemFooterTypes.Add(ItemFooterType.TotalTax);
        }

        /// <summary>
        /// 捨印欄数一覧を初期化します。
        /// </summary>
        private void InitializeSealCounts()
        {
            SealCounts.Clear();
            // Seal-box counts from 1 to 10, inclusive at both ends.
            for (var i = 1; i <= 10; i++)
            {
                SealCounts.Add(i);
            }
        }

        /// <summary>
        /// 線種一覧を初期化します。
        /// </summary>
        private void InitializeLineTypes()
        {
            LineTypes.Clear();
            // Line types in the order they are listed, not in enum order.
            LineTypes.Add(Model.LineType.Dot);
            LineTypes.Add(Model.LineType.Solid);
            LineTypes.Add(Model.LineType.LongDash);
            LineTypes.Add(Model.LineType.Dash);
        }

        /// <summary>
        /// フォントサイズ一覧を初期化します。
        /// </summary>
        private void InitializeFontSizes()
        {
            FontSizes.Clear();
            // Fixed point sizes from 6 to 72. The gaps widen above 28, so 30 and 32 are not
            // offered.
            FontSizes.Add(6.0);
            FontSizes.Add(8.0);
            FontSizes.Add(9.0);
            FontSizes.Add(10.0);
            FontSizes.Add(11.0);
            FontSizes.Add(12.0);
            FontSizes.Add(14.0);
            FontSizes.Add(16.0);
            FontSizes.Add(18.0);
            FontSizes.Add(20.0);
            FontSizes.Add(22.0);
            FontSizes.Add(24.0);
            FontSizes.Add(26.0);
            FontSizes.Add(28.0);
            FontSizes.Add(36.0);
            FontSizes.Add(48.0);
            FontSizes.Add(72.0);
        }

        /// <summary>
        /// ページサイズ一覧を初期化します。
        /// </summary>
        private void InitializePageSizes()
        {
            PageSizes.Clear();
            // The A5 entries are added in a different orientation order from the A4 entries. Other
            // is last.
            PageSizes.Add(PageSize.A4);
            PageSizes.Add(PageSize.A4horizontal);
            PageSizes.Add(PageSize.A5horizontal);
            PageSizes.Add(PageSize.A5);
            PageSizes.Add(PageSize.Other);
        }

        /// <summary>
        /// セクション数一覧を初期化します。
        /// </summary>
        private void InitializeSectionCounts()
        {
            SectionCounts.Clear();
            // Section counts from 1 to 3.
            for (var i = 1; i <= 3; i++)
            {
                SectionCounts.Add(i);
            }
        }

        /// <summary>
        /// 列数一覧を初期化します。
        /// </summary>
        private void InitializeColumnCounts()
        {
            ColumnCounts.Clear();
            // Column counts from 1 to 12. OnColumnCountChanged copies the chosen one to the tiles.
            for (var i = 1; i <= 12; i++)
            {
                ColumnCounts.Add(i);
            }
        }

        /// <summary>
        /// 行数一覧を初期化します。
        /// </summary>
        private void InitializeRowCounts()
        {
            RowCounts.Clear();
            // Row counts from 1 to 12, the same range as the columns.
            for (var i = 1; i <= 12; i++)
            {
                RowCounts.Add(i);
            }
        }

        /// <summary>
        /// データパネルを設定します。
        /// </summary>
        private void SetDataPanel()
        {
            // An empty selection turns the data panel off, and so does a selection with even one
            // control that is not IData. The setters below therefore run only when every selected
            // control is IData.
            IsUseData = SelectedControls.Count() > 0 && SelectedControls.All(c => c is IData);

            if (!IsUseData)
            {
                return;
            }

            // FormatExample is shared by the string, number and date setters. When more than one
            // of them applies, the later one in this order overwrites the earlier one's example.
            SetDataItem();
            SetStringFormat();
            SetNumFormat();
            SetDateFormat();
            SetPageFormat();
            SetHideIfGensenEmpty();
        }

        /// <summary>
        /// データ項目を設定します。
        /// </summary>
        private void SetDataItem()
        {
            // First pass: DataText becomes the shared DataType, or empty when the types differ.
            // For example, types X, X give X, and X, Y give empty.
            if (SelectedControls.Count() > 0)
            {
                if (SelectedControls.All(c => c is IData))
                {
                    var list = SelectedControls.OfType<IData>().ToList();
                    var dataType = list[0].DataType;
                    if (list.All(c => c.DataType == dataType))
                    {
                        DataText = dataType;
                    }
                    else
                    {
                        DataText = string.Empty;
                    }
                }
            }

            // Second pass: when every IData control is a label, the shared DisplayString replaces
            // the type set above. For example, labels showing "A" and "A" give "A", while "A" and
            // "B" give empty.
            if (SelectedControls.Count() > 0 && SelectedControls.OfType<IData>().Count() > 0)
            {
                if (SelectedControls.OfType<IData>().All(c => c.DataType == LayoutControlTypeHelper.ToDisplayString(LayoutControlType.Label)))
                {
                    var list = SelectedControls.OfType<IData>().ToList();
                    var displayString = list[0].DisplayString;
                    if (list.All(c => c.DisplayString == displayString))
                    {
                        DataText = displayString;
                    }
                    else
                    {
                        DataText = string.Empty;
                    }
                }
            }

            // Clears DataText when nothing selected implements IData.
            if (SelectedControls.OfType<IData>().Count() == 0)
            {
                DataText = string.Empty;
            }

            // The data text can be edited only when at least one IData control is selected and
            // every IData control is a label.
            IsEditData = SelectedControls.OfType<IData>().Count() > 0
                        && SelectedControls.OfType<IData>().All(c => c.DataType == LayoutControlTypeHelper.ToDisplayString(LayoutControlType.Label));
        }

        /// <summary>
        /// 文字列書式を設定します。
        /// </summary>
        private void SetStringFormat()
        {
            // Like the data panel, this panel is off for an empty selection or for any control
            // that is not IStringFormat.
            IsUseStringFormat = SelectedControls.Count() > 0 && SelectedControls.All(c => c is IStringFormat);

            if (!IsUseStringFormat)
            {
                return;
            }

            var list = SelectedControls.OfType<IStringFormat>().ToList();

            // The first control's prefix is the reference value. If any control's prefix differs,
            // the field is blank, because a mixed selection has no single value to show.
            var prefix = list[0].StringPrefix;
            if (list.All(c => c.StringPrefix == prefix))
            {
                StringPrefix = prefix;
            }
            else
            {
                StringPrefix = string.Empty;
            }

            // The suffix is checked on its own. A selection can share a prefix and still show a
            // blank suffix.
            var suffix = list[0].StringSuffix;
            if (list.All(c => c.StringSuffix == suffix))
            {
                StringSuffix = suffix;
            }
            else
            {
                StringSuffix = string.Empty;
            }

            // Rebuilt after both fields are set, so the example always uses the values just
            // loaded.
            SetStringFormatExample();
        }

        /// <summary>
        /// 文字列書式の書式(例)を設定します。
        /// </summary>
        private void SetStringFormatExample()
            => FormatExample = FormatHelper.StringFormatToDisplayString("文字列", StringPrefix, StringSuffix);

        /// <summary>
        /// 数値書式を設定します。
        /// </summary>
        private void SetNumFormat()
        {
            IsUseNumFormat = SelectedControls.Count() > 0 && SelectedControls.All(c => c is INumFormat);

            if (!IsUseNumFormat)
            {
                return;
            }

            var list = SelectedControls.OfType<INumFormat>().ToList();

            // Mixed comma settings give null instead of false, so the panel can show an undecided
            // state.
            var isDisplayComma = list[0].IsDisplayComma;
            if (list.All(c => c.IsDisplayComma == isDisplayComma))
            {
                IsDisplayComma = isDisplayComma;
            }
            else
            {
                IsDisplayComma = null;
            }

            NumberPrefix = (Model.NumberPrefix)int.MinValue;
            // The shared prefix, or null when the prefixes differ. The suffix and negative format
            // below follow the same rule.
            var prefix = list[0].NumberPrefix;
            if (list.All(c => c.NumberPrefix == prefix))
            {
                NumberPrefix = prefix;
            }
            else
            {
                NumberPrefix = null;
            }

            NumberSuffix = (Model.NumberSuffix)int.MinValue;
            var suffix = list[0].NumberSuffix;
            if (list.All(c => c.NumberSuffix == suffix))
            {
                NumberSuffix = suffix;
            }
            else
            {
                NumberSuffix = null;
            }

            NumberNegate = (NegateFormat)int.MinValue;
            var negate = list[0].NumberNegate;
            if (list.All(c => c.NumberNegate == negate))
            {
                NumberNegate = negate;
            }
            else
            {
                NumberNegate = null;
            }

            // Called only after all four values are set, because the example needs every one of
            // them.
            SetNumFormatExample();
        }

        /// <summary>
        /// 数値書式の書式(例)を設定します。
        /// </summary>
        private void SetNumFormatExample()
        {
            // If any setting is null, meaning the selection is mixed, no example can be formatted,
            // so it is blanked.
            if (IsDisplayComma == null || NumberPrefix == null || NumberSuffix == null || NumberNegate == null)
            {
                FormatExample = string.Empty;
                return;
            }

            // Formats the fixed sample value -999999 with the current comma, prefix, suffix and
            // negative-number settings.
            FormatExample = FormatHelper.NumFormatToDisplayString(-999999, IsDisplayComma.Value, NumberPrefix.Value, NumberSuffix.Value, NumberNegate.Value);
        }

        /// <summary>
        /// 日付書式を設定します。
        /// </summary>
        private void SetDateFormat()
        {
            // Active only when every selected control implements IDateFormat.
            IsUseDateFormat = SelectedControls.Count() > 0 && SelectedControls.All(c => c is IDateFormat);

            if (!IsUseDateFormat)
            {
                return;
            }

            var list = SelectedControls.OfType<IDateFormat>().ToList();

            // Format strings that differ give empty. SetDateFormatExample treats empty the same as
            // null.
            var format = list[0].FormatString;
            if (list.All(c => c.FormatString == format))
            {
                DateFormatString = format;
            }
            else
            {
                DateFormatString = string.Empty;
            }

            SetDateFormatExample();
        }

        /// <summary>
        /// 日付書式の書式(例)を設定します。
        /// </summary>
        private void SetDateFormatExample()
        {
            // Null or empty means no single format, so the example is cleared instead of
            // formatted.
            if (string.IsNullOrEmpty(DateFormatString))
            {
                FormatExample = string.Empty;
                return;
            }

            // Formats a fixed sample date, so the example depends only on the format string and
            // Founder.Era.
            FormatExample = FormatHelper.DateFormatToDisplayString(new DateTime(2019, 5, 1), Founder.Era, DateFormatString);
        }

        #endregion
    }
}
