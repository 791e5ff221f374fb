/*
 * Turns the line items of earlier forms into one new detailed form and saves it. AddItemFromForm
 * is called once per source form, in order, with the same item list and the same tracking values.
 * It picks the invoice, detailed or receipt path by the form's runtime type, appends converted
 * rows, and may add tax and subtotal rows after them. The tracking values oldFormDate and
 * oldFormNo carry the last date and number written, so a date or number shows only where it
 * changes. CreateNewFormDetailed then totals the collected list with Kagamis, checks the range,
 * fills header data from settings and stores the form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obtato.Seikyu.Presentation.ViewModels;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.Model.Helpers;
using System.Collections.ObjectModel;

namespace Obtato.Seikyu.Presentation.FormList.DetailList {
    public partial class DetailListViewModel : ChildViewModelBase {

        #region Privateメソッド

        /// <summary>
        /// フォームを作成する
        /// </summary>
        private bool CreateNewFormDetailed(FormBase oldForm, List<FormDetailedItem> formItems, ref int createdFormNo, IDaoFactory factory, bool autoCalc, decimal zeikomiBaseGensenZeiGaku, decimal zeinukiBaseGensenZeiGaku)
        {
            // Stays 0 until a number is taken; createdFormNo is only written on success, so a
            // failed call leaves the caller's value unchanged.
            int newFormNo = 0;
            // 新しいフォームの作成
            var newForm = (Obtato.Seikyu.Model.Helpers.FormTypeHelper.CreateIForm(Model.FormType.Detailed, Guid.NewGuid()) as FormDetailed);
            newForm.Items = new ObservableCollection<FormDetailedItem>();
            // The standard detailed layout is loaded before any totals are worked out, so newForm
            // already carries it when GetGenzenZeigaku checks which controls are visible.
            newForm.Layout = detailListViewModelHelper.GetStandardLayout(FormType.Detailed, factory);
            newForm.LayoutID = newForm.Layout.ID;
            newForm.LayoutName = newForm.Layout.LayoutName;

            // Accumulates over every item through Calc, then hands its result to a Kagami through
            // CalcAfter; the header totals come only from that Kagami.
            Kagamis calc = new Kagamis();

            // The same item objects are added to the new form and kept in formItems, so a later
            // change to an item in formItems, such as the withholding price below, is seen through
            // newForm.Items as well.
            foreach (var fromitem in formItems)
            {
                newForm.Items.Add(fromitem);
            }

            // ※源泉徴収税額の自動計算
            if (autoCalc)
            {
                // Only the first BillGensen row gets the computed amount; if there is none,
                // nothing is added and autoCalc has no effect.
                var genzeiitem = formItems.AsEnumerable().FirstOrDefault(x => x.ItemType == ItemType.BillGensen);
                if (genzeiitem != null)
                {
                    genzeiitem.Price = GetGenzenZeigaku(newForm, zeikomiBaseGensenZeiGaku, zeinukiBaseGensenZeiGaku);
                }
            }

            // Runs after the withholding price is set, so the totals include the new amount;
            // moving it above the autoCalc block would total the old price.
            formItems.ForEach(calc.Calc);


            Kagami calc2 = new Kagami();
            // CalcAfter must come after every Calc call, because it turns the accumulated state
            // into the 合計金額, 今回買上 and other fields read below.
            calc.CalcAfter(calc2);

            //オーバーフローチェック
            if (calc2.合計金額 >= 1000000000 || calc2.合計金額 <= -1000000000
                || calc2.今回買上 >= 1000000000 || calc2.今回買上 <= -1000000000)
            {
                // The check allows only totals strictly between -1,000,000,000 and 1,000,000,000;
                // for example 999,999,999 passes and 1,000,000,000 fails. It runs before a form
                // number is taken, so a rejected form does not use up a number.
                ErrorCodes.Add(ErrorOnMakeingFormDetailed.Overflow);
                return false;
            }

            // Date and number come from the helper using the factory; the number is taken and
            // advanced in one call, so every call that reaches here uses up one number.
            newForm.FormDate = detailListViewModelHelper.GetFormDate(Logger, factory);
            newFormNo = detailListViewModelHelper.GetAndIncrementFormNumber(Logger, factory);
            newForm.FormNo = newFormNo;

            // Customer fields come from the first argument, so the customer shown is that of
            // oldForm, not of each source form.
            CopyCostomerInfo(oldForm, newForm);

            // 設定情報から取り出す項目
            var setting = factory.GetDao<ISettingDao>().GetQuery().AsEnumerable().Take(1).First();

            // 設定情報を取得
            if (setting != null)
            {
                // Sender and bank account fields are copied from the first settings record; when
                // none is returned these stay at their defaults.
                newForm.BusinessName = setting.UserInfo.BusinessName;
                newForm.OwnZip = setting.UserInfo.Zip;
                newForm.OwnAddress1 = setting.UserInfo.Address1;
                newForm.OwnAddress2 = setting.UserInfo.Address2;
                newForm.OwnTel = setting.UserInfo.Tel;
                newForm.OwnFax = setting.UserInfo.Fax;
                newForm.BusinessNumber = setting.UserInfo.BusinessNumber;
                newForm.BankName = setting.AccountInfo.BankName;
                newForm.BankKana = setting.AccountInfo.BankKana;
                newForm.BankCode = setting.AccountInfo.BankCode;
                newForm.BranchName = setting.AccountInfo.BranchName;
                newForm.BranchKana = setting.AccountInfo.BranchKana;
                newForm.BranchCode = setting.AccountInfo.BranchCode;
                newForm.AccountType = setting.AccountInfo.AccountType;
                newForm.AccountNumber = setting.AccountInfo.AccountNumber;
                newForm.AccountName = setting.AccountInfo.AccountName;
                newForm.AccountKana = setting.AccountInfo.AccountKana;
            }

            // Every header amount is taken from calc2 rather than summed here, so header and rows
            // agree with the Kagamis result.
            newForm.Total = calc2.合計金額;
            newForm.ThisBuy = calc2.今回買上;

            newForm.ConsumptionTax = calc2.消費税額;
            newForm.GensenZeigaku = calc2.徴収税額;
            newForm.TotalWithoutTax = calc2.税抜金額;
            // The previous total is cleared on purpose, and the new form starts as unpaid.
            newForm.PrevTotal = null;
            newForm.PaidMoney = calc2.御入金額;
            newForm.CarryOver = calc2.繰越金額;
            newForm.ThisTotal = calc2.今回請求;

            newForm.Paid = false;
            // One DateTime.Now value feeds both fields, so created and updated times are equal on
            // a new form.
            newForm.DateUpdated = newForm.DateCreated = DateTime.Now;
            // Saving happens last, after all fields are set; createdFormNo is assigned only after
            // this call returns.
            FormBaseUtility.CreateForm(newForm, factory);
            createdFormNo = newFormNo;

            return true;
        }

        /// <summary>
        /// Picks one of the two precomputed amounts: the tax-included base when either the
        /// consumption tax control or the pre-tax total control is hidden, and the tax-excluded
        /// base only when both are visible.
        /// </summary>
        private decimal GetGenzenZeigaku(FormDetailed formDetailed, decimal zeikomiBaseGensenZeiGaku, decimal zeinukiBaseGensenZeiGaku)
        {
            // ※消費税、税抜金額のいずれかが非表示のときは税込基準の税額を使う
            if (FormBaseHelper.IsConsumptionTaxControlVisible(formDetailed) == false || FormBaseHelper.IsTotalWithoutTaxControlVisible(formDetailed) == false)
            {
                return zeikomiBaseGensenZeiGaku;
            }
            else
            {
                return zeinukiBaseGensenZeiGaku;
            }
        }

        /// <summary>
        /// 作成済みのフォーム（Form型）から、単価（商品単価）の入っているアイテムを抜き出す
        /// </summary>
        /// <param name="formItems"></param>
        /// <param name="form"></param>
        /// <param name="oldFormDate"></param>
        /// <param name="oldFormNo"></param>
        /// <param name="isExistExTax"></param>
        private void AddItemFromForm(List<FormDetailedItem> formItems, FormBase form, ref DateTime? oldFormDate, ref int? oldFormNo, ref bool isExistExTax)
        {

            // Each Add method returns false when the cast fails, so the first matching type wins;
            // a form that is neither invoice nor detailed falls through to the receipt path, which
            // ignores any other type.
            if (AddItemInvoice(formItems, form, ref oldFormDate, ref oldFormNo, ref isExistExTax)) { return; }     // 請求書の場合
            if (AddItemFromDetailed(formItems, form, ref oldFormDate, ref oldFormNo)) { return; }                  // 明細書の場合
            // The tracking values go by value here, and the receipt path only reads them, so they
            // stay as they were for the next source form.
            AddItemFromRecipt(formItems, form, oldFormDate, oldFormNo);                                            // 領収書の場合

        }

        /// <summary>
        /// 請求書から取込み
        /// </summary>
        /// <param name="formItems"></param>
        /// <param name="form"></param>
        /// <param name="oldFormDate"></param>
        /// <param name="oldFormNo"></param>
        /// <param name="isExistExTax"></param>
        /// <returns></returns>
        private bool AddItemInvoice(List<FormDetailedItem> formItems, FormBase form, ref DateTime? oldFormDate, ref int? oldFormNo, ref bool isExistExTax)
        {
            // Invoices, quotes and deliveries share this type; anything else is left to the next
            // path.
            var formInvoice = form as FormQuoteDeliveryInvoice;
            if (formInvoice == null) { return false; }

            // priceSum totals product and tax rows of this invoice only and becomes the subtotal
            // row's price.
            decimal priceSum = 0;
            bool HasValidItem = false;
            // ※消費税別記載での外税対象品目が1件も無かったどうかを記録しておくフラグ
            bool isExistTaxItem = false;

            // Rows are converted first, because DispatchTaxCounting needs HasValidItem and
            // isExistTaxItem from this pass to choose which tax row to add.
            ConvertItemFromInvoice(formItems, formInvoice, ref oldFormDate, ref oldFormNo, ref priceSum, ref isExistTaxItem, ref HasValidItem);
            // May append one tax row after the converted rows and, for tax-excluded invoices, add
            // the tax to priceSum, so the subtotal added below counts it.
            DispatchTaxCounting(formItems, ref isExistExTax, formInvoice, ref priceSum, HasValidItem, isExistTaxItem);

            // The subtotal row is added only when totals are shown and at least one product or tax
            // row was found; an invoice with only notes or deposits gets none.
            if (ShowFormTotal == true)
            {
                if (HasValidItem)
                {
                    AddItemSum(formItems, priceSum);
                }
            }

            return true;
        }

        /// <summary>
        /// 税抜きの分岐処理
        /// </summary>
        /// <param name="formItems"></param>
        /// <param name="isExistExTax"></param>
        /// <param name="formInvoice"></param>
        /// <param name="priceSum"></param>
        /// <param name="HasValidItem"></param>
        /// <param name="isExistTaxItem"></param>
        private void DispatchTaxCounting(List<FormDetailedItem> formItems, ref bool isExistExTax, FormQuoteDeliveryInvoice formInvoice, ref decimal priceSum, bool HasValidItem, bool isExistTaxItem)
        {
            // Adds at most one tax row per invoice, taking the amount from the invoice header
            // rather than summing its rows.
            switch (formInvoice.TaxCounting)
            {
                // A tax-included invoice gets an "内消費税" row; its amount is not added to priceSum,
                // since the product prices already hold it.
                case TaxCounting.TaxIncluded:
                    // 消費税が内税のとき
                    // 消費税を計算するかどうかの判断を行うトリガー
                    if (HasValidItem == true)
                    {
                        AddItemTaxIncluded(formItems, formInvoice.ConsumptionTax);
                        // ※請求書の源泉徴収税額は合計金額、今回買上には算入しないので、ここでは行わない。
                    }
                    break;
                // A tax-excluded invoice gets an "外消費税" row only when its rows held no BillTax
                // item; if one was copied already, another row would count the tax twice.
                case TaxCounting.TaxExcluded:
                    // 消費税が外税のとき
                    // 消費税を計算するかどうかの判断を行うトリガー
                    if (HasValidItem == true && isExistTaxItem == false)
                    {
                        AddItemTaxExcluded(formItems, formInvoice.ConsumptionTax);
                        // A null header tax counts as 0 here, while the row added above keeps the
                        // null price. Example: products 1,000 and 2,000, header tax 300, priceSum
                        // becomes 3,300.
                        priceSum += formInvoice.ConsumptionTax.GetValueOrDefault(0);
                        // ※請求書の源泉徴収税額は合計金額、今回買上には算入しないので、ここでは行わない。
                    }
                    break;
                // Per-item tax adds no row here; the caller's isExistExTax flag is set so later
                // steps know such tax was present, and it is never reset to false.
                case TaxCounting.DontAlwaysFractionCalculate:              // 品目ごと
                    if (HasValidItem == true)
                    {
                        // 有効な品目があったならば、isExistExTax をtrueにする
                        isExistExTax = true;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 明細書からの取込み
        /// </summary>
        /// <param name="formItems"></param>
        /// <param name="item"></param>
        /// <param name="oldFormDate"></param>
        /// <param name="oldFormNo"></param>
        /// <returns></returns>
        private bool AddItemFromDetailed(List<FormDetailedItem> formItems, FormBase item, ref DateTime? oldFormDate, ref int? oldFormNo)
        {
            // Rows of a detailed form are copied nearly as they are, with dates and numbers
            // thinned out and a running balance kept for the subtotal.
            var formDetailed = item as FormDetailed;
            if (formDetailed != null)
            {
                decimal priceSum = 0;
                bool HasValidItem = false;

                // Unlike the invoice path, deposits and withholding rows are carried over, and
                // they reduce the subtotal.
                CopyItemFromDetailed(formItems, formDetailed, ref oldFormDate, ref oldFormNo, ref priceSum, ref HasValidItem);

                if (ShowFormTotal == true)
                {
                    if (HasValidItem)
                    {
                        AddItemSum(formItems, priceSum);
                    }
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// 領収書からの取込み
        /// </summary>
        /// <param name="formItems"></param>
        /// <param name="item"></param>
        /// <param name="oldFormDate"></param>
        /// <param name="oldFormNo"></param>
        private void AddItemFromRecipt(List<FormDetailedItem> formItems, FormBase item, DateTime? oldFormDate, int? oldFormNo)
        {
            // Any type other than a receipt ends here with nothing added.
            var formRecipt = item as FormRecipt;
            if (formRecipt != null)
            {
                // 入金金額欄
                AddItemFromRecipt(formItems, formRecipt, oldFormDate, oldFormNo);
            }
        }

        /// <summary>
        /// 請求書からいただく
        /// </summary>
        /// <param name="formItems"></param>
        /// <param name="formInvoice"></param>
        /// <param name="oldFormDate"></param>
        /// <param name="oldFormNo"></param>
        /// <param name="sum"></param>
        /// <param name="isExistTaxItem"></param>
        /// <param name="HasValidItem"></param>
        private void ConvertItemFromInvoice(List<FormDetailedItem> formItems, FormQuoteDeliveryInvoice formInvoice, ref DateTime? oldFormDate, ref int? oldFormNo, ref decimal sum, ref bool isExistTaxItem, ref bool HasValidItem)
        {
            // Rows are processed in their order on the invoice, so the date and number land on the
            // first converted row.
            foreach (var item in formInvoice.Items)
            {
                // Blank rows and withholding rows are dropped; withholding on an invoice is not
                // carried into the new form.
                switch (item.ItemType)
                {
                    case ItemType.Product:        // 品目
                    case ItemType.BillTax:      // 消費税
                    case ItemType.摘要:      // 備考項目
                    case ItemType.Deposit:      // 入金

                        // Runs first for each converted row, so the date and number checks see the
                        // value left by the row before.
                        var detailedItem = ConvertItemFromInvoice_SetupDetailData(formInvoice, ref oldFormDate, ref oldFormNo, item);

                        // 消費税項目への｢消費税の税抜き｣の設定
                        detailedItem.TaxCounting = ConvertItemFromInvoice_DispatchTaxCounting(formInvoice, item);

                        // Once a tax-excluded BillTax row is seen the flag stays true for the rest
                        // of this invoice.
                        if (!isExistTaxItem)
                        {
                            isExistTaxItem = ConvertItemFromInvoice_ValidExistTaxItem(formInvoice, item);
                        }
                        // Only product and tax rows add to the sum; notes and deposits are copied
                        // but do not change it.
                        ConvertItemFromInvoice_Calc(ref sum, ref HasValidItem, item, detailedItem);

                        formItems.Add(detailedItem);
                        break;
                    case ItemType.Unspecified:        // 空行
                        break;
                    case ItemType.BillGensen:   // 源泉徴収税
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// 詳細データのセットアップ
        /// </summary>
        /// <param name="formInvoice"></param>
        /// <param name="oldFormDate"></param>
        /// <param name="oldFormNo"></param>
        /// <param name="formItem"></param>
        /// <returns></returns>
        private static FormDetailedItem ConvertItemFromInvoice_SetupDetailData(FormQuoteDeliveryInvoice formInvoice, ref DateTime? oldFormDate, ref int? oldFormNo, FormItem formItem)
        {
            // Builds a fresh item and copies fields one by one, so TaxCounting is left for the
            // caller to set.
            var detailedItem = new FormDetailedItem();

            // Both checks return the updated tracking value, which goes back through the ref
            // parameters, so later rows and later source forms compare against it.
            oldFormDate = ConvertItemFromInvoice_SetFormDate(formInvoice, oldFormDate, detailedItem);
            oldFormNo = ConvertItemFromInvoice_SetFormNo(formInvoice, oldFormNo, detailedItem);

            detailedItem.ProductCode = formItem.ProductCode;
            detailedItem.ProductName = formItem.ProductName;
            detailedItem.Unit = formItem.Unit;
            detailedItem.Each = formItem.Each;
            detailedItem.Quantity = formItem.Quantity;
            detailedItem.Price = formItem.Price;
            detailedItem.Note = formItem.Note;
            detailedItem.ItemType = formItem.ItemType;
            detailedItem.TaxRateTypeID = formItem.TaxRateTypeID;


            return detailedItem;
        }

        /// <summary>
        /// formInvoice.FormDateがoldFormDateと異なっている場合はdetailedItemにformInvoice.FormDateをセットし、それを返す。
        /// 同一である場合はoldFormDateをそのまま返す。
        /// </summary>
        /// <param name="formInvoice"></param>
        /// <param name="oldFormDate"></param>
        /// <param name="detailedItem"></param>
        /// <returns></returns>
        private static DateTime? ConvertItemFromInvoice_SetFormDate(FormQuoteDeliveryInvoice formInvoice, DateTime? oldFormDate, FormDetailedItem detailedItem)
        {
            // The date is written only when it differs from the last one written. Example: one
            // invoice with three rows sets the date on the first row only, and the next two keep
            // their default.
            if (oldFormDate != formInvoice.FormDate)
            {
                oldFormDate = formInvoice.FormDate;
                detailedItem.FormDate = formInvoice.FormDate;
            }

            return oldFormDate;
        }

        /// <summary>
        /// 後続の工程で使うので値を格納しておく。
        /// </summary>
        /// <param name="formInvoice"></param>
        /// <param name="oldFormNo"></param>
        /// <param name="detailedItem"></param>
        /// <returns></returns>
        private static int? ConvertItemFromInvoice_SetFormNo(FormQuoteDeliveryInvoice formInvoice, int? oldFormNo, FormDetailedItem detailedItem)
        {
            // Same rule as the date: the number is set on the first row of each run with an
            // unchanged number.
            if (oldFormNo != formInvoice.FormNo)
            {
                oldFormNo = formInvoice.FormNo;
                detailedItem.FormNo = formInvoice.FormNo;
            }
            return oldFormNo;
        }

        /// <summary>
        /// 消費税の外税・内税の設定は伝票種別、項目ごとで異なる。ここで出力用の区分を決める
        /// </summary>
        /// <param name="formInvoice"></param>
        /// <param name="formItem"></param>
        /// <returns></returns>
        private static TaxCounting ConvertItemFromInvoice_DispatchTaxCounting(FormQuoteDeliveryInvoice formInvoice, FormItem formItem)
        {
            // The result becomes the row's TaxCounting, which later decides whether the row counts
            // in detailed-form subtotals.
            if (formItem.ItemType == ItemType.Product)
            {
                // 品目は請求書の消費税区分をそのまま使う
                return formInvoice.TaxCounting;
            }
            else if (formItem.ItemType == ItemType.BillTax)
            {
                // 消費税欄は、品目ごとのときは外税、それ以外は請求書の消費税区分
                if (formInvoice.TaxCounting == TaxCounting.DontAlwaysFractionCalculate)
                {
                    // Per-item tax rows are marked tax-excluded so they are counted as separate
                    // tax rather than as included tax.
                    return TaxCounting.TaxExcluded;
                }
                else
                {
                    return formInvoice.TaxCounting;
                }
            }

            // それ以外は対象外
            return TaxCounting.NotApplicable;
        }

        /// <summary>
        /// 消費税外税があったかどうかをみて合計搭載するときにそれを反映させるための
        /// </summary>
        /// <param name="formInvoice"></param>
        /// <param name="formItem"></param>
        /// <returns></returns>
        private static bool ConvertItemFromInvoice_ValidExistTaxItem(FormQuoteDeliveryInvoice formInvoice, FormItem formItem)
        {
            // TaxCounting.TaxExcludedの判定は消費税タイプの項目のときのみ判定しているの注意
            if (formItem.ItemType == ItemType.BillTax && formInvoice.TaxCounting == TaxCounting.TaxExcluded)
            {
                // 消費税別記載での外税対象品目を1件発見したのでフラグを立てる
                return true;
            }
            // Only a BillTax row on a tax-excluded invoice counts; a product row or any other tax
            // mode returns false.
            return false;
        }

        /// <summary>
        /// 小計の計算と有効アイテムの判定
        /// </summary>
        /// <param name="sum"></param>
        /// <param name="HasValidItem"></param>
        /// <param name="formItem"></param>
        /// <param name="detailedItem"></param>
        private static void ConvertItemFromInvoice_Calc(ref decimal sum, ref bool HasValidItem, FormItem formItem, FormDetailedItem detailedItem)
        {
            // A null price counts as 0 but still marks the row valid. Example: product 500 with
            // null price, tax 50, sum goes up by 50 and HasValidItem becomes true.
            if (formItem.ItemType == ItemType.Product || formItem.ItemType == ItemType.BillTax)
            {
                sum += detailedItem.Price ?? 0;
                // 有効(品目か消費税の入っていること)なアイテムがある場合は小計の項目を追加する、
                // なので、ここでフラグを立てておく
                HasValidItem = true;
            }
        }

        /// <summary>
        /// 作成済みのFormDetailedから、フォームに必要な情報だけを展開する
        /// </summary>
        /// <param name="formItems"></param>
        /// <param name="formDetailed"></param>
        /// <param name="oldFormDate"></param>
        /// <param name="oldFormNo"></param>
        /// <param name="sum"></param>
        /// <param name="hasValidItem"></param>
        private void CopyItemFromDetailed(List<FormDetailedItem> formItems, FormDetailed formDetailed, ref DateTime? oldFormDate, ref int? oldFormNo, ref decimal sum, ref bool hasValidItem)
        {
            // Blank rows are skipped and any type not listed falls out of the switch, so subtotal
            // rows on the source form are not copied.
            foreach (var formItem in formDetailed.Items)
            {
                switch (formItem.ItemType)
                {
                    // 有効項目 
                    case ItemType.Product:            // 商品品目
                    case ItemType.BillTax:          // 消費税
                    case ItemType.摘要:          // 備考項目
                    case ItemType.Deposit:          // 入金
                    case ItemType.BillGensen:       // 源泉徴収税
                        {
                            FormDetailedItem detailedItem = new FormDetailedItem();
                            // The deep copy gives the new form its own item, so clearing date or
                            // number below does not touch the source form.
                            detailedItem = DeepCopyHelper.DeepCopy<FormDetailedItem>(formItem);
                            // Unlike the invoice path, the copied date is kept when it changed and
                            // cleared to null when it repeats the last one.
                            oldFormDate = CopyItemFromDetailed_SetFormDate(oldFormDate, detailedItem);
                            oldFormNo = CopyItemFromDetailed_SetFormNumber(oldFormNo, detailedItem);
                            // The sum uses the source item's type and tax mode but the copy's
                            // price; both hold the same values at this point.
                            sum = CopyItemFromDetailed_Calc(sum, formItem, detailedItem);

                            // Once any non-note row is seen the flag stays true, so a form with
                            // only note rows gets no subtotal.
                            if (!hasValidItem)
                            {
                                hasValidItem = CopyItemFromDetailed_GetValid(formItem);
                            }
                            formItems.Add(detailedItem);
                            break;
                        }
                    // 無効項目
                    case ItemType.Unspecified:            // 空行
                        break;
                }
            }
        }

        /// <summary>
        /// 伝票日付の設定
        /// </summary>
        /// <param name="oldFormDate"></param>
        /// <param name="detailedItem"></param>
        /// <returns></returns>
        private static DateTime? CopyItemFromDetailed_SetFormDate(DateTime? oldFormDate, FormDetailedItem detailedItem)
        {
            // A row whose date matches the last one has its date cleared, so a run of rows with
            // the same date shows it once.
            if (oldFormDate != detailedItem.FormDate)
            {
                oldFormDate = detailedItem.FormDate;
            }
            else
            {
                // Clearing here also covers rows already null, which keeps the tracked date
                // unchanged.
                detailedItem.FormDate = null;
            }
            return oldFormDate;
        }

        /// <summary>
        /// 伝票番号の設定
        /// </summary>
        /// <param name="oldFormNo"></param>
        /// <param name="detailedItem"></param>
        /// <returns></returns>
        private static int? CopyItemFromDetailed_SetFormNumber(int? oldFormNo, FormDetailedItem detailedItem)
        {
            // Same thinning as the date, applied to the form number.
            if (oldFormNo != detailedItem.FormNo)
            {
                oldFormNo = detailedItem.FormNo;
            }
            else
            {
                detailedItem.FormNo = null;
            }
            return oldFormNo;
        }

        /// <summary>
        /// 小計の計算
        /// </summary>
        /// <param name="sum"></param>
        /// <param name="formItem"></param>
        /// <param name="detailedItem"></param>
        /// <returns></returns>
        private static decimal CopyItemFromDetailed_Calc(decimal sum, FormDetailedItem formItem, FormDetailedItem detailedItem)
        {
            // Products and tax-excluded tax rows raise the sum; tax-included rows and notes leave
            // it alone. Example: product 1,000, tax-excluded tax 100, deposit 300, withholding 50
            // gives 750.
            if (formItem.ItemType == ItemType.Product
                || (formItem.ItemType == ItemType.BillTax && formItem.TaxCounting == TaxCounting.TaxExcluded))
            {
                sum += detailedItem.Price ?? 0;
            }
            else if (formItem.ItemType == ItemType.Deposit
                || formItem.ItemType == ItemType.BillGensen)
            {
                // Deposits and withholding are taken off the running sum, so the subtotal is the
                // balance of this form.
                sum -= detailedItem.Price ?? 0;
            }
            return sum;
        }

        /// <summary>
        /// hasValidItemの設定
        /// </summary>
        /// <param name="formItem"></param>
        /// <returns></returns>
        private static bool CopyItemFromDetailed_GetValid(FormDetailedItem formItem)
        {
            // Only called for Product, BillTax, 摘要, Deposit or BillGensen rows, so every type but
            // 摘要 returns true.
            bool hasValidItem = false;
            // 備考以外の項目があれば有効とする
            if (formItem.ItemType != ItemType.摘要)
            {
                hasValidItem = true;
            }
            return hasValidItem;
        }

        /// <summary>
        /// 領収書の時だけこちらにきます。
        /// </summary>
        /// <param name="formItems"></param>
        /// <param name="formRecipt"></param>
        /// <param name="oldFormDate"></param>
        /// <param name="oldFormNo"></param>
        private void AddItemFromRecipt(List<FormDetailedItem> formItems, FormRecipt formRecipt, DateTime? oldFormDate, int? oldFormNo)
        {
            // A receipt yields a single deposit row carrying the receipt amount.
            var detailedItem = new FormDetailedItem(); ;

            // Date and number are set only when they differ from the tracked values; the tracked
            // values are not updated here.
            if (formRecipt.FormDate != oldFormDate)
            {
                detailedItem.FormDate = formRecipt.FormDate;
            }

            if (formRecipt.FormNo != oldFormNo)
            {
                detailedItem.FormNo = formRecipt.FormNo;
            }

            detailedItem.ProductName = "入金額";
            detailedItem.Price = formRecipt.RecieptPrice;
            detailedItem.ItemType = ItemType.Deposit;
            // Marked not applicable with an empty tax-rate ID, so the row takes no part in tax
            // totals.
            detailedItem.TaxCounting = TaxCounting.NotApplicable;
            detailedItem.TaxRateTypeID = Guid.Empty;
            formItems.Add(detailedItem);
        }

        /// <summary>
        /// 内消費税項目の追加
        /// </summary>
        /// <param name="formItems"></param>
        /// <param name="tax"></param>
        private void AddItemTaxIncluded(List<FormDetailedItem> formItems, decimal? tax)
        {
            // The amount may be null when the invoice has no tax; the row is still added.
            var detailedItem = new FormDetailedItem();

            detailedItem.ProductName = "内消費税";
            detailedItem.Price = tax;
            detailedItem.ItemType = ItemType.BillTax;
            detailedItem.TaxCounting = TaxCounting.TaxIncluded;
            detailedItem.TaxRateTypeID = Guid.Empty;
            formItems.Add(detailedItem);
        }

        /// <summary>
        /// 外消費税項目の追加
        /// </summary>
        /// <param name="formItems"></param>
        /// <param name="tax"></param>
        private void AddItemTaxExcluded(List<FormDetailedItem> formItems, decimal? tax)
        {
            // Marked tax-excluded, so detailed-form subtotals count this row in
            // CopyItemFromDetailed_Calc.
            var detailedItem = new FormDetailedItem();

            detailedItem.ProductName = "外消費税";
            detailedItem.Price = tax;
            detailedItem.ItemType = ItemType.BillTax;
            detailedItem.TaxCounting = TaxCounting.TaxExcluded;                 
            detailedItem.TaxRateTypeID = Guid.Empty;

            formItems.Add(detailedItem);
        }

        /// <summary>
        /// 源泉徴収項目の追加
        /// </summary>
        /// <param name="formItems"></param>
        /// <param name="tax"></param>
        private void AddItemTaxGensen(List<FormDetailedItem> formItems, decimal? tax = null)
        {
            // The price defaults to null, which leaves room for the amount to be set later, as
            // CreateNewFormDetailed does for the first BillGensen row.
            var detailedItem = new FormDetailedItem();

            detailedItem.ProductName = "源泉徴収税額";
            detailedItem.Price = tax;
            detailedItem.ItemType = ItemType.BillGensen;
            detailedItem.TaxCounting = TaxCounting.NotApplicable;
            detailedItem.TaxRateTypeID = Guid.Empty;
            formItems.Add(detailedItem);
        }

        /// <summary>
        /// 小計項目の追加
        /// </summary>
        /// <param name="formItems"></param>
        /// <param name="amount"></param>
        private void AddItemSum(List<FormDetailedItem> formItems, decimal amount)
        {
            // Marked not applicable and given the 小計 type, so the detailed-form copy skips it and
            // it is never summed twice.
            var detailedItem = new FormDetailedItem();

            detailedItem.ProductName = "小計";
            detailedItem.Price = amount;
            detailedItem.ItemType = ItemType.小計;
            detailedItem.TaxCounting = TaxCounting.NotApplicable;
            detailedItem.TaxRateTypeID = Guid.Empty;
            formItems.Add(detailedItem);
        }

        /// <summary>
        /// 総合計項目の追加
        /// </summary>
        /// <param name="formItems"></param>
        /// <param name="totalAmount"></param>
        /// <param name="taxRate"></param>
        /// <param name="reductionType"></param>
        private void AddItemTotalAmount(List<FormDetailedItem> formItems, decimal totalAmount, decimal? taxRate, decimal reductionType)
        {
            var detailedItem = new FormDetailedItem();

            // taxRate must not be null, because .Value on an empty nullable throws
            // InvalidOperationException before the row is built.
            detailedItem.ProductName = MakeTotalPriceText(taxRate.Value, reductionType);
            detailedItem.Price = totalAmount;
            detailedItem.ItemType = ItemType.税抜き合計額;
            detailedItem.TaxCounting = Model.TaxCounting.NotApplicable;
            detailedItem.TaxRateTypeID = Guid.Empty;

            formItems.Add(detailedItem);
        }
        #endregion
    }
}
