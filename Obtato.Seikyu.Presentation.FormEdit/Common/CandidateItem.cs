/*
 * Each CandidateItem is one input-completion candidate for a customer, a product or a general
 * input. Each constructor fills the display lines, sets InputCandidateType and builds
 * SelectItemCommand. The text is fixed when the item is built. The command runs only when the
 * candidate is chosen. It looks up the form and top option panel through the layout view model.
 * Customers and products are reloaded by ID through a DAO resolved from the Unity container. The
 * result goes into the form, and then the candidate tabs are removed. Product candidates also
 * price Text4 up front and may insert an item row before setting the product.
 */
namespace Obtato.Seikyu.Presentation.FormEdit.Common {
    using System;
    using System.Linq;
    using System.Windows.Input;
    using Unity;
    using Obtato.Seikyu.BizLogic.Data;
    using Obtato.Seikyu.BizLogic.Data.DataSource;
    using Obtato.Seikyu.BizLogic.Data.DataSourceUtlities;
    using Obtato.Seikyu.BizLogic.DI;
    using Obtato.Seikyu.Model;
    using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;
    using Obtato.Seikyu.Presentation.FormEdit.DataEditor;
    using Obtato.Seikyu.PresentationCore.Commands;

    /// <summary>
    /// 入力時に表示される候補一つ分のデータを提供する
    /// </summary>
    public class CandidateItem {
        /// <summary>
        /// 候補テキスト行1
        /// </summary>
        public string Text1 {
            get;
            private set;
        }

        /// <summary>
        /// 候補テキスト行2
        /// </summary>
        public string Text2 {
            get;
            private set;
        }

        /// <summary>
        /// 候補テキスト行3
        /// </summary>
        public string Text3 {
            get;
            private set;
        }

        /// <summary>
        /// 候補テキスト行4
        /// </summary>
        public string Text4 {
            get;
            private set;
        }

        /// <summary>
        /// 入力候補種別
        /// </summary>
        public CandidateType InputCandidateType {
            get;
            private set;

        }

        /// <summary>
        /// Only the product constructor assigns this, and it is read only while building Text4
        /// there.
        /// </summary>
        public ITaxRateTypeUtility TaxRateTypeUtility {
            get;
            set;
        }

        /// <summary>
        /// 選択する際の命令
        /// </summary>
        public ICommand SelectItemCommand {
            get;
            private set;
        }

        /// <summary>
        /// 製品上限単価値
        /// </summary>
        private static readonly decimal ProductMaxUnitPrice = 99999999.9999m;

        /// <summary>
        /// 得意先検索のための候補を作成する
        /// </summary>
        /// <param name="layoutVm">候補表示レイアウトコントロールVM</param>
        /// <param name="c">得意先情報</param>
        /// <param name="boldText">太文字を表示する文字</param>
        public CandidateItem(LayoutControlViewModel layoutVm, CustomerInfo c, string boldText) {
            // Customer candidates leave Text4 null.
            this.Text1 = c.CustomerCode;
            this.Text2 = c.CustomerName;
            this.Text3 = c.Memo;
            
            // Form, panel and DAO are resolved when the command executes, not when the candidate
            // is created.
            this.SelectItemCommand = new SimpleCommand<object, object>(
                (args) => {
                    var form = layoutVm.ParentContent as FormViewModel;
                    var fVm = layoutVm.Founder;
                    var topArea = fVm.TopOptionAreaViewModel as DataEditorOptionPanelViewModel;
                    var daoManager = UnitySingleton.Instance.Container.Resolve<IDaoManager>();
                    var customerDao = daoManager.GetDao<ICustomerDao>();


                    // If no customer with this ID exists any more, First throws
                    // InvalidOperationException and the form is left unchanged.
                    Customer customer = 
                        customerDao.GetQuery().Where(x => x.ID == c.ID).Take(1).AsEnumerable().First();
                    // The customer is applied before the candidate tabs are removed.
                    form.SetCustomer(customer);
                    //候補リストを除去する
                    topArea.RemoveCandidateTabs();
                }
            );
            this.InputCandidateType = CandidateType.InputCustomerCandidate;
        }

        /// <summary>
        /// 製品検索のための候補を作成する
        /// </summary>
        /// <param name="layoutVm">候補表示レイアウトコントロールVM</param>
        /// <param name="p">製品情報</param>
        /// <param name="boldText">太文字を表示する文字</param>
        /// <param name="taxRateTypeUtility">税率区分マスタユーティリティ</param>
        /// <param name="formTaxBaseDate">伝票税基準日</param>
        public CandidateItem(LayoutControlViewModel layoutVm, ProductInfo p, string boldText, ITaxRateTypeUtility taxRateTypeUtility, DateTime formTaxBaseDate) {
            this.Text1 = p.ProductCode;
            this.Text2 = p.ProductName;
            this.Text3 = p.Memo;

            this.TaxRateTypeUtility = taxRateTypeUtility;

            // These lookups run once here, and the command closure captures them.
            var form = layoutVm.ParentContent as FormViewModel;
            // The layout must sit in a table cell whose parent is an item row; a null itemRowData
            // means the row has no item yet.
            var itemRow = (layoutVm.Parent as TableCellViewModel).Parent as TableItemRowViewModel;
            var itemRowData = itemRow.Data as FormItemRowDataViewModel;
            //候補テキスト行4の消費税(小数計算一致チェックする)
            TaxCounting taxCountTemp = form.TaxCounting.Value;
            // Detailed forms use the row's own tax counting; an empty row falls back to
            // TaxExcluded.
            if (layoutVm.Founder.FormType == FormType.Detailed) {
                //明細書で税計算区分が異なる場合は、それも計算せねばならない
                taxCountTemp = itemRowData != null ? (itemRowData as FormDetailedItemRowDataViewModel).TaxCounting : TaxCounting.TaxExcluded;
            }
            // The row's tax base date takes precedence over the slip's date when a row exists.
            DateTime taxBaseDateTime = (itemRowData == null) ? formTaxBaseDate : itemRowData.TaxBaseDateTime;
            //抽出月が、単品 の場合（本体価格＋消費税＝税込単価）を優先表示する
            if (form.Rounding.Value == FractionHandling.None || form.Founder.FormType == FormType.Detailed) {
                this.Text4 = this.UnitPriceToDisplayString(ProductHelper.CalucDisplayPrice(
                    p, taxCountTemp, form.Founder.ConsumptionTaxFractionHandling, this.TaxRateTypeUtility.GetDefaultTaxRateType(taxBaseDateTime, p.TaxTypeID, true).TaxRate));
            } else {
                this.Text4 = this.UnitPriceToDisplayString(ProductHelper.CalucDisplayPrice(
                    p, taxCountTemp, form.Rounding.Value, this.TaxRateTypeUtility.GetDefaultTaxRateType(taxBaseDateTime, p.TaxTypeID, true).TaxRate));
            }

            // itemRowData is a captured variable shared with this constructor; the command assigns
            // it after inserting a row, so later runs skip the insert.
            this.SelectItemCommand = new SimpleCommand<object, object>(
                (args) => {
                    var fVm = layoutVm.Founder;
                    var topArea = fVm.TopOptionAreaViewModel as DataEditorOptionPanelViewModel;
                    var daoManager = UnitySingleton.Instance.Container.Resolve<IDaoManager>();
                    var productDao = daoManager.GetDao<IProductDao>();


                    Product product = 
                        productDao.GetQuery().Where(s => s.ID == p.ID).Take(1).AsEnumerable().First();

                    //明細がなければ追加する
                    if (itemRowData == null) {
                        //指定したインテックス（位置以降）に未入力行を追加する命令を起動する
                        //Index番号を連番で指定する(インデックス番号で、増やす数を指定してください）なので
                        if (form.CurrentPage.PageIndex > 0) {
                            // Turns the on-page row index into an absolute index by mutating
                            // itemRow.RowIndex in place.
                            TableRowCountArgs count = form.TableRowCount;
                            // Example with RestFormItemRowCount 0: FirstFormItemRowCount 10,
                            // PageIndex 1, RowIndex 3 gives 3 + 1*10 = 13.
                            if (count.RestFormItemRowCount == 0) {
                                //1ページしか有さない場合は、単純に加算して終わり
                                itemRow.RowIndex += form.CurrentPage.PageIndex * count.FirstFormItemRowCount;
                            } else {
                                //１ページ目＋残り明細 * ページ番号上なら上
                                //ページインデックスは０スタートなので、ページインデックスから-1した値を残り明細で掛けてさらに１ページ目の明細行も加算すればいい。
                                itemRow.RowIndex += count.FirstFormItemRowCount + (form.CurrentPage.PageIndex - 1) * count.RestFormItemRowCount;
                            }
                        }
                        //追加処理第二弾
                        form.InsertFormItemRowsCommand.Execute(new FormItemRowDataViewModel { DataIndex = itemRow.RowIndex });
                        // Re-read after the insert, on the assumption that the insert command
                        // filled itemRow.Data with a FormItemRowDataViewModel.
                        itemRowData = itemRow.Data as FormItemRowDataViewModel;
                    }
                    itemRowData.SetProduct(product);
                    // Rows are refreshed after the product is set so the other rows reflect the
                    // change.
                    form.RefreshItemRows(null);
                    //候補リストを除去する
                    topArea.RemoveCandidateTabs();
                }
            );
            this.InputCandidateType = CandidateType.InputProductCandidate;
        }

        /// <summary>
        /// 単価を表示文字列に変換する
        /// </summary>
        /// <param name="price">単価</param>
        /// <returns>単価を表示文字列</returns>
        private string UnitPriceToDisplayString(decimal? price) {
            // A null price shows as an empty string rather than 0.
            if (price == null) {
                return string.Empty;
            } else {
                // The cap is 99999999.9999. For example, 1234.5 becomes "1,234.5", formatted with
                // the current culture's separators and up to four decimals. Anything above the cap
                // shows as eight asterisks.
                if (price <= CandidateItem.ProductMaxUnitPrice) {
                    return string.Format("{0:#,##0.####}", price);
                } else {
                    return "********";
                }
            }
        }

        /// <summary>
        /// 汎用入力検索のための候補を作成する
        /// </summary>
        /// <param name="layoutVm">候補表示レイアウトコントロールVM</param>
        /// <param name="g">汎用入力情報</param>
        /// <param name="boldText">太文字を表示する文字</param>
        public CandidateItem(LayoutControlViewModel layoutVm, GeneralInput g, string boldText) {
            // Only the first line is filled for general input; Text2 to Text4 stay null.
            this.Text1 = g.Text;

            this.SelectItemCommand = new SimpleCommand<object, object>(
                (args) => {
                    var form = layoutVm.ParentContent as FormViewModel;
                    var fVm = layoutVm.Founder;
                    var topArea = fVm.TopOptionAreaViewModel as DataEditorOptionPanelViewModel;
                    // The layout control type tells the form which field the general input text is
                    // for.
                    form.SetGeneralInput(g, layoutVm.LayoutControlType);
                    //候補リストを除去する
                    topArea.RemoveCandidateTabs();
                }
            );
            this.InputCandidateType = CandidateType.InputGeneralCandidate;
        }
    }
}
