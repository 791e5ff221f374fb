/*
 * Builds, for each stored model kind (customers, products, forms, form history, form templates and
 * layout templates), the DAO that knows its pair of table names and the flat info row that goes
 * with each model. Every DAO passes its two table names to EntityStorageDaoBase and overrides
 * GetId and CreateInfo, which the base calls with a model. The customer, product and template DAOs
 * copy fields directly, while the form and form history DAOs hand the work to FormInfoBuilder.
 * Only the layout DAO reads the info table inside CreateInfo, using the DAO's own connection and
 * transaction, to choose a display order.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using Unity;
using Obtato.Seikyu.BizLogic.Data.DataSource.Cache;
using Obtato.Seikyu.Model;

namespace Obtato.Seikyu.BizLogic.Data.DataSource.DaoImpl
{
    public class CustomerDao : EntityStorageDaoBase<Customer, CustomerInfo>, ICustomerDao
    {
        /// <summary>
        /// Passes the storage table name and then the info table name to the base; the other DAOs
        /// in this file follow the same pattern with their own pair.
        /// </summary>
        public CustomerDao(SQLiteConnection con, SQLiteTransaction tran, bool supressError)
            : base(con, tran, supressError, "CustomerStorage", "CustomerInfo") { }

        protected override Guid GetId(Customer model)
        {
            return model.ID;
        }

        protected override CustomerInfo CreateInfo(Customer model)
        {
            // OrderNo is filled from FrecencyScore, so the order column of a customer info row
            // carries that score rather than a fixed position.
            return new CustomerInfo
            {
                ID = model.ID,
                CustomerCode = model.CustomerCode,
                CustomerName = model.CustomerName,
                Memo = model.Memo,
                OrderNo = model.FrecencyScore,
            };
        }
    }

    public class ProductDao : EntityStorageDaoBase<Product, ProductInfo>, IProductDao
    {
        public ProductDao(SQLiteConnection con, SQLiteTransaction tran, bool supressError)
            : base(con, tran, supressError, "ProductStorage", "ProductInfo") { }

        protected override Guid GetId(Product model)
        {
            return model.ID;
        }

        protected override ProductInfo CreateInfo(Product model)
        {
            // As for customers, OrderNo takes FrecencyScore; both unit prices and the tax type ID
            // are copied unchanged from the model.
            return new ProductInfo
            {
                ID = model.ID,
                ProductCode = model.ProductCode,
                ProductName = model.ProductName,
                EachWithTax = model.EachWithTax,
                EachWithoutTax = model.EachWithoutTax,
                TaxTypeID = model.TaxTypeID,
                Memo = model.Memo,
                OrderNo = model.FrecencyScore,
            };
        }
    }

    public class FormDao : EntityStorageDaoBase<FormBase, FormInfo>, IFormDao
    {
        public FormDao(SQLiteConnection con, SQLiteTransaction tran, bool supressError)
            : base(con, tran, supressError, "FormStorage", "FormInfo") { }

        protected override Guid GetId(FormBase model)
        {
            return model.ID;
        }

        protected override FormInfo CreateInfo(FormBase model)
        {
            // Passes this DAO's Connection and Transaction along with the model; every field of
            // the info row comes from FormInfoBuilder.CreateFormInfo.
            return FormInfoBuilder.CreateFormInfo(model, Connection, Transaction);
        }
    }

    public class FormHistoryDao : EntityStorageDaoBase<FormHistory, FormHistoryInfo>, IFormHistoryDao
    {
        public FormHistoryDao(SQLiteConnection con, SQLiteTransaction tran, bool supressError)
            : base(con, tran, supressError, "FormHistoryStorage", "FormHistoryInfo") { }

        protected override Guid GetId(FormHistory model)
        {
            return model.ID;
        }

        protected override FormHistoryInfo CreateInfo(FormHistory model)
        {
            // A history entry may have no Form: FormID then becomes Guid.Empty, and GetTotal(null)
            // returns null because neither cast matches, so Total is null too.
            var info = new FormHistoryInfo
            {
                ID = model.ID,
                FormID = model.Form == null ? Guid.Empty : model.Form.ID,
                Total = FormInfoBuilder.GetTotal(model.Form),
            };
            // The remaining form fields are copied only when a form is present; otherwise they
            // keep the defaults of FormHistoryInfo.
            if (model.Form != null)
            {
                info.FormType = model.Form.FormType;
                info.FormNo = model.Form.FormNo;
                info.FormDate = model.Form.FormDate;
                info.CustomerName = model.Form.CustomerName;
                info.DateUpdated = model.Form.DateUpdated;
            }
            return info;
        }
    }

    /// <summary>
    /// Uses the same FormBase model as FormDao but writes to the template tables, keeping only ID,
    /// type, name, update date and total in the info row.
    /// </summary>
    public class FormTemplateDao : EntityStorageDaoBase<FormBase, FormTemplateInfo>, IFormTemplateDao
    {
        public FormTemplateDao(SQLiteConnection con, SQLiteTransaction tran, bool supressError)
            : base(con, tran, supressError, "FormTemplateStorage", "FormTemplateInfo") { }

        protected override Guid GetId(FormBase model)
        {
            return model.ID;
        }

        protected override FormTemplateInfo CreateInfo(FormBase model)
        {
            return new FormTemplateInfo
            {
                ID = model.ID,
                FormType = model.FormType,
                FormName = model.FormName,
                DateUpdated = model.DateUpdated,
                Total = FormInfoBuilder.GetTotal(model),
            };
        }
    }

    public class LayoutTemplateDao : EntityStorageDaoBase<LayoutBase, LayoutTemplateInfo>, ILayoutTemplateDao
    {
        /// <summary>
        /// Unity fills the Cache property below through [Dependency] with the registration named
        /// LayoutTemplateCache when the container builds this object; an instance made with new
        /// keeps the property unset until it is assigned.
        /// </summary>
        public LayoutTemplateDao(SQLiteConnection con, SQLiteTransaction tran, bool supressError)
            : base(con, tran, supressError, "LayoutTemplateStorage", "LayoutTemplateInfo") { }

        /// <summary>
        /// レイアウトは名前付きのキャッシュ (読み込んだレイアウトを保持する) を使います。
        /// </summary>
        [Dependency("LayoutTemplateCache")]
        public override IKeyValueDataCache Cache { get; set; }

        protected override Guid GetId(LayoutBase model)
        {
            return model.ID;
        }

        /// <summary>
        /// 表示順は、新規なら最後、更新なら今の順を保ちます。
        /// </summary>
        protected override LayoutTemplateInfo CreateInfo(LayoutBase model)
        {
            // Reads every current LayoutTemplateInfo row with a null condition, on the DAO's own
            // connection and transaction, so rows written earlier in the same transaction take
            // part in the order calculation.
            var current = TableRowMapper.Select<LayoutTemplateInfo>("LayoutTemplateInfo", null, Connection, Transaction);
            // A row with the same ID means the layout already exists, and its OrderNo is reused.
            var same = current.FirstOrDefault(x => x.ID == model.ID);
            // Example: existing OrderNo values 1, 2 and 5 with a new ID give 6; an empty table
            // gives 1; an ID already present keeps its own number whatever the maximum is.
            return new LayoutTemplateInfo
            {
                ID = model.ID,
                LayoutName = model.LayoutName,
                FormType = model.FormType,
                ImageID = model.ImageID,
                UsuallyUse = model.UsuallyUse,
                CanChange = model.CanChange,
                Visibility = model.Visibility,
                Deleted = model.Deleted,
                LayoutModifiedDate = model.LayoutModifiedDate,
                OrderNo = same != null ? same.OrderNo : (current.Count == 0 ? 1 : current.Max(x => x.OrderNo) + 1),
            };
        }
    }

    /// <summary>
    /// 帳票から一覧用の情報を作ります。
    /// </summary>
    internal static class FormInfoBuilder
    {
        /// <summary>品名をつなげるときの区切り</summary>
        private const string ProductNameSeparator = "\n";

        /// <summary>
        /// Copies the header fields every form has, then adds fields by concrete type: billing
        /// forms add payment and tax amounts, receipts put their included tax into ConsumptionTax,
        /// and forms with items contribute their product names.
        /// </summary>
        public static FormInfo CreateFormInfo(FormBase model, SQLiteConnection con, SQLiteTransaction tran)
        {
            var info = new FormInfo
            {
                ID = model.ID,
                FormType = model.FormType,
                FormNo = model.FormNo,
                FormDate = model.FormDate,
                DateCreated = model.DateCreated,
                DateUpdated = model.DateUpdated,
                CustomerName = model.CustomerName,
                CustomerContactPerson = model.CustomerContactPerson,
                LayoutName = model.LayoutName,
                Memo = model.Memo,
                Printed = model.Printed,
                Total = GetTotal(model),
            };

            // Forms that are not FormBillingBase leave Paid, TotalWithoutTax, ConsumptionTax and
            // GensenZeigaku at the FormInfo defaults.
            var billing = model as FormBillingBase;
            if (billing != null)
            {
                info.Paid = billing.Paid;
                info.TotalWithoutTax = billing.TotalWithoutTax;
                info.ConsumptionTax = billing.ConsumptionTax;
                info.GensenZeigaku = billing.GensenZeigaku;
            }
            // This check runs after the billing block, so for a receipt ConsumptionTax ends up
            // holding RecieptIncludedTax.
            var receipt = model as FormRecipt;
            if (receipt != null)
            {
                info.ConsumptionTax = receipt.RecieptIncludedTax;
            }

            // Names are joined with ProductNameSeparator, and null or empty names are skipped:
            // items named "A", "" and "B" give "A" and "B" separated by a newline, and a form
            // without items gives an empty string.
            var items = GetItems(model).ToList();
            info.ProductName = string.Join(ProductNameSeparator, items.Where(x => !string.IsNullOrEmpty(x.ProductName)).Select(x => x.ProductName));
            // ReductionUseFlag は帳票一覧に出さない帳票の印 (一覧は立っている行を除く。列の既定は FALSE)。
            // 軽減税率の明細があっても普通の帳票なので立てない。立てる帳票はこの版にはない。
            return info;
        }

        /// <summary>
        /// 帳票の合計 (領収書は金額)
        /// </summary>
        public static decimal? GetTotal(FormBase model)
        {
            // Billing forms report Total and receipts report RecieptPrice; any other form type, or
            // a null model, yields null because both as casts fail.
            var billing = model as FormBillingBase;
            if (billing != null)
            {
                return billing.Total;
            }
            var receipt = model as FormRecipt;
            if (receipt != null)
            {
                return receipt.RecieptPrice;
            }
            return null;
        }

        private static IEnumerable<FormItemBase> GetItems(FormBase model)
        {
            // Only these two form types carry items. A null Items list counts as no items, and the
            // list that is found is returned as is, not copied.
            var quote = model as FormQuoteDeliveryInvoice;
            if (quote != null && quote.Items != null)
            {
                return quote.Items;
            }
            var detailed = model as FormDetailed;
            if (detailed != null && detailed.Items != null)
            {
                return detailed.Items;
            }
            return Enumerable.Empty<FormItemBase>();
        }
    }
}
