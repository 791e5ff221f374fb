/*
 * Builds the editing view for several forms at once. Each FormBase in the model gets a
 * FormViewModel child, and the visible page list is built from those children in one of two ways,
 * chosen by the layout type. With a tile layout, each child's current tile page is numbered and
 * gathered into DuplicatePages, then shown in full for serial printing or as one page per sheet
 * group otherwise. With a section layout, every page of every child has its tables updated and is
 * listed in form order. Display-option changes are copied down to each child unless loading, and
 * the consumption-tax and without-tax flags also rebuild the pages.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Obtato.Seikyu.Presentation.FormEdit.DataEditor;
using Obtato.Seikyu.Model;

namespace Obtato.Seikyu.Presentation.FormEdit.Common
{
    /// <summary>
    /// Parent view model whose Forms list follows the FormBase items of Model. Only the tile path
    /// uses DuplicatePages; the section path reads each form's own Pages.
    /// </summary>
    public class MultiFormViewModel : MainContentViewModel
    {
        #region FIELDS
        // 帳票リスト
        private readonly ObservableCollection<FormViewModel> _forms = new ObservableCollection<FormViewModel>();
        // 複製ページリスト
        private readonly ObservableCollection<TilesViewModel> _duplicatePages = new ObservableCollection<TilesViewModel>();
        #endregion

        #region PROPERTIES
        /// <summary>
        /// 帳票リスト
        /// </summary>
        public ObservableCollection<FormViewModel> Forms { get { return _forms; } }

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

            // 帳票モデルを取得
            var items = Model as IEnumerable<FormBase>;
            // A model that is not a sequence of FormBase, null included, leaves Forms and Layout
            // unchanged.
            if (null == items) return;

            // Forms are created in model order. That order later decides both the PageIndex
            // numbering of tile pages and the order of section pages.
            foreach (var item in items)
            {
                // 帳票ビューモデルを作成
                var form = new FormViewModel();
                // InitializeChild runs before Model is assigned, so the child is prepared by its
                // parent before it receives its form.
                InitializeChild(form);

                // 帳票モデルを関連付ける
                form.Model = item;

                // 帳票ビューモデルを管理する
                Forms.Add(form);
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

            // 全帳票にレイアウトを設定
            foreach (var form in Forms)
                form.Layout = Layout;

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
            foreach (var form in Forms)
                form.IsCustomerCodeVisible = IsCustomerCodeVisible;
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
            foreach (var form in Forms)
                form.IsCustomerDepartmentVisible = IsCustomerDepartmentVisible;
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
            foreach (var form in Forms)
                form.IsCustomerPositionVisible = IsCustomerPositionVisible;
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
            foreach (var form in Forms)
                form.IsCustomerTitleVisible = IsCustomerTitleVisible;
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
            foreach (var form in Forms)
                form.IsCustomerTelVisible = IsCustomerTelVisible;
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
            foreach (var form in Forms)
                form.IsCustomerFaxVisible = IsCustomerFaxVisible;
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
            foreach (var form in Forms)
                form.IsProductCodeVisible = IsProductCodeVisible;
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
            foreach (var form in Forms)
                form.IsTaxTypeStringVisible = IsTaxTypeStringVisible;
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
            foreach (var form in Forms)
                form.IsPageIndexVisible = IsPageIndexVisible;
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
            foreach (var form in Forms)
                form.IsMailingHouseVisible = IsMailingHouseVisible;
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
            foreach (var form in Forms)
                form.IsConsumptionTaxVisible = IsConsumptionTaxVisible;

            // セクションレイアウトでは、空のページを作るかどうかに影響する
            UpdatePages();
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
            foreach (var form in Forms)
                form.IsTotalWithoutTaxVisible = IsTotalWithoutTaxVisible;

            // セクションレイアウトでは、空のページを作るかどうかに影響する
            UpdatePages();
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
            foreach (var form in Forms)
                form.IsRecieptIncludedTaxVisible = IsRecieptIncludedTaxVisible;
        }
        #endregion

        #region METHODS

        /// <summary>
        /// 複製ページの作成
        /// </summary>
        private void CreateDuplicatePages()
        {
            // 各帳票の印刷設定からページを取得
            var pages = Forms.Select(c => c.CurrentPage).OfType<TilesViewModel>();

            // 複製ページリスト
            DuplicatePages.Clear();

            // 順番にページを作る
            var count = 0;
            // pages is deferred, so every enumeration re-reads each form's CurrentPage. Forms
            // whose current page is null or not a TilesViewModel are skipped and take no index.
            // Example: four forms where only the first and last have tile pages give PageIndex 0
            // and 1.
            foreach (var page in pages)
            {
                // ページ番号
                page.PageIndex = count;

                // ページを作成
                page.CreateViewTiles(pages);

                // 複製ページリスト
                DuplicatePages.Add(page);
                // Each page received the full sequence in CreateViewTiles. Counting only the pages
                // actually added keeps PageIndex equal to the page's position in DuplicatePages.
                count++;
            }
        }

        /// <summary>
        /// ページの再構築
        /// </summary>
        private void UpdatePages()
        {
            // The rebuild path is chosen by the runtime type of Layout. A layout that is neither
            // TileLayout nor SectionLayout, or a null one, rebuilds nothing and leaves the current
            // Pages in place.
            if (Layout is TileLayout) UpdateTilePages();
            if (Layout is SectionLayout) UpdateSectionPages();
        }

        /// <summary>
        /// ページの再構築(タイル)
        /// </summary>
        private void UpdateTilePages()
        {
            // タイルレイアウト
            var tileLayout = Layout as TileLayout;
            // Repeats the type test made in UpdatePages, so this method also returns without
            // changes when called directly under another layout.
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
                // Split printing fits count duplicate pages on one sheet, so the sheet count is
                // rounded up. Example: 7 pages on a 3-column, 1-row layout gives count 3 and
                // Ceiling(7 / 3.0) = 3 sheets.
                var page = (int)System.Math.Ceiling(DuplicatePages.Count / (double)count);
                // Each sheet is listed by the first page of its group, at DuplicatePages[sheet *
                // count]. In the example these are indices 0, 3 and 6, all below the page count
                // because the sheet count was rounded up from it.
                while (item.Count < page)
                    item.Add(DuplicatePages[item.Count * count]);
            }

            // ページ遷移
            Pages = item;
            // As in the section version, CurrentPage is cleared when the list is empty.
            CurrentPage = Pages.Count == 0 ? null : Pages[0];
            // PageCount matches the new list: every duplicate page when printing serially,
            // otherwise one entry per sheet.
            PageCount = Pages.Count;
        }

        /// <summary>
        /// ページの再構築(セクション)
        /// </summary>
        private void UpdateSectionPages()
        {
            // セクションレイアウト
            var sectionLayout = Layout as SectionLayout;
            // Checked again here so the method returns without changes if it is called directly
            // under a non-section layout.
            if (null == sectionLayout) return;

            // ページリスト
            var item = new ObservableCollection<PageViewModel>();

            // 印刷設定からページを構築
            foreach (var form in Forms)
            {
                // The loop bound is form.PageCount rather than Pages.Count, so it relies on each
                // form keeping PageCount in step with its Pages list. A form with PageCount 0 adds
                // nothing.
                for (int i = 0; i < form.PageCount; i++)
                {
                    // テーブルの更新
                    ((FormSectionsViewModel)(object)form.Pages[i]).UpdateTables();
                    // The cast through object moves the type check to run time, so a form page
                    // that is not a FormSectionsViewModel throws InvalidCastException here. Pages
                    // are appended form by form. Example: forms with 2 and 1 pages yield three
                    // entries, with the first form's two pages first.
                    item.Add(form.Pages[i]);
                }
            }

            // ページ遷移
            Pages = item;
            // The first page of the first form that has any pages becomes current. With no pages
            // at all, CurrentPage becomes null.
            CurrentPage = Pages.Count == 0 ? null : Pages[0];
            // Unlike the tile path's sheet grouping, every section page is listed, so PageCount is
            // the sum of the forms' PageCount values.
            PageCount = Pages.Count;
        }

        #endregion
    }
}
