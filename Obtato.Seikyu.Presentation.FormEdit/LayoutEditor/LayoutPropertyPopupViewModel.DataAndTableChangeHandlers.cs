/*
 * Holds the page-layout properties of the layout property popup and the handlers that copy popup
 * values onto the selected controls. OnSelectedControlsChanged refills every panel from the
 * current selection with IsLoading set. Each change handler returns at once while IsLoading is
 * true, so that refill never writes back to the controls. Otherwise a handler applies its value to
 * every selected control that implements the matching interface. The validating *Changing handlers
 * show an error through IDialogService and queue a reset to the old value instead. Table handlers
 * then resync rows and refresh the layout, setting the shared isExpand flag first where they need
 * it.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Unity;
using Obtato.Seikyu.BizLogic.Conversion;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.FormEdit.Common;
using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;
using Obtato.Seikyu.Presentation.Properties;
using Obtato.Seikyu.Presentation.ViewModels;

namespace Obtato.Seikyu.Presentation.FormEdit.LayoutEditor
{
    public partial class LayoutPropertyPopupViewModel : ChildViewModelBase
    {
        #region 編集可能なプロパティ
        /// <summary>
        /// The setter does nothing when the value is unchanged. Otherwise it stores the value, runs
        /// OnPageSizeChanged and raises the notification last, so listeners read the new size only
        /// after the hook has run.
        /// </summary>
        public PageSize PageSize
        {
            get { return _pageSize; }
            set
            {
                if (_pageSize != value)
                {
                    _pageSize = value;
                    OnPageSizeChanged();
                    NotifyPropertyChanged(_pageSizeChangeArgs);
                }
            }
        }

        /// <summary>
        /// OnPageHeightChanging runs before the field is written, so the hook gets both old and new
        /// values while the property still returns the old one.
        /// </summary>
        public double? PageHeight
        {
            get { return _pageHeight; }
            set
            {
                if (_pageHeight != value)
                {
                    OnPageHeightChanging(_pageHeight, value);
                    _pageHeight = value;
                    NotifyPropertyChanged(_pageHeightChangeArgs);
                }
            }
        }

        /// <summary>
        /// Follows the same order as PageHeight: the changing hook sees the old value first, then
        /// the field is written and the notification is raised.
        /// </summary>
        public double? PageWidth
        {
            get { return _pageWidth; }
            set
            {
                if (_pageWidth != value)
                {
                    OnPageWidthChanging(_pageWidth, value);
                    _pageWidth = value;
                    NotifyPropertyChanged(_pageWidthChangeArgs);
                }
            }
        }

        /// <summary>
        /// Unlike its neighbours, this setter has no hook; it only stores the value and notifies.
        /// </summary>
        public bool IsUseSection
        {
            get { return _isUseSection; }
            set
            {
                if (_isUseSection != value)
                {
                    _isUseSection = value;
                    NotifyPropertyChanged(_isUseSectionChangeArgs);
                }
            }
        }

        /// <summary>
        /// OnIsUseRestPageChanged runs after the store and before the notification, so the hook
        /// reads the new value.
        /// </summary>
        public bool IsUseRestPage
        {
            get { return _isUseRestPage; }
            set
            {
                if (_isUseRestPage != value)
                {
                    _isUseRestPage = value;
                    OnIsUseRestPageChanged();
                    NotifyPropertyChanged(_isUseRestPageChangeArgs);
                }
            }
        }

        /// <summary>
        /// Has only a getter and returns the backing collection itself, so bindings follow item
        /// changes rather than replacement.
        /// </summary>
        public ObservableCollection<int> SectionCounts
        {
            get { return _sectionCounts; }
        }

        /// <summary>
        /// OnSectionCountChanged runs after the new count is stored and before listeners are
        /// notified.
        /// </summary>
        public int SectionCount
        {
            get { return _sectionCount; }
            set
            {
                if (_sectionCount != value)
                {
                    _sectionCount = value;
                    OnSectionCountChanged();
                    NotifyPropertyChanged(_sectionCountChangeArgs);
                }
            }
        }

        /// <summary>
        /// Like IsUseSection, this has no hook; the flag is stored and notified only.
        /// </summary>
        public bool IsUseTile
        {
            get { return _isUseTile; }
            set
            {
                if (_isUseTile != value)
                {
                    _isUseTile = value;
                    NotifyPropertyChanged(_isUseTileChangeArgs);
                }
            }
        }

        /// <summary>
        /// OnTopBottomMarginChanging gets the old and new values before the field is overwritten.
        /// </summary>
        public double? TopBottomMargin
        {
            get { return _topBottomMargin; }
            set
            {
                if (_topBottomMargin != value)
                {
                    OnTopBottomMarginChanging(_topBottomMargin, value);
                    _topBottomMargin = value;
                    NotifyPropertyChanged(_topBottomMarginChangeArgs);
                }
            }
        }

        /// <summary>
        /// Follows the same changing-hook order as TopBottomMargin.
        /// </summary>
        public double? RightLeftMargin
        {
            get { return _rightLeftMargin; }
            set
            {
                if (_rightLeftMargin != value)
                {
                    OnRightLeftMarginChanging(_rightLeftMargin, value);
                    _rightLeftMargin = value;
                    NotifyPropertyChanged(_rightLeftMarginChangeArgs);
                }
            }
        }

        /// <summary>
        /// Returns the backing collection directly, like SectionCounts and RowCounts.
        /// </summary>
        public ObservableCollection<int> ColumnCounts
        {
            get { return _columnCounts; }
        }

        /// <summary>
        /// OnColumnCountChanged sees the new count, since the field is written before the hook
        /// runs.
        /// </summary>
        public int ColumnCount
        {
            get { return _columnCount; }
            set
            {
                if (_columnCount != value)
                {
                    _columnCount = value;
                    OnColumnCountChanged();
                    NotifyPropertyChanged(_columnCountChangeArgs);
                }
            }
        }

        public ObservableCollection<int> RowCounts
        {
            get { return _rowCounts; }
        }

        /// <summary>
        /// Same order as ColumnCount: store, run OnRowCountChanged, then notify.
        /// </summary>
        public int RowCount
        {
            get { return _rowCount; }
            set
            {
                if (_rowCount != value)
                {
                    _rowCount = value;
                    OnRowCountChanged();
                    NotifyPropertyChanged(_rowCountChangeArgs);
                }
            }
        }
        #endregion //編集可能なプロパティ

        #region プロパティ更新処理

        /// <summary>
        ///     SelectedControlsプロパティが変更された時の処理
        /// </summary>
        protected virtual void OnSelectedControlsChanged()
        {
            // IsLoading stays true for the whole refill, so the On*Changed handlers fired by the
            // panel setters return early. This keeps values read from one control from being
            // written to the others.
            IsLoading = true;

            //データ文字列
            SetDataPanel();
            //表
            SetTablePanel();
            //列
            SetColumnPanel();
            //行
            SetRowPanel();
            //枠
            SetSealPanel();
            //背景
            SetBackgroundPanel();
            //罫線
            SetLinePanel();
            //テキスト
            SetTextPanel();

            // SetLayout runs after the text panel and before the image panel, in the fixed refill
            // order.
            SetLayout();

            //画像
            SetImagePanel();

            SetFormPanel();

            // Handlers respond to user edits again only after every panel has been filled.
            IsLoading = false;
        }

        /// <summary>
        /// DataTextプロパティが変更された時の処理
        /// </summary>
        protected virtual void OnDataTextChanged()
        {
            // The loading guard means only user edits, not the panel refill, reach the controls.
            if (IsLoading) return;

            //選択されている全てのコントロールに適用
            foreach (var c in SelectedControls.OfType<IData>())
            {
                // OfType skips selected controls that are not IData. An empty selection changes
                // nothing.
                c.DisplayString = DataText;
            }
        }

        /// <summary>
        /// StringPrefixプロパティが変更された時の処理
        /// </summary>
        protected virtual void OnStringPrefixChanged()
        {
            if (IsLoading) return;

            // The format preview is refreshed before the prefix is pushed to the controls.
            SetStringFormatExample();
            //選択されている全てのコントロールに適用
            foreach (var c in SelectedControls.OfType<IStringFormat>())
            {
                c.StringPrefix = StringPrefix;
            }
        }

        /// <summary>
        /// StringSuffixプロパティが変更された時の処理
        /// </summary>
        protected virtual void OnStringSuffixChanged()
        {
            if (IsLoading) return;

            SetStringFormatExample();
            //選択されている全てのコントロールに適用
            foreach (var c in SelectedControls.OfType<IStringFormat>())
            {
                c.StringSuffix = StringSuffix;
            }
        }

        /// <summary>
        /// IsDisplayCommaプロパティが変更された時の処理
        /// </summary>
        protected virtual void OnIsDisplayCommaChanged()
        {
            if (IsLoading) return;

            SetNumFormatExample();
            //選択されている全てのコントロールに適用
            foreach (var c in SelectedControls.OfType<INumFormat>())
            {
                // IsDisplayComma is nullable, and .Value needs it to hold a value when this runs
                // or InvalidOperationException is thrown.
                c.IsDisplayComma = IsDisplayComma.Value;
            }
        }

        /// <summary>
        /// NumberPrefixプロパティが変更された時の処理
        /// </summary>
        protected virtual void OnNumberPrefixChanged()
        {
            if (IsLoading) return;

            SetNumFormatExample();
            //選択されている全てのコントロールに適用
            foreach (var c in SelectedControls.OfType<INumFormat>())
            {
                // Like the other INumFormat handlers, this refreshes the number preview first and
                // then writes the unwrapped value.
                c.NumberPrefix = NumberPrefix.Value;
            }
        }

        /// <summary>
        /// NumberSuffixプロパティが変更された時の処理
        /// </summary>
        protected virtual void OnNumberSuffixChanged()
        {
            if (IsLoading) return;

            SetNumFormatExample();
            //選択されている全てのコントロールに適用
            foreach (var c in SelectedControls.OfType<INumFormat>())
            {
                c.NumberSuffix = NumberSuffix.Value;
            }
        }

        /// <summary>
        /// NumberNegateプロパティが変更された時の処理
        /// </summary>
        protected virtual void OnNumberNegateChanged()
        {
            if (IsLoading) return;

            SetNumFormatExample();
            //選択されている全てのコントロールに適用
            foreach (var c in SelectedControls.OfType<INumFormat>())
            {
                c.NumberNegate = NumberNegate.Value;
            }
        }

        /// <summary>
        /// DateFormatStringプロパティが変更された時の処理
        /// </summary>
        protected virtual void OnDateFormatStringChanged()
        {
            if (IsLoading) return;

            // The date preview is rebuilt from DateFormatString before each IDateFormat control
            // gets the same string.
            SetDateFormatExample();
            //選択されている全てのコントロールに適用
            foreach (var c in SelectedControls.OfType<IDateFormat>())
            {
                c.FormatString = DateFormatString;
            }
        }

        /// <summary>
        /// NumberOfPagesFormatプロパティが変更された時の処理
        /// </summary>
        protected virtual void OnNumberOfPagesFormatChanged()
        {
            if (IsLoading) return;

            foreach (var c in SelectedControls.OfType<IPageFormat>())
            {
                // Unlike the format handlers above, this one refreshes no preview.
                c.NumberOfPagesFormat = NumberOfPagesFormat.Value;
            }
        }

        /// <summary>
        /// HideIfGensenEmptyプロパティが変更された時の処理
        /// </summary>
        protected virtual void OnHideIfGensenEmptyChanged()
        {
            if (IsLoading) return;

            foreach (var c in SelectedControls.OfType<IData>())
            {
                // Goes to the IData controls, the same set that OnDataTextChanged updates.
                c.HideIfGensenEmpty = HideIfGensenEmpty.Value;
            }
        }

        /// <summary>
        /// TableColumnCountプロパティが変更された時の処理
        /// </summary>
        protected virtual void OnTableColumnCountChanging(int? oldValue, int? newValue)
        {
            if (IsLoading) return;

            // Accepts only 1 to 10 columns. An empty box (null), 0 or 11 shows the range error and
            // keeps the controls as they are.
            if (newValue == null || newValue.Value < 1 || newValue.Value > 10)
            {
                IDialogService dialog = UnitySingleton.Instance.Container.Resolve<IDialogService>();
                dialog.Show(GetMainWindow(), GetRangeErrorMessage("明細列数", "1", "10"), MessageBoxButton.OK, MessageBoxImage.Error);

                // The reset is queued on the dispatcher so that it runs after the current binding
                // update has finished. Setting IsLoading around it stops this handler from running
                // again for the restored value.
                Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        IsLoading = true;
                        TableColumnCount = oldValue;
                        IsLoading = false;

                    }));
                return;
            }
            foreach (var c in SelectedControls.OfType<ITableLayout>())
            {
                // Only ITableLayout controls get the new column count.
                c.TableLayout.ColumnCount = newValue.Value;
            }
            // The column-count handlers pass true here, as do the footer-column, row-section and
            // row-height handlers. The item-row and footer-visibility handlers use the default.
            UpdateTableLayoutInPage(true);
        }

        /// <summary>
        /// TableItemRowCountプロパティが変更された時の処理
        /// </summary>
        protected virtual void OnTableItemRowCountChanging(int? oldValue, int? newValue)
        {
            if (IsLoading) return;

            // This one reset action serves both rejection branches below, restoring oldValue with
            // the handlers silenced.
            Action reset = () =>
            {
                IsLoading = true;
                TableItemRowCount = oldValue;
                IsLoading = false;
            };

            // Accepts 1 to 30 item rows; null or anything outside that range is rejected.
            if (newValue == null || newValue.Value < 1 || newValue.Value > 30)
            {
                IDialogService dialog = UnitySingleton.Instance.Container.Resolve<IDialogService>();
                dialog.Show(GetMainWindow(), GetRangeErrorMessage("明細行数", "1", "30"), MessageBoxButton.OK,
                            MessageBoxImage.Error);
                Application.Current.Dispatcher.BeginInvoke(reset);
                return;
            }
            
            // Item rows must be more than the item footer rows. With 2 footer rows, a new count of
            // 2 is rejected and 3 is accepted.
            if (newValue.Value <= TableItemFooterRowCount)
            {
                IDialogService dialog = UnitySingleton.Instance.Container.Resolve<IDialogService>();
                dialog.Show(GetMainWindow(), Resources.Message004_M020, MessageBoxButton.OK, MessageBoxImage.Error);
                Application.Current.Dispatcher.BeginInvoke(reset);
                return;
            }

            // isExpand is set before the rows change so that the later layout update can read it.
            isExpand = true;
            foreach (var c in SelectedControls.OfType<ITableLayout>())
            {
                c.TableLayout.RowCount = newValue.Value;
            }
            // Syncing runs after every table has its new row count and before the page layout is
            // refreshed.
            SyncTableItemRowCount();
            UpdateTableLayoutInPage();
        }

        /// <summary>
        /// TableItemFooterRowCountプロパティが変更された時の処理
        /// </summary>
        protected virtual void OnTableItemFooterRowCountChanging(int? oldValue, int? newValue)
        {
            if (IsLoading) return;

            // Rejects null and negative counts, and any count that CanChangeItemFooterCount
            // refuses. Zero passes the sign check.
            if (newValue == null || newValue < 0 || !CanChangeItemFooterCount(newValue.Value))
            {
                IDialogService dialog = UnitySingleton.Instance.Container.Resolve<IDialogService>();
                dialog.Show(GetMainWindow(), Resources.Message004_M021, MessageBoxButton.OK,
                            MessageBoxImage.Error);

                Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                {
                    IsLoading = true;
                    TableItemFooterRowCount = oldValue;
                    IsLoading = false;
                }));

                return;
            }
            // Only ITableLayout controls get the new item footer row count.
            foreach (var c in SelectedControls.OfType<ITableLayout>())
            {
                c.TableLayout.ItemFooterRowCount = newValue.Value;
            }
            SyncTableItemFooterRow();
            // This handler refreshes the form-level layout, while the other table handlers refresh
            // the page.
            UpdateTableLayoutInForm();
        }

        /// <summary>
        /// IsShowTableFooterプロパティが変更された時の処理
        /// </summary>
        protected virtual void OnIsShowTableFooterChanged()
        {
            if (IsLoading) return;

            // isExpand is set to true whether the footer is being shown or hidden.
            isExpand = true;
            foreach (var c in SelectedControls.OfType<ITableLayout>())
            {
                c.TableLayout.IsShowFooter = IsShowTableFooter.Value;
            }
            UpdateTableLayoutInPage();
        }

        /// <summary>
        /// TableFooterColumnCountプロパティが変更された時の処理
        /// </summary>
        protected virtual void OnTableFooterColumnCountChanging(int? oldValue,int? newValue)
        {
            // Uses the same 1 to 10 bounds and queued-reset pattern as the detail column count.
            if (IsLoading) return;

            if (newValue == null || newValue.Value < 1 || newValue.Value > 10)
            {
                IDialogService dialog = UnitySingleton.Instance.Container.Resolve<IDialogService>();
                dialog.Show(GetMainWindow(), GetRangeErrorMessage("フッター列数", "1", "10"), MessageBoxButton.OK, MessageBoxImage.Error);

                Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        IsLoading = true;
                        TableFooterColumnCount = oldValue;
                        IsLoading = false;

                    }));
                return;
            }
            foreach (var c in SelectedControls.OfType<ITableLayout>())
            {
                c.TableLayout.FooterColumnCount = newValue.Value;
            }
            UpdateTableLayoutInPage(true);
        }

        /// <summary>
        /// ColumnWidthプロパティが変更された時の処理
        /// </summary>
        protected virtual void OnColumnWidthChanging(double? oldValue, double? newValue)
        {
            if (IsLoading) return;

            // The bounds are given in centimetres and converted to pixels, because ColumnWidth is
            // held in pixels. Widths from 0.5 cm to 99.99 cm are accepted.
            if (newValue == null || newValue.Value < DoubleHelper.CmToPixcel(0.5) || newValue.Value > DoubleHelper.CmToPixcel(99.99))
            {
                IDialogService dialog = UnitySingleton.Instance.Container.Resolve<IDialogService>();
                dialog.Show(GetMainWindow(), GetRangeErrorMessage("幅(cm)", "0.5", "99.99"), MessageBoxButton.OK, MessageBoxImage.Error);

                Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        IsLoading = true;
                        ColumnWidth = oldValue;
                        IsLoading = false;
                    }));
                return;
            }

            // isExpand is true only when the column gets wider, with null counted as 0. Going from
            // 2 cm to 3 cm sets it to true, and going from 3 cm to 2 cm sets it to false.
            isExpand = (newValue ?? 0) > (oldValue ?? 0);
            foreach (var c in SelectedControls.OfType<ITableColumnLayout>())
            {
                // The width goes to ITableColumnLayout controls, not to the ITableLayout set used
                // by the table-level handlers.
                c.ColumnWidth = newValue.Value;
            }
            UpdateTableLayoutInPage();
        }

        /// <summary>
        /// ColumnHideIfGensenEmptyプロパティが変更された時の処理
        /// </summary>
        protected virtual void OnColumnHideIfGensenEmptyChanged()
        {
            if (IsLoading) return;

            foreach (var c in SelectedControls.OfType<ITableFooterColumnLayout>())
            {
                // This flag goes to ITableFooterColumnLayout controls, unlike HideIfGensenEmpty,
                // which goes to IData.
                c.ColumnHideIfGensenEmpty = ColumnHideIfGensenEmpty.Value;
            }
        }

        /// <summary>
        /// TableRowSectionCountプロパティが変更された時の処理
        /// </summary>
        protected virtual void OnTableRowSectionCountChanged()
        {
            if (IsLoading) return;

            foreach (var c in SelectedControls.OfType<ITableRowLayout>())
            {
                // Every ITableRowLayout gets the new section count. Only TableContentViewModel
                // rows also have their table's item row and item footer row heights synced.
                c.TableRowLayout.SectionCount = TableRowSectionCount.Value;
                
                //行区分の場合は項目行・項目フッター行の高さ同期
                var tctr = c as TableContentViewModel;
                if (tctr != null) //nullチェック
                {
                    // The sync uses this row's layout, which already holds the new section count.
                    tctr.Table.SyncItemRowAndItemFooterRowHeightBy(c.TableRowLayout);
                }
            }
            UpdateTableLayoutInPage(true);
        }

        /// <summary>
        /// TableRowHeightプロパティが変更された時の処理
        /// </summary>
        protected virtual void OnTableRowHeightChanging(double? oldValue, double? newValue)
        {
            if (IsLoading) return;

            // Row height uses the same 0.5 cm to 99.99 cm range as column width, checked in
            // pixels.
            if (newValue == null || newValue.Value < DoubleHelper.CmToPixcel(0.5) || newValue.Value > DoubleHelper.CmToPixcel(99.99))
            {
                IDialogService dialog = UnitySingleton.Instance.Container.Resolve<IDialogService>();
                dialog.Show(GetMainWindow(), GetRangeErrorMessage("高さ(cm)", "0.5", "99.99"), MessageBoxButton.OK, MessageBoxImage.Error);

                Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        IsLoading = true;
                        TableRowHeight = oldValue;
                        IsLoading = false;
                    }));
                return;
            }

            foreach (var c in SelectedControls.OfType<ITableRowLayout>())
            {
                // The height is written first so that the sync below copies the new height.
                c.TableRowLayout.RowHeight = newValue.Value;
                
                //行区分の場合は項目行・項目フッター行の高さ同期
                var tctr = c as TableContentViewModel;
                if (tctr != null) //nullチェック
                {
                    tctr.Table.SyncItemRowAndItemFooterRowHeightBy(c.TableRowLayout);
                }
            }
            UpdateTableLayoutInPage(true);
        }

        /// <summary>
        /// TableItemFooterTypeプロパティが変更された時の処理
        /// </summary>
        protected virtual void OnTableItemFooterTypeChanged()
        {
            if (IsLoading) return;

            foreach (var c in SelectedControls.OfType<ITableItemFooterRowLayout>())
            {
                // Only the footer rows are resynced afterwards; the page layout is not refreshed
                // here.
                c.ItemFooterType = TableItemFooterType.Value;
            }
            SyncTableItemFooterRow();
        }

        /// <summary>
        /// TableItemFooterTextプロパティが変更された時の処理
        /// </summary>
        protected virtual void OnTableItemFooterTextChanged()
        {
            if (IsLoading) return;

            foreach (var c in SelectedControls.OfType<ITableItemFooterRowLayout>())
            {
                // As with the footer type, only SyncTableItemFooterRow follows; no layout update
                // is made.
                c.Text = TableItemFooterText;
            }
            SyncTableItemFooterRow();
        }

        /// <summary>
        /// SealCountプロパティが変更された時の処理
        /// </summary>
        protected virtual void OnSealCountChanged()
        {
            if (IsLoading) return;

            foreach (var c in SelectedControls.OfType<ISeal>())
            {
                // Seal count and string orientation both go to ISeal controls only.
                c.SealCount = SealCount.Value;
            }
        }

        /// <summary>
        /// StringOrientationプロパティが変更された時の処理
        /// </summary>
        protected virtual void OnStringOrientationChanged()
        {
            if (IsLoading) return;

            foreach (var c in SelectedControls.OfType<ISeal>())
            {
                c.StringOrientation = StringOrientation.Value;
            }
        }

        /// <summary>
        /// Backgroundプロパティが変更された時の処理
        /// </summary>
        protected virtual void OnBackgroundChanged()
        {
            if (IsLoading) return;

            // Picking a background by hand turns the theme off in the popup before the colour
            // reaches the controls.
            IsUseBackgroundTheme = false;
            foreach (var c in SelectedControls.OfType<IBackground>())
            {
                c.Background = Background;
            }
        }

        /// <summary>
        /// IsUseBackgroundThemeプロパティが変更された時の処理
        /// </summary>
        protected virtual void OnIsUseBackgroundThemeChanged()
        {
            if (IsLoading) return;

            // ParentContent is cast directly to LayoutViewModel, so a parent of any other type
            // throws InvalidCastException.
            var them = ((LayoutViewModel)ParentContent).BackgroundTheme;
            if (IsUseBackgroundTheme.Value)
            {
                // IsLoading is set around the Background assignment so that OnBackgroundChanged,
                // if it runs, returns early and does not turn the theme flag back off.
                IsLoading = true;
                Background = them;
                IsLoading = false;
            }

            // When the theme is turned off, each control's flag is cleared but its current
            // background is kept.
            foreach (var c in SelectedControls.OfType<IBackground>())
            {
                c.IsUseBackgroundTheme = IsUseBackgroundTheme.Value;
                if (IsUseBackgroundTheme.Value)
                {
                    c.Background = them;
                }
            }
        }

        /// <summary>
        /// IsBackgroundStripeプロパティが変更された時の処理
        /// </summary>
        protected virtual void OnIsBackgroundStripeChanged()
        {
            if (IsLoading) return;

            foreach (var c in SelectedControls.OfType<IBackgroundStripe>())
            {
                // Stripe on/off and stripe brush are set on each control's BackgroundStripe
                // object, not on the control itself.
                c.BackgroundStripe.IsStripe = IsBackgroundStripe.Value;
            }
        }

        /// <summary>
        /// BackgroundStripeプロパティが変更された時の処理
        /// </summary>
        protected virtual void OnBackgroundStripeChanged()
        {
            if (IsLoading) return;

            foreach (var c in SelectedControls.OfType<IBackgroundStripe>())
            {
                c.BackgroundStripe.Stripe = BackgroundStripe;
            }
        }

        /// <summary>
        /// 同じ色なのか判定する共通処理
        /// </summary>
        private bool IsBrushEquals(System.Windows.Media.SolidColorBrush b1, System.Windows.Media.SolidColorBrush b2)
        {
            // Returns false whenever either brush is null, even when both are null.
            if (b1 == null || b2 == null) return false;

            // Compares the four ARGB channels, so two different brush instances with the same
            // colour count as equal. Other brush settings are not compared.
            if (b1.Color.A == b2.Color.A
             && b1.Color.R == b2.Color.R
             && b1.Color.G == b2.Color.G
             && b1.Color.B == b2.Color.B)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// LineBrushプロパティが変更された時の処理
        /// </summary>
        protected virtual void OnLineBrushChanged()
        {
            if (IsLoading) return;

            // As with the background, choosing a line colour by hand turns off the line theme
            // before the brush is applied.
            IsUseLineTheme = false;
            foreach (var c in SelectedControls.OfType<ILineStyle>())
            {
                // The brush is set on each ILineStyle control's LineArgs, where the theme flag and
                // line type are also kept.
                c.LineArgs.LineBrush = LineBrush;
            }
        }

        /// <summary>
        /// IsUseLineThemeプロパティが変更された時の処理
        /// </summary>
        protected virtual void OnIsUseLineThemeChanged()
        {
            if (IsLoading) return;

            // This uses the same direct cast to LayoutViewModel as the background-theme handler.
            var them = ((LayoutViewModel)ParentContent).LineTheme;
            if (IsUseLineTheme.Value)
            {
                // Silencing the handlers keeps OnLineBrushChanged from clearing IsUseLineTheme
                // while the theme brush is copied in.
                IsLoading = true;
                LineBrush = them;
                IsLoading = false;
            }

            foreach (var c in SelectedControls.OfType<ILineStyle>())
            {
                // Turning the theme off only clears the flag in LineArgs; the line keeps its
                // current brush.
                c.LineArgs.IsUseLineTheme = IsUseLineTheme.Value;
                if (IsUseLineTheme.Value)
                {
                    c.LineArgs.LineBrush = them;
                }
            }
        }

        /// <summary>
        /// LineTypeプロパティが変更された時の処理
        /// </summary>
        protected virtual void OnLineTypeChanged()
        {
            if (IsLoading) return;

            foreach (var c in SelectedControls.OfType<ILineStyle>())
            {
                // LineType is nullable, and .Value needs a value here.
                c.LineArgs.LineType = LineType.Value;
            }
        }
        #endregion
    }
}
