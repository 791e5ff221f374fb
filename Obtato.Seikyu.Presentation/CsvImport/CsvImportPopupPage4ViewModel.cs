/*
 * Runs the last step of the CSV import popup. The import button starts the database write on a
 * background thread, and the UI thread shows a waiting dialog unless the work has already
 * finished. The work reads the rows in the parent's TorikomiOC and, based on the parent's
 * checkboxes, writes customers or products inside one daoManager.Transaction call. It then sends a
 * refresh message through the Mediator. When the background delegate ends, CallbackMethod closes
 * the waiting dialog, and a successful import moves the parent to its next page. All shared state
 * is reached through Parent cast to CsvImportPopupViewModel.
 */
using System;
using System.Linq;
using Obtato.Seikyu.Presentation.ViewModels;
using Obtato.Seikyu.PresentationCore.Commands;
using System.Windows;
using Unity;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.BizLogic;
using Obtato.Seikyu.Presentation.Dialog;

namespace Obtato.Seikyu.Presentation.CsvImport
{
    public class CsvImportPopupPage4ViewModel : ChildViewModelBase
    {
        #region プロパティ

        public SimpleCommand<object, object> CancelButtonCommand { get; set; }

        public SimpleCommand<object, object> TorikomiButtonCommand { get; set; }

        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CsvImportPopupPage4ViewModel()
        {
            // 戻るボタンが押された場合のコマンド
            CancelButtonCommand = new SimpleCommand<object, object>(OnCancel);

            // 取り込み実行ボタンが押された場合のコマンド
            TorikomiButtonCommand = new SimpleCommand<object, object>(OnTorikomiJikkou);
        }

        #endregion

        #region コマンド実行
        /// <summary>
        /// 戻るボタンが押された場合のコマンド
        /// </summary>
        private void OnCancel(object sender)
        {
            (Parent as CsvImportPopupViewModel).CloseWindowCommand.Execute(sender);
        }

        /// <summary>
        /// 取り込み実行ボタンが押された場合のコマンド
        /// </summary>
        private void OnTorikomiJikkou(object sender)
        {
            Logger.Info("取り込み実行");

            // 非同期実行開始
            bool asyncMethodFinished = false;
            // The timer started here is stopped in OnTorikomiJikkouExecute after Import returns,
            // so it measures the database work on the worker thread and is not stopped if Import
            // throws.
            PerformanceLogger.StartTime("CSVインポート 取り込み処理");

            // The flag is set only after the import and any page advance have returned; the
            // dispatcher block below reads it so that no dialog is shown when the work is already
            // done.
            Action asyncMethod = new Action(() =>
            {
                OnTorikomiJikkouExecute(sender);
                asyncMethodFinished = true;
            });
            // Delegate.BeginInvoke runs the action on a thread-pool thread and calls
            // CallbackMethod when it ends, so this handler returns to the UI without waiting for
            // the import.
            asyncMethod.BeginInvoke(new AsyncCallback(CallbackMethod), asyncMethod);


            // 処理に時間が掛かっている場合、プログレスダイアログを表示
            // UIスレッドで実行しないとダメ!!
            if (App.Current != null)
            {
                // Dispatcher.Invoke marshals to the UI thread; if the worker has finished by the
                // time this runs, no dialog is shown, otherwise the waiting dialog opens and is
                // later dismissed by CallbackMethod.
                App.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if (asyncMethodFinished) return;

                    (Parent as CsvImportPopupViewModel).WaitingViewModel.ShowDialog(
                        Obtato.Seikyu.Presentation.Properties.Resources.Message011_M006,
                        Parent);
                }));
            }
        }

        /// <summary>
        /// 取り込み実行ボタンが押された場合のコマンド
        /// </summary>
        private void OnTorikomiJikkouExecute(object sender)
        {
            try
            {
                // Import reports a failed write as false rather than throwing, so the parent
                // advances only when the selected import completed; on false the popup stays on
                // this page.
                bool result = Import();

                PerformanceLogger.EndTime("CSVインポート 取り込み処理");

                if (result)
                {
                    // 次へのボタンの実行
                    (Parent as CsvImportPopupViewModel).NextButtonCommand.Execute(sender);
                }
            }
            catch (Exception ex)
            {
                // Anything that escapes is only logged, so the action completes normally, the flag
                // is set and CallbackMethod still closes the waiting dialog.
                Logger.Error(ex, "非同期処理でエラーが発生しました。");
            }
        }


        /// <summary>
        /// 処理が終了した場合に呼び出されるメソッド
        /// </summary>
        /// <param name="ar"></param>
        private void CallbackMethod(IAsyncResult ar)
        {
            // プログレスダイアログを閉める
            // UIスレッドで実行しないとダメ!!
            if (App.Current != null)
            {
                // This runs on the worker thread after the action ends, so the close request is
                // marshalled to the UI thread; it is sent even when the dialog was never shown
                // because the work finished first.
                App.Current.Dispatcher.Invoke(new Action(() =>
                {
                    (Parent as CsvImportPopupViewModel).WaitingViewModel.RaiseCloseRequest(true);

                }));
            }

        }

        /// <summary>
        /// 取り込み処理
        /// </summary>
        private bool Import()
        {
            var pvm = Parent as CsvImportPopupViewModel;

            bool result = true;

            // Branches are checked in order: a checked customer option wins over the product
            // option, and within it IsDefaultProductCsvChecked picks the default-format import
            // that can also update rows. With neither option checked, nothing is written and false
            // is returned, which keeps the popup on this page.
            if (pvm.IsTokuisakiChecked)
            {
                if (pvm.IsDefaultProductCsvChecked)
                {
                    result = this.ImportDefaultCustomer();
                }
                else
                {
                    result = this.ImportCustomer();
                }
            }
            else if (pvm.IsShohinChecked)
            {
                result = this.ImportProduct();
            }
            else
            {
                return false;
            }

            return result;
        }

        /// <summary>
        /// 得意先情報取り込み
        /// </summary>
        private bool ImportCustomer()
        {
            var pvm = Parent as CsvImportPopupViewModel;

            var daoManager = UnitySingleton.Instance.Container.Resolve<IDaoManager>();

            try
            {
                daoManager.Transaction(
                     factory =>
                     {
                         var dao = factory.GetDao<ICustomerDao>();

                         // Every row is passed to Create as a new customer; this format reads no
                         // status or ID column, so importing the same row again calls Create
                         // again.
                         foreach (var fcm in pvm.TorikomiOC)
                         {
                             var customer = new Customer();
                             customer.CustomerCode = fcm.CustomerCode == null ? string.Empty : fcm.CustomerCode;    // UI上で上書きされる場合がある為、一応ヌルチェックを行っておく。
                             customer.CustomerName = fcm.CustomerName == null ? string.Empty : fcm.CustomerName;
                             customer.CustomerKana = fcm.CustomerNameKana == null ? string.Empty : fcm.CustomerNameKana;
                             customer.Zip = fcm.CustomerZip == null ? string.Empty : fcm.CustomerZip;
                             customer.Address1 = fcm.CustomerAddress1 == null ? string.Empty : fcm.CustomerAddress1;
                             customer.Address2 = fcm.CustomerAddress2 == null ? string.Empty : fcm.CustomerAddress2;
                             customer.Tel = fcm.CustomerTel == null ? string.Empty : fcm.CustomerTel;
                             customer.Fax = fcm.CustomerFax == null ? string.Empty : fcm.CustomerFax;
                             customer.Department = fcm.CustomerDepartment == null ? string.Empty : fcm.CustomerDepartment;
                             customer.Position = fcm.CustomerPosition == null ? string.Empty : fcm.CustomerPosition;
                             customer.ContactPerson = fcm.CustomerSalesPeople == null ? string.Empty : fcm.CustomerSalesPeople;
                             customer.Title = fcm.CustomerTitle == null ? string.Empty : fcm.CustomerTitle;
                             customer.Memo = fcm.CustomerMemo == null ? string.Empty : fcm.CustomerMemo;
                             dao.Create(customer);
                         }
                     });

                // The refresh message is sent only after Transaction returns without an exception,
                // so listeners reload once all rows are written; an exception from any row is
                // logged and reported as false.
                Mediator.Instance.NotifyColleagues<object>("RefreshCustomerMessageInSync", null);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "DB更新処理に失敗しました。");
                return false;
            }

            return true;
        }

        /// <summary>
        /// 得意先情報取り込み（デフォルト形式）
        /// </summary>
        private bool ImportDefaultCustomer()
        {
            var daoManager = UnitySingleton.Instance.Container.Resolve<IDaoManager>();

            try
            {
                daoManager.Transaction(
                     factory =>
                     {
                         // The loop lives in its own method but runs inside the same Transaction
                         // call, so its exceptions reach the catch below.
                         this.ImportDefaultCustomerTransaction(factory);
                     });

                Mediator.Instance.NotifyColleagues<object>("RefreshCustomerMessageInSync", null);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "DB更新処理に失敗しました。");
                return false;
            }

            return true;
        }

        /// <summary>
        /// 得意先情報取り込み（デフォルト形式）
        /// </summary>
        private void ImportDefaultCustomerTransaction(IDaoFactory factory)
        {
            var dao = factory.GetDao<ICustomerDao>();
            var pvm = Parent as CsvImportPopupViewModel;

            // Rows whose CustomerStatus equals the literal 更新 update an existing customer; all
            // other rows are inserted. For example, a row with status 更新 and the ID text of a
            // stored customer loads that customer, overwrites its fields and is saved with Update
            // and DateUpdated set to now.
            foreach (var fcm in pvm.TorikomiOC)
            {
                Customer customer = null;

                if (fcm.CustomerStatus == "更新")
                {
                    // ----------------------------
                    // 得意先のインスタンスを取得
                    customer = dao.GetQuery().Where(x => x.ID == new Guid(fcm.CustomerId)).AsEnumerable().Take(1).FirstOrDefault();
                }

                // A fresh object is also used for an update row whose ID was not found; the save
                // step below still picks Update for it, because it checks the status rather than
                // whether a record was loaded.
                if (customer == null)
                {
                    // 新規登録の場合は、本処理
                    customer = new Customer();
                }

                // ----------------------------
                // インスタンスに値をセットします。
                if (!string.IsNullOrEmpty(fcm.CustomerId))
                {
                    // A non-empty CSV ID is copied even for inserted rows, so a new customer keeps
                    // the ID from the file instead of whatever the Customer constructor assigns.
                    customer.ID = new Guid(fcm.CustomerId);
                }
                // ConvertFcmValue turns null into an empty string, so every text column is stored
                // non-null.
                customer.CustomerCode = ConvertFcmValue(fcm.CustomerCode);
                customer.CustomerName = ConvertFcmValue(fcm.CustomerName);
                customer.CustomerKana = ConvertFcmValue(fcm.CustomerNameKana);
                customer.Zip = ConvertFcmValue(fcm.CustomerZip);
                customer.Address1 = ConvertFcmValue(fcm.CustomerAddress1);
                customer.Address2 = ConvertFcmValue(fcm.CustomerAddress2);
                customer.Tel = ConvertFcmValue(fcm.CustomerTel);
                customer.Fax = ConvertFcmValue(fcm.CustomerFax);
                customer.Department = ConvertFcmValue(fcm.CustomerDepartment);
                customer.Position = ConvertFcmValue(fcm.CustomerPosition);
                customer.ContactPerson = ConvertFcmValue(fcm.CustomerSalesPeople);
                customer.Title = ConvertFcmValue(fcm.CustomerTitle);
                customer.Memo = ConvertFcmValue(fcm.CustomerMemo);

                // ----------------------------
                // DBに保存！
                if (fcm.CustomerStatus == "更新")
                {
                    customer.DateUpdated = DateTime.Now;
                    dao.Update(customer);
                }
                else
                {
                    dao.Create(customer);
                }
            }
        }

        /// <summary>
        /// 商品情報取り込み
        /// </summary>
        private bool ImportProduct()
        {
            var pvm = Parent as CsvImportPopupViewModel;
            var daoManager = UnitySingleton.Instance.Container.Resolve<IDaoManager>();

            try
            {
                daoManager.Transaction(
                     factory =>
                     {
                         var dao = factory.GetDao<IProductDao>();
                         foreach (var fcm in pvm.TorikomiOC)
                         {
                             Product product = null;

                             // This uses the same status rule as the default customer import: 更新
                             // loads the product by ProductId and anything else inserts; an
                             // invalid ProductId throws and fails the whole import.
                             if (fcm.ProductStatus == "更新")
                             {
                                 // ---------------------
                                 // 商品のインスタンスを取得
                                 product = dao.GetQuery().Where(x => x.ID == new Guid(fcm.ProductId)).AsEnumerable().Take(1).FirstOrDefault();
                             }

                             if (product == null)
                             {
                                 // 新規登録の場合は、本処理
                                 product = new Product();
                             }

                             // ----------------------------
                             // インスタンスに値をセットします。
                             if (!string.IsNullOrEmpty(fcm.ProductId))
                             {
                                 product.ID = new Guid(fcm.ProductId);
                             }
                             product.ProductCode = fcm.ProductCode == null ? string.Empty : fcm.ProductCode;
                             product.ProductName = fcm.ProductName == null ? string.Empty : fcm.ProductName;
                             product.ProductKana = fcm.ProductNameKana == null ? string.Empty : fcm.ProductNameKana;
                             product.Unit = fcm.ProductUnit == null ? string.Empty : fcm.ProductUnit;
                             // Price columns stay null when empty; otherwise Decimal.Parse reads
                             // them with the current culture, and text it cannot parse throws,
                             // which ends the import with false.
                             product.EachWithoutTax = string.IsNullOrEmpty(fcm.ProductEach) ? (Decimal?)null : Decimal.Parse(fcm.ProductEach);
                             product.EachWithTax = string.IsNullOrEmpty(fcm.ProductEachWith) ? (Decimal?)null : Decimal.Parse(fcm.ProductEachWith);
                             // GetConverter on the current TaxTypeID value returns the converter
                             // for its runtime type, which parses the tax ID text; a null
                             // ProductTaxId or text that is not a valid GUID throws and fails the
                             // import.
                             product.TaxTypeID = (Guid)System.ComponentModel.TypeDescriptor.GetConverter(product.TaxTypeID).ConvertFrom(fcm.ProductTaxId.ToString());
                             product.Memo = fcm.ProductMemo == null ? string.Empty : fcm.ProductMemo;

                             // ----------------------------
                             // DBに保存！
                             if (fcm.ProductStatus == "更新")
                             {
                                 product.DateUpdated = DateTime.Now;
                                 dao.Update(product);
                             }
                             else
                             {
                                 dao.Create(product);
                             }
                         }
                     });

                // Products use their own refresh message, sent only after every row was written
                // without an exception.
                Mediator.Instance.NotifyColleagues<object>("RefreshProductMessageInSync", null);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "DB更新処理に失敗しました。");
                return false;
            }

            return true;
        }

        /// <summary>
        /// FinalConfirmModelの値をDBに保存可能な値へ変換。
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        private static string ConvertFcmValue(string target)
        {
            // Only null is replaced; empty and whitespace-only text passes through unchanged.
            return target == null ? string.Empty : target;
        }
        #endregion

    }
}
