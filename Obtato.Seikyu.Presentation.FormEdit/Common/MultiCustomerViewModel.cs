/*
 * Builds the editing view for several customers at once. Each Customer in the model gets its own
 * CustomerViewModel, and each child's current tile page is gathered into a shared list of
 * duplicate pages. When the model arrives, all children are created first, and only then is the
 * layout taken from Founder. The layout change handler gives that layout to every child, renumbers
 * the gathered pages and rebuilds the visible page list. Each display-option handler copies the
 * parent's flag down to every child unless loading is in progress, and a serial-print change only
 * rebuilds the visible list from the pages already gathered.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Obtato.Seikyu.Model;

namespace Obtato.Seikyu.Presentation.FormEdit.Common
{
    /// <summary>
    /// Parent view model whose Customers list follows the Customer items of Model. DuplicatePages
    /// holds the tile pages taken from those children in customer order, and Pages is rebuilt from
    /// that list.
    /// </summary>
    public class MultiCustomerViewModel : MainContentViewModel
    {
        #region FIELDS
        // 得意先リスト
        private readonly ObservableCollection<CustomerViewModel> _customers = new ObservableCollection<CustomerViewModel>();
        // 複製ページリスト
        private readonly ObservableCollection<TilesViewModel> _duplicatePages = new ObservableCollection<TilesViewModel>();
        #endregion

        #region PROPERTIES
        /// <summary>
        /// 得意先リスト
        /// </summary>
        public ObservableCollection<CustomerViewModel> Customers { get { return _customers; } }

        /// <summary>
        /// 複製ページリスト
        /// </summary>
        public ObservableCollection<TilesViewModel> DuplicatePages { get { return _duplicatePages; } }
        #endregion

        #region VIRTUALS

        /// <summary>
        /// 連続印刷変更
        /// </summary>
        public override void OnIsSerialPrintChanged()
        {
            // 基底処理
            base.OnIsSerialPrintChanged();

            // ページを再構築する
            UpdatePages();
        }
        #endregion

        #region EVENTS

        /// <summary>
        /// モデル変更完了
        /// </summary>
        protected override void OnModelChanged()
        {
            // 基底処理
            base.OnModelChanged();

            // 得意先モデルを取得
            var items = Model as IEnumerable<Customer>;
            // A model that is not a sequence of Customer, null included, leaves the children and
            // the layout untouched.
            if (null == items) return;

            // Children are created in the order the model yields them, and that order later fixes
            // the page numbers handed out in CreateDuplicatePages.
            foreach (var item in items)
            {
                // 得意先ビューモデルを作成
                var customer = new CustomerViewModel();
                // InitializeChild runs before Model is assigned, so the child is prepared by its
                // parent before it receives its customer.
                InitializeChild(customer);

                // 得意先モデルを関連付ける
                customer.Model = item;

                // 得意先ビューモデルを管理する
                Customers.Add(customer);
            }

            // レイアウトを取得
            Layout = Founder.Layout;
        }

        /// <summary>
        /// レイアウト変更完了
        /// </summary>
        protected override void OnLayoutChanged()
        {
            // 基底処理
            base.OnLayoutChanged();

            // 全得意先にレイアウトを設定
            foreach (var customer in Customers)
                customer.Layout = Layout;

            // 複製ページを作成
            CreateDuplicatePages();

            // ページを再構築する
            UpdatePages();
        }

        /// <summary>
        /// 得意先コード表示変更
        /// </summary>
        protected override void OnIsCustomerCodeVisibleChanged()
        {
            // 基底処理
            base.OnIsCustomerCodeVisibleChanged();

            // 読込み中なら抜ける
            if (IsLoading) return;

            // 中身にも伝播させる
            foreach (var customer in Customers)
                customer.IsCustomerCodeVisible = IsCustomerCodeVisible;
        }

        /// <summary>
        /// 部門名表示変更
        /// </summary>
        protected override void OnIsCustomerDepartmentVisibleChanged()
        {
            // 基底処理
            base.OnIsCustomerDepartmentVisibleChanged();

            // 読込み中なら抜ける
            if (IsLoading) return;

            // 中身にも伝播させる
            foreach (var customer in Customers)
                customer.IsCustomerDepartmentVisible = IsCustomerDepartmentVisible;
        }

        /// <summary>
        /// 役職名表示変更
        /// </summary>
        protected override void OnIsCustomerPositionVisibleChanged()
        {
            // 基底処理
            base.OnIsCustomerPositionVisibleChanged();

            // 読込み中なら抜ける
            if (IsLoading) return;

            // 中身にも伝播させる
            foreach (var customer in Customers)
                customer.IsCustomerPositionVisible = IsCustomerPositionVisible;
        }

        /// <summary>
        /// 敬称表示変更
        /// </summary>
        protected override void OnIsCustomerTitleVisibleChanged()
        {
            // 基底処理
            base.OnIsCustomerTitleVisibleChanged();

            // 読込み中なら抜ける
            if (IsLoading) return;

            // 中身にも伝播させる
            foreach (var customer in Customers)
                customer.IsCustomerTitleVisible = IsCustomerTitleVisible;
        }

        /// <summary>
        /// 電話番号表示変更
        /// </summary>
        protected override void OnIsCustomerTelVisibleChanged()
        {
            // 基底処理
            base.OnIsCustomerTelVisibleChanged();

            // 読込み中なら抜ける
            if (IsLoading) return;

            // 中身にも伝播させる
            foreach (var customer in Customers)
                customer.IsCustomerTelVisible = IsCustomerTelVisible;
        }

        /// <summary>
        /// FAX番号表示変更
        /// </summary>
        protected override void OnIsCustomerFaxVisibleChanged()
        {
            // 基底処理
            base.OnIsCustomerFaxVisibleChanged();

            // 読込み中なら抜ける
            if (IsLoading) return;

            // 中身にも伝播させる
            foreach (var customer in Customers)
                customer.IsCustomerFaxVisible = IsCustomerFaxVisible;
        }

        /// <summary>
        /// 商品コード表示変更
        /// </summary>
        protected override void OnIsProductCodeVisibleChanged()
        {
            // 基底処理
            base.OnIsProductCodeVisibleChanged();

            // 読込み中なら抜ける
            if (IsLoading) return;

            // 中身にも伝播させる
            foreach (var customer in Customers)
                customer.IsProductCodeVisible = IsProductCodeVisible;
        }

        /// <summary>
        /// 税区分表示変更
        /// </summary>
        protected override void OnIsTaxTypeStringVisibleChanged()
        {
            // 基底処理
            base.OnIsTaxTypeStringVisibleChanged();

            // 読込み中なら抜ける
            if (IsLoading) return;

            // 中身にも伝播させる
            foreach (var customer in Customers)
                customer.IsTaxTypeStringVisible = IsTaxTypeStringVisible;
        }

        /// <summary>
        /// ページ表示変更
        /// </summary>
        protected override void OnIsPageIndexVisibleChanged()
        {
            // 基底処理
            base.OnIsPageIndexVisibleChanged();

            // 読込み中なら抜ける
            if (IsLoading) return;

            // 中身にも伝播させる
            foreach (var customer in Customers)
                customer.IsPageIndexVisible = IsPageIndexVisible;
        }

        /// <summary>
        /// 発送元表示変更
        /// </summary>
        protected override void OnIsMailingHouseVisibleChanged()
        {
            // 基底処理
            base.OnIsMailingHouseVisibleChanged();

            // 読込み中なら抜ける
            if (IsLoading) return;

            // 中身にも伝播させる
            foreach (var customer in Customers)
                customer.IsMailingHouseVisible = IsMailingHouseVisible;
        }

        /// <summary>
        /// 消費税表示変更
        /// </summary>
        protected override void OnIsConsumptionTaxVisibleChanged()
        {
            // 基底処理
            base.OnIsConsumptionTaxVisibleChanged();

            // 読込み中なら抜ける
            if (IsLoading) return;

            // 中身にも伝播させる
            foreach (var customer in Customers)
                customer.IsConsumptionTaxVisible = IsConsumptionTaxVisible;
        }

        /// <summary>
        /// 税抜表示変更
        /// </summary>
        protected override void OnIsTotalWithoutTaxVisibleChanged()
        {
            // 基底処理
            base.OnIsTotalWithoutTaxVisibleChanged();

            // 読込み中なら抜ける
            if (IsLoading) return;

            // 中身にも伝播させる
            foreach (var customer in Customers)
                customer.IsTotalWithoutTaxVisible = IsTotalWithoutTaxVisible;
        }

        /// <summary>
        /// 税込表示変更
        /// </summary>
        protected override void OnIsRecieptIncludedTaxVisibleChanged()
        {
            // 基底処理
            base.OnIsRecieptIncludedTaxVisibleChanged();

            // 読込み中なら抜ける
            if (IsLoading) return;

            // 中身にも伝播させる
            foreach (var customer in Customers)
                customer.IsRecieptIncludedTaxVisible = IsRecieptIncludedTaxVisible;
        }
        #endregion

        #region METHODS

        /// <summary>
        /// 複製ページの作成
        /// </summary>
        private void CreateDuplicatePages()
        {
            // 各帳票の印刷設定からページを取得
            var pages = Customers.Select(c => c.CurrentPage).OfType<TilesViewModel>();

            // 複製ページリスト
            DuplicatePages.Clear();

            // 順番にページを作る
            var count = 0;
            // pages is a deferred query over Customers, so each enumeration re-reads every child's
            // CurrentPage. OfType drops children whose current page is null or not a
            // TilesViewModel, so they get no index. Example: with three customers where the second
            // has no tile page, the first and third get PageIndex 0 and 1.
            foreach (var page in pages)
            {
                // ページ番号
                page.PageIndex = count;

                // ページを作成
                page.CreateViewTiles(pages);

                // 複製ページリスト
                DuplicatePages.Add(page);
                // Each page was given the whole sequence through CreateViewTiles, not just itself.
                // The counter advances only for pages actually added, so PageIndex stays equal to
                // the page's position in DuplicatePages.
                count++;
            }
        }

        /// <summary>
        /// ページの再構築
        /// </summary>
        private void UpdatePages()
        {
            // タイルレイアウト
            var tileLayout = Layout as TileLayout;
            // Without a TileLayout, including a null Layout, nothing is rebuilt, and Pages,
            // CurrentPage and PageCount keep their earlier values.
            if (null == tileLayout) return;

            // ページリスト
            var item = new ObservableCollection<PageViewModel>();

            // 連続印刷
            if (Founder.IsSerialPrint)
            {
                // 複製ページのリストをそのまま使う
                foreach (var page in DuplicatePages)
                    item.Add(page);
            }
            else
            {
                // 分割印刷
                var count = tileLayout.TileColumnCount * tileLayout.TileRowCount;
                // Split printing puts count duplicate pages on one sheet, so the sheet count is
                // the page count divided by count and rounded up. Example: 5 pages on a 2-column,
                // 2-row layout gives count 4 and Ceiling(5 / 4.0) = 2 sheets.
                var page = (int)System.Math.Ceiling(DuplicatePages.Count / (double)count);
                // Each sheet is represented by the first duplicate page of its group, at index
                // sheet * count. In the example above those are DuplicatePages[0] and
                // DuplicatePages[4]. The index stays below the page count because the sheet count
                // was rounded up from it.
                while (item.Count < page)
                    item.Add(DuplicatePages[item.Count * count]);
            }

            // ページ遷移
            Pages = item;
            // CurrentPage is null when the list is empty, as happens when no customer has a tile page.
            CurrentPage = Pages.Count == 0 ? null : Pages[0];
            // PageCount follows the newly assigned list: the number of duplicate pages when
            // printing serially, otherwise the number of sheets.
            PageCount = Pages.Count;
        }

        #endregion
    }
}
