/*
 * Builds the page-number text of a label from a format choice, the current page and the total page
 * count, and saves or loads that format through a PageLabel model. Each of the three properties
 * stores its value, rebuilds DisplayString through UpdateDisplayString and then raises
 * PropertyChanged. A resulting display change is passed on to a LeftAlignPanelViewModel parent so
 * that the parent's text follows. Save writes the format's name together with fixed pagination and
 * set types, and Load reads the name back after the base class has loaded the common data.
 */
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Model.Helpers;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.FormEdit.Arguments;
using System.ComponentModel;
using Obtato.Seikyu.Presentation.FormEdit.Helpers;

namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    public class PageNumLabelViewModel : InputFormItemViewModel, IPageFormat, IData
    {
        public PageNumLabelViewModel()
        { }

        /// <summary>
        /// Setting the format here is a change from the field's starting value, so it runs
        /// UpdateDisplayString. If both page numbers are still at their default 0, PageSize 0 is
        /// not less than CurrentPageNo 0, and the label reads "0 / 0".
        /// </summary>
        public override void Initialize(LayoutControlType controlType)
        {
            base.Initialize(controlType);
            
            // 何故かはわからないが水平位置の初期値は設定画面と結果画面で左右が異なっているので、下の値で解決
            HorizontalAlignment = Obtato.Seikyu.Model.HorizontalAlignment.Left;
            VerticalAlignment = Obtato.Seikyu.Model.VerticalAlignment.Center;
            NumberOfPagesFormat = Arguments.NumberOfPagesFormat.CurrentSlashTotal;

        }

        #region 表示形式の表示

        #region 表示形式

        /// <summary>
        /// Because the field starts at a placeholder, the first assignment of any other format
        /// counts as a change and rebuilds the text. While the format matches none of the three
        /// switch cases, UpdateDisplayString leaves DisplayString as it was.
        /// </summary>
        private NumberOfPagesFormat _numberOfPagesFormat = (NumberOfPagesFormat)999; // 初期値がnullにできないため999で初期化
        /// <summary>
        /// ページ数書式
        /// </summary>
        public NumberOfPagesFormat NumberOfPagesFormat
        {
            get { return this._numberOfPagesFormat; }
            set
            {
                if (this._numberOfPagesFormat != value)
                {
                    this._numberOfPagesFormat = value;
                    // The display text is rebuilt before PropertyChanged is raised, so listeners
                    // already see the new string; the page-number setters below follow the same
                    // order.
                    this.OnNumberOfPagesFormatChanged();
                    this.NotifyPropertyChanged(_numberOfPagesFormatChangeArgs);
                }
            }
        }
        private static PropertyChangedEventArgs _numberOfPagesFormatChangeArgs = ObservableHelper.CreateArgs<PageNumLabelViewModel>(x => x.NumberOfPagesFormat);

        /// <summary>
        /// 表示する現在のページ数
        /// </summary>
        private int _currentPageNo;
        /// <summary>
        /// 表示する現在のページ数を表します。
        /// </summary>
        public int CurrentPageNo
        {
            get { return this._currentPageNo; }
            set
            {
                if (this._currentPageNo != value)
                {
                    this._currentPageNo = value;
                    this.OnCurrentPageNoChanged();
                    this.NotifyPropertyChanged(_currentPageNoChangeArgs);
                }
            }
        }
        private static PropertyChangedEventArgs _currentPageNoChangeArgs = ObservableHelper.CreateArgs<PageNumLabelViewModel>(x => x.CurrentPageNo);

        /// <summary>
        /// 総ページ数
        /// </summary>
        private int _pageSize;
        /// <summary>
        /// 総ページ数を表します。
        /// </summary>
        public int PageSize
        {
            get { return this._pageSize; }
            set
            {
                if (this._pageSize != value)
                {
                    this._pageSize = value;
                    this.OnPageSizeChanged();
                    this.NotifyPropertyChanged(_pageSizeChangeArgs);
                }
            }
        }
        private static PropertyChangedEventArgs _pageSizeChangeArgs = ObservableHelper.CreateArgs<PageNumLabelViewModel>(x => x.PageSize);
        #endregion

        #region プロパティの変更時に行う処理

        // ページ番号書式が変更された
        protected virtual void OnNumberOfPagesFormatChanged()
        {
            this.UpdateDisplayString();
        }
        // 現在のページ数が変更された
        protected virtual void OnCurrentPageNoChanged()
        {
            this.UpdateDisplayString();
        }
        // 総ページ数が変更された
        protected virtual void OnPageSizeChanged()
        {
            this.UpdateDisplayString();
        }
        #endregion

        /// <summary>
        /// 表示文字列が変更された
        /// </summary>
        protected override void OnDisplayStringChanged()
        {
            // Only a LeftAlignPanelViewModel parent is told to rebuild its own text; other parents
            // are not notified from here.
            var parent = this.Parent as LeftAlignPanelViewModel;
            if (parent != null)
            {
                parent.UpdateDisplayString();
            }

        }

        #endregion

        #region 表示文字列を更新する

        private void UpdateDisplayString()
        {
            // 総頁数
            var pageSize = (this.PageSize >= this.CurrentPageNo) ? this.PageSize.ToString() : "*";

            switch (this.NumberOfPagesFormat)
            {
                case NumberOfPagesFormat.CurrentSlashTotal: // 1 / 99
                    this.DisplayString = this.CurrentPageNo + " / " + pageSize;
                    break;
                case NumberOfPagesFormat.CurrentSlashTotalWithHyphen: // - 1 / 99 -
                    // Page 3 of 5 gives "- 3 / 5 -".
                    this.DisplayString = "- " + this.CurrentPageNo.ToString() + " / " + pageSize + " -";
                    break;
                case NumberOfPagesFormat.Current: // 1
                    this.DisplayString = this.CurrentPageNo.ToString();
                    break;
                // An unlisted format keeps the previous DisplayString.
                default:
                    break;
            }
        }
        #endregion

        #region モデルに保存する処理
        public override void Save()
        {
            // モデルがなければ作成する
            if (this.Model == null)
            {
                // Created before base.Save so the base class has a model to write into.
                _model = new PageLabel();
            }

            base.Save();

            // ページラベルでないならば何もしない
            var model = this.Model as PageLabel;
            if (model == null)
            {
                return;
            }

            // ページラベルならば以下のように値を格納
            model.Data.FormatType = BoxFormatType.Pagination;
            model.Data.DataType = BoxDataType.Set;
            // Stores the enum member's name, which Load passes to EnumHelper.Parse to restore the
            // format.
            model.Data.FormatString = this.NumberOfPagesFormat.ToString();

        }

        #endregion

        protected override void Load()
        {
            // ベースクラスで単語列を読み込む
            base.Load();

            // モデルがページラベルではないならば何もしない
            var model = this.Model as PageLabel;
            if (model == null)
            {
                return;
            }

            this.LayoutControlType = LayoutControlType.PageNumberLabel;
            this.DataType = LayoutControlTypeHelper.ToDisplayString(this.LayoutControlType);

            // ページ数書式にセットする
            this.NumberOfPagesFormat = EnumHelper.Parse<NumberOfPagesFormat>(model.Data.FormatString);
        }
    }
}
