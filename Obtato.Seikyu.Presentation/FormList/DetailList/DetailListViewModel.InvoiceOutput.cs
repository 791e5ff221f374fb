/*
 * Exports the selected forms to an external invoice-printing module, and also holds helpers for
 * the list view. The invoice command reloads each selected form by ID and maps its customer fields
 * into recipient entries. It takes the sender from the first settings row and writes both into an
 * XML address-book temp file. It then prepares a second XML temp file for invoice settings and
 * passes both paths to the resolved address service, deleting the temp files on the later failure
 * paths and at the end. The nested Kagami and Kagamis classes sort detail items into four total
 * buckets and combine them into one summary, and OnCondition6 deletes the selected forms through a
 * supplied factory.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Infragistics.Controls.Grids;
using Obtato.Seikyu.BizLogic.Data;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.BizLogic.Data.DataSourceUtlities;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.FormList.Common;
using Obtato.Seikyu.Presentation.FormList.DetailPanel;
using Obtato.Seikyu.Presentation.Properties;
using Obtato.Seikyu.Presentation.ViewModels;
using System.Windows;
using Unity;

namespace Obtato.Seikyu.Presentation.FormList.DetailList
{
	public partial class DetailListViewModel : ChildViewModelBase
	{
        /// <summary>
        /// DAO manager used to reload the selected forms; the sender settings below are read
        /// through a separate IDaoManager resolved from the Unity container instead.
        /// </summary>
        public IDaoManager Context { get; set; }
        /// <summary>
        /// Set by Unity property injection when this view model is built through the container;
        /// OnCondition6 uses it to delete forms.
        /// </summary>
        [Dependency]
        public IFormBaseUtility FormBaseUtility { get; set; }

        /// <summary>
        /// Read by both the invoice command and OnCondition6 without a null check, so it must be
        /// assigned before either runs.
        /// </summary>
        public ObservableCollection<FormListItemViewModel> SelectedItemCollection { get; set; }

        /// <summary>
        /// 送り状の書き出しボタンのコマンドです
        /// </summary>
        /// <param name="sender"></param>
        private void OnInvoiceOutputCommand(object sender)
        {
            // An empty selection returns before any logging, database access or file creation.
            if (SelectedItemCollection.Count <= 0) return;

            Logger.Info("送り状の書き出し");

            // 選択された行の db 上での情報を得る
            var listItems = new List<FormBase>();
            // Forms are reloaded in selection order, so listItems[i] and person[i] below refer to
            // the same selected row.
            foreach (var vm in SelectedItemCollection)
            {
                // The ID filter is part of the query, before AsEnumerable; First throws
                // InvalidOperationException if no row matches, and nothing here catches it.
                var item = Context.GetDao<IFormDao>()
                    .GetQuery()
                    .Where(x => x.ID == vm.Item.ID)
                    .AsEnumerable()
                    .Take(1)
                    .First();
                listItems.Add(item);
            }

            #region 宛先登録
            // One recipient entry per reloaded form, filled field by field from the form's
            // customer columns.
            var person = new Person[listItems.Count];
            for (var i = 0; i < listItems.Count; i++)
            {
                person[i] = new Person();
                person[i].Code              = listItems[i].CustomerCode              ; // 性
                person[i].Name              = listItems[i].CustomerContactPerson     ; // 名
                person[i].Suffix            = listItems[i].CustomerTitle             ; // 敬称
                // Every recipient gets the same fixed contact type.
                person[i].ContactType       = "1"                                    ; // 連絡先タイプ
                person[i].OfficeAddressCode = listItems[i].CustomerZip               ; // 会社の郵便番号
                person[i].OfficeAddress1    = listItems[i].CustomerAddress1          ; // 会社の１番地
                person[i].OfficeAddress2    = listItems[i].CustomerAddress2          ; // 会社の２番地
                person[i].OfficePhone       = listItems[i].CustomerTel               ; // 会社の電話番号
                person[i].OfficeFAX         = listItems[i].CustomerFax               ; // 会社のＦＡＸ番号
                person[i].Oranization       = listItems[i].CustomerName              ; // 取引先名
                person[i].Department        = listItems[i].CustomerDepartment        ; // 部署
                person[i].JobTitle          = listItems[i].CustomerPosition          ; // 役職
            }
            #endregion

            #region 差出人登録
            // If the setting DAO is null, the header stays a freshly constructed Header with none
            // of the sender fields set.
            var company = new Header();
            var settingDao = UnitySingleton.Instance.Container.Resolve<IDaoManager>().GetDao<ISettingDao>();
            if (settingDao != null)
            {
                // 見積情報設定
                var setting = settingDao.GetQuery()
                    .AsEnumerable()
                    .Take(1)
                    .First();
                // 自社情報
                var info = setting.UserInfo;
                company.CompanyName        = info.BusinessName; // 会社名
                company.CompanyAddressCode = info.Zip; // 会社の郵便番号
                company.CompanyAddress1    = info.Address1; // 会社の住所１
                company.CompanyAddress2    = info.Address2; // 会社の２番地
                company.CompanyPhone       = info.Tel; // 会社の電話番号                
            }
            #endregion

            #region センダーシート登録

            // The address book pairs the single sender header with the recipient array and is
            // serialized as one XML file.
            var addressBook = new AddressBook();
            addressBook.Company = company;
            addressBook.Data = person;
            var cicollectIOSerializer = new CustomerInfoXMLSerializer();
            // ファイルの作成
            string tempFile1;
            string tempFile2;
            try
            {
                // GetTempFileName creates a uniquely named empty file on disk; it is renamed to
                // the .xml name so the serializer writes to a file with that extension. Move
                // throws if a file with that name already exists, and that case falls into the
                // catch below.
                tempFile1 = System.IO.Path.GetTempFileName();

                tempFile2 = System.IO.Path.ChangeExtension(tempFile1, ".xml");

                System.IO.File.Move(tempFile1, tempFile2);

                cicollectIOSerializer.Write(addressBook, tempFile2);
            }
            catch (Exception exception)
            {
                // Any failure here aborts the command before the external module is involved,
                // after showing the M001 message.
                Logger.Error(exception, "住所録データファイルの作成に失敗");
                var Dialog1 = UnitySingleton.Instance.Container.Resolve<IDialogService>();
                Dialog1.Show(Resources.MessageCommon_M001, MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            
            var invec = new InvoiceInfoXMLManager();
            // ファイルの作成
            string tempFile3;
            string tempFile4;
            try
            {
                // Same create-and-rename step as above, but the file is then loaded into the
                // invoice settings manager instead of being written.
                tempFile3 = System.IO.Path.GetTempFileName();

                tempFile4 = System.IO.Path.ChangeExtension(tempFile3, ".xml");

                System.IO.File.Move(tempFile3, tempFile4);

                invec.Load(tempFile4);
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "送り状設定情報ファイルの作成に失敗");
                var Dialog2 = UnitySingleton.Instance.Container.Resolve<IDialogService>();
                Dialog2.Show(Resources.MessageCommon_M001, MessageBoxButton.OK, MessageBoxImage.Hand);
                //エラー時にファイルを削除する
                System.IO.File.Delete(tempFile2);
                return;
            }

            // サービスエージェントで呼び出し
            var svr = UnitySingleton.Instance.Container.Resolve<IAtenaService>();
            try
            {
                // The modal-state message is raised only around the external call; the finally
                // block lowers it again even when the catch returns early.
                Mediator.Instance.NotifyColleagues("SetModalStateMessage", true);
                svr.RunInvoice(tempFile2, tempFile4);
            }
            catch (Exception exception)
            {
                // A failed call shows M002 and removes both temp files before returning.
                Logger.Error(exception, "宛名出力モジュールの呼び出しに失敗");
                var Dialog3 = UnitySingleton.Instance.Container.Resolve<IDialogService>();
                Dialog3.Show(Resources.MessageCommon_M002, MessageBoxButton.OK, MessageBoxImage.Hand);
                //エラー時にファイルを削除する
                System.IO.File.Delete(tempFile2);
                System.IO.File.Delete(tempFile4);
                return;
            }
            finally
            {
                Mediator.Instance.NotifyColleagues("SetModalStateMessage", false);
            }

            //差出人情報設定し直し
            invec.Save(tempFile4);
            #endregion
            //中間ファイル削除
            System.IO.File.Delete(tempFile2);
            System.IO.File.Delete(tempFile4);
        }

        /// <summary>
        /// Holds one set of billing totals. Tax and withheld-tax amounts are nullable so that "no
        /// such line was seen" stays distinct from a total of zero.
        /// </summary>
        private class Kagami
        {
            public decimal 合計金額 = new decimal(0);
            public decimal 今回買上 = new decimal(0);
            public decimal? 消費税額 = null;
            public decimal? 徴収税額 = null;
            public decimal 税抜金額 = new decimal(0);
            public decimal 御入金額 = new decimal(0);
            public decimal 繰越金額 = new decimal(0);
            public decimal 今回請求 = new decimal(0);

            public Kagami()
            {
                Clear();
            }

            public void Clear()
            {
                合計金額 = new decimal(0);
                今回買上 = new decimal(0);
                消費税額 = 徴収税額 = null;
                税抜金額 = new decimal(0);
                御入金額 = new decimal(0);
                繰越金額 = new decimal(0);
                今回請求 = new decimal(0);
            }
        }

        /// <summary>
        /// Four total buckets: tax-included sales, tax-excluded sales, deposits and withholding.
        /// Calc is called once per detail item to fill the buckets, and CalcAfter then derives the
        /// remaining fields and merges them into a summary Kagami.
        /// </summary>
        private class Kagamis
        {
            public Kagami 内税 = new Kagami();
            public Kagami 外税 = new Kagami();
            public Kagami 入金 = new Kagami();
            public Kagami 源泉 = new Kagami();

            /// <summary>
            /// Null-aware sum that leaves a unchanged when b is null. For example, null+5 gives 5,
            /// 3+null stays 3, and 3+5 gives 8.
            /// </summary>
            public static void AddNullable(ref decimal? a, decimal? b)
            {
                if (a.HasValue)
                {
                    if (b.HasValue)
                    {
                        a = (a.HasValue && b.HasValue) ? (a.Value + b.Value) : (decimal?)null;
                    }
                }
                else
                {
                    if (b.HasValue)
                    {
                        a = b;
                    }
                }
            }

            /// <summary>
            /// With a non-null addend the result is always a value: null+5 gives 5, and 3+5 gives
            /// 8.
            /// </summary>
            public static void AddNullable(ref decimal? a, decimal b)
            {
                if (a.HasValue)
                {
                    a = (a.HasValue) ? (a.Value + b) : (decimal?)null;
                }
                else
                {
                    a = b;
                }
            }

            public void Calc(FormDetailedItem item)
            {
                // Items without a price are skipped entirely, and item types not listed in the
                // switch are also ignored.
                if (item.Price == null)
                    return;

                switch (item.ItemType)
                {
                    // 値引以外は除く
                    case ItemType.Product:
                        // Tax-included product prices count toward both the total and the
                        // purchases amount, while tax-excluded ones only build the pre-tax amount.
                        // Any other TaxCounting value adds nothing.
                        if (item.TaxCounting == TaxCounting.TaxIncluded)
                        {
                            内税.合計金額 += item.Price.Value;
                            内税.今回買上 += item.Price.Value;
                        }
                        else if (item.TaxCounting == TaxCounting.TaxExcluded || item.TaxCounting == TaxCounting.DontAlwaysFractionCalculate)
                        {
                            外税.税抜金額 += item.Price.Value;
                        }
                        break;
                    case ItemType.BillTax:
                        if (item.TaxCounting == TaxCounting.TaxIncluded)
                        {
                            AddNullable(ref 内税.消費税額, item.Price.Value);
                        }
                        else if (item.TaxCounting == TaxCounting.TaxExcluded || item.TaxCounting == TaxCounting.DontAlwaysFractionCalculate)
                        {
                            AddNullable(ref 外税.消費税額, item.Price.Value);
                        }
                        break;
                    // A deposit of 500 raises the paid amount by 500 and lowers both the
                    // carry-over and the amount billed by 500.
                    case ItemType.Deposit:
                        入金.御入金額 += item.Price.Value;
                        入金.繰越金額 -= item.Price.Value;
                        入金.今回請求 -= item.Price.Value;
                        break;
                    // Withholding is stored as a positive price. A price of 100 lowers the total
                    // and the amount billed by 100 and raises the withheld tax by 100.
                    case ItemType.BillGensen:
                        源泉.合計金額 -= item.Price.Value;
                        源泉.今回請求 -= item.Price.Value;
                        AddNullable(ref 源泉.徴収税額, item.Price.Value);
                        break;
                }
            }

            /// <summary>
            /// 集計を行います。
            /// </summary>
            /// <param name="sum"></param>
            public void CalcAfter(Kagami sum)
            {
                // For tax-included sales, the pre-tax amount is the total minus the tax: a total
                // of 1100 with tax 100 gives 1000, and 1100 is billed.
                内税.税抜金額 = 内税.合計金額 - (内税.消費税額 ?? 0);
                内税.今回請求 = 内税.合計金額;

                // For tax-excluded sales, tax is added to the pre-tax amount: 1000 plus tax 100
                // gives a total of 1100, used as both purchases and billed amount.
                外税.合計金額 = 外税.税抜金額 + (外税.消費税額 ?? 0);
                外税.今回買上 = 外税.合計金額;
                外税.今回請求 = 外税.合計金額;

				sum.合計金額   = 内税.合計金額 + 外税.合計金額 + 源泉.合計金額;
                sum.今回買上   = 内税.今回買上 + 外税.今回買上;
                sum.税抜金額   = 内税.税抜金額 + 外税.税抜金額;
                sum.御入金額   = 入金.御入金額;
                sum.繰越金額   = 入金.繰越金額;
                // Example: 1100 + 1100 from the two tax buckets, −500 from deposits and −100 from
                // withholding give 1600 billed.
                sum.今回請求 = 内税.今回請求 + 外税.今回請求 + 入金.今回請求 + 源泉.今回請求;

                // The nullable tax fields on sum are added to rather than assigned, so sum should
                // start with them null, as after construction or Clear, or earlier values are
                // carried into the result.
                AddNullable(ref sum.消費税額, 内税.消費税額);
                AddNullable(ref sum.消費税額, 外税.消費税額);
                AddNullable(ref sum.徴収税額, 源泉.徴収税額);
            }
        }


		/// <summary>
		/// Each selected form is looked up and deleted through the same caller-supplied factory. As
		/// in the invoice command, First throws if an ID no longer has a matching row.
		/// </summary>
		private void OnCondition6(IDaoFactory factory)
		{
            foreach (var item in SelectedItemCollection)
            {
                var dao = factory.GetDao<IFormDao>();
                var query = dao.GetQuery();

				// 見積書を削除します
                var form = query
                    .Where(f => f.ID == item.Item.ID)
                    .AsEnumerable()
                    .Take(1)
                    .First();
                FormBaseUtility.DeleteForm(form, factory);
            }
		}
        
        public partial class DetailListViewModelHelper : IDetailListViewModelHelper
        {
            public Favorite GetFavorite(ViewModelBaseEX parent)
            {
                // Direct cast: a parent that is not a FormListViewModel throws
                // InvalidCastException.
                var filter = ((FormListViewModel)parent).Favorite;
                return filter;
            }

            public void UpdateDetailPanel(ChildViewModelBase argDetailPanel)
            {
                // The result of the `as` cast is used without a null check, so an argument of
                // another type throws NullReferenceException on the next line.
                var p = argDetailPanel as DetailPanelViewModel;
                p.UpdateDetailPanel();
            }

            public void BuildDataViewModel(ChildViewModelBase argListViewModel, bool keepSelected)
            {
                // Unlike UpdateDetailPanel, an argument of another type is silently ignored here.
                var p = argListViewModel as ContentsListViewModel;
                if (p != null)
                    p.BuildDataViewModel(keepSelected);
            }
        }
	}
}
