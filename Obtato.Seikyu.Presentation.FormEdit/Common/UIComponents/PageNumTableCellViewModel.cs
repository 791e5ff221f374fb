/*
 * Mirrors a table cell's page-number settings (format, current page and total pages) into its
 * input control when that control implements IPageFormat. Each setter calls a changing hook before
 * storing the value and raising PropertyChanged. The hook forwards the new value to the control
 * unless the cell is loading or the control has no page format. When the input control changes,
 * OnInputControlChanged copies the three values from the control with IsLoading set, so those
 * copies are not sent back. Unlike the label view model, this cell builds no display string of its
 * own.
 */
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.FormEdit.Arguments;
using System.ComponentModel;

namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    /// <summary>
    /// NumForK2 利用不可
    /// </summary>
    public class PageNumTableCellViewModel : TableCellViewModel, IPageFormat, IData
    {
        public PageNumTableCellViewModel()
        { }

        #region 表示形式の取得/設定

        #region 表示形式

        /// <summary>
        /// Starts at the enum's default value, so a control whose format is that default leaves
        /// this property unchanged when it is loaded.
        /// </summary>
        private NumberOfPagesFormat _numberOfPagesFormat;
        /// <summary>
        /// ページ番号書式の変更があったか
        /// </summary>
        public NumberOfPagesFormat NumberOfPagesFormat
        {
            get { return this._numberOfPagesFormat; }
            set
            {
                if (this._numberOfPagesFormat != value)
                {
                    // The hook sees the old value still in the field and pushes the new one to the
                    // control before it is stored and announced.
                    this.OnNumberOfPagesFormatChanging(this._numberOfPagesFormat, value);
                    this._numberOfPagesFormat = value;
                    this.NotifyPropertyChanged(PageNumTableCellViewModel._numberOfPagesFormatChangeArgs);
                }
            }
        }
        private static PropertyChangedEventArgs _numberOfPagesFormatChangeArgs = ObservableHelper.CreateArgs<PageNumTableCellViewModel>(x => x.NumberOfPagesFormat);
        #endregion

        #region 現在のページ番号
        /// <summary>
        /// 現在のページ番号の変更があったか
        /// </summary>
        private int _currentPageNo;
        /// <summary>
        /// 現在のページ番号
        /// </summary>
        public int CurrentPageNo
        {
            get { return this._currentPageNo; }
            set
            {
                if (this._currentPageNo != value)
                {
                    // Runs before the field changes, so the control is updated first; setting the
                    // same page number again skips both the hook and the notification.
                    this.OnCurrentPageNoChanging(this._currentPageNo, value);
                    this._currentPageNo = value;
                    this.NotifyPropertyChanged(PageNumTableCellViewModel._currentPageNoChangeArgs);
                }
            }
        }
        private static PropertyChangedEventArgs _currentPageNoChangeArgs = ObservableHelper.CreateArgs<PageNumTableCellViewModel>(x => x.CurrentPageNo);
        #endregion

        #region ページ数(総ページ数)
        /// <summary>
        /// ページ数の変更があったか
        /// </summary>
        private int _pageSize;
        /// <summary>
        /// ページ数
        /// </summary>
        public int PageSize
        {
            get { return this._pageSize; }
            set
            {
                if (this._pageSize != value)
                {
                    // Same order as the other setters: forward to the control, store, then notify.
                    this.OnPageSizeChanging(this._pageSize, value);
                    this._pageSize = value;
                    this.NotifyPropertyChanged(PageNumTableCellViewModel._pageSizeChangeArgs);
                }
            }
        }
        private static PropertyChangedEventArgs _pageSizeChangeArgs = ObservableHelper.CreateArgs<PageNumTableCellViewModel>(x => x.PageSize);
        #endregion

        #region プロパティの変更時に行う処理

        /// <summary>
        /// ページ番号書式が変更された
        /// </summary>
        protected virtual void OnNumberOfPagesFormatChanging(NumberOfPagesFormat oldValue, NumberOfPagesFormat newValue)
        {
            // ロード中の場合は何もしない
            // (これをしないとQTextBoxのInputFormatの値がNullのときBindingエラーが発生する)
            if (this.IsLoading)
            {
                // An early return here means values copied in from the control during loading are
                // not echoed back to it.
                return;
            }

            // ページ番号書式を定義していない場合は何もしない
            var numFormat = this.InputControl as IPageFormat;
            if (numFormat == null)
            {
                return;
            }

            // Reached only outside loading and with an IPageFormat control; other controls are
            // ignored silently.
            numFormat.NumberOfPagesFormat = newValue;
        }

        /// <summary>
        /// 現在のページ数を変更した
        /// </summary>
        protected virtual void OnCurrentPageNoChanging(int oldValue, int newValue)
        {
            // ロード中の場合は何もしない
            // (これをしないとQTextBoxのInputFormatの値がNullのときBindingエラーが発生する)
            if (this.IsLoading)
            {
                return;
            }

            // ページ番号書式を定義していない場合は何もしない
            var numFormat = this.InputControl as IPageFormat;
            if (numFormat == null)
            {
                return;
            }

            // Passes the page number on unchanged; nothing here checks it against the total.
            numFormat.CurrentPageNo = newValue;
        }

        /// <summary>
        /// 総ページ数を変更した
        /// </summary>
        protected virtual void OnPageSizeChanging(int oldValue, int newValue)
        {
            // ロード中の場合は何もしない
            // (これをしないとQTextBoxのInputFormatの値がNullのときBindingエラーが発生する)
            if (this.IsLoading)
            {
                return;
            }

            // ページ番号書式を定義していない場合は何もしない
            var numFormat = this.InputControl as IPageFormat;
            if (numFormat == null)
            {
                return;
            }

            // The total is forwarded as given; no range check is made against the current page.
            numFormat.PageSize = newValue;
        }

        #endregion

        #endregion

        // 入力値が変更された
        protected override void OnInputControlChanged()
        {
            base.OnInputControlChanged();

            // ページ数書式フォーマットを定義していない場合は何もしない
            var pageFormat = this.InputControl as IPageFormat;
            // A control without a page format leaves the cell's existing values in place.
            if (pageFormat == null)
            {
                return;
            }

            // ロード中であることを通知
            this.IsLoading = true;
            // With IsLoading true, these setters still notify the view, but their hooks return at
            // once. For example, a control on page 2 of 4 sets CurrentPageNo 2 and PageSize 4 here
            // without writing them back.
            this.NumberOfPagesFormat = pageFormat.NumberOfPagesFormat;
            this.CurrentPageNo = pageFormat.CurrentPageNo;
            this.PageSize = pageFormat.PageSize;
            // ロード終了
            this.IsLoading = false;
        }
    }
}
