/*
 * Moves stored dates forward by one year in forms, form histories, form templates, customers and
 * products when a development registry flag asks for it. PostLoad is the entry point. HasFlag
 * first checks _isDevelopmentMode, which is fixed once from whether the Develop key exists under
 * HKEY_LOCAL_MACHINE, and then reads the named value from that key. IncrementOneYear resolves
 * IDaoManager from the container and hands the whole IncrementOneYearDelegator to its Transaction
 * method, which supplies the IDaoFactory used to fetch each DAO. Every registry failure reads as
 * false, so the shift runs only when the key and a true value are present.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using Unity;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.DataManagement.Common;
using System.Windows.Threading;
using Obtato.Common.Core;

namespace Obtato.Seikyu.Presentation
{
    /// <summary>
    /// 開発用コードなので一般的なテストではテストする必要なし
    /// </summary>
    [CoverageExclusive("開発用コードのため除外")]
    public class DevelopmentCode
    {
        /// <summary>
        /// Evaluated once by the static initializer, so creating or deleting the Develop key later
        /// in the same process does not change it.
        /// </summary>
        private static bool _isDevelopmentMode = InitializeIsDevelompmentMode();

        private static Action<IDaoFactory> IncrementOneYearDelegator = delegate(IDaoFactory factory)
        {
            Func<DateTime, DateTime> incrementOneYear = delegate(DateTime dt)
            {
                // AddYears clamps a leap day: 2012-02-29 becomes 2013-02-28.
                var temp = dt.AddYears(1);
                // Rebuilding from year, month and day drops the time of day and resets Kind to
                // Unspecified, so 2012-04-01 10:30 becomes 2013-04-01 00:00.
                return new DateTime(temp.Year, temp.Month, temp.Day);
            };

            Func<FormBase, FormBase> operateIncrement = delegate(FormBase form)
            {
                // FormDate is nullable; a null date stays null rather than being shifted.
                if (form.FormDate != null)
                {
                    form.FormDate = incrementOneYear(form.FormDate.Value);
                }

                form.DateCreated = incrementOneYear(form.DateCreated);
                form.DateUpdated = incrementOneYear(form.DateUpdated);

                if ( !string.IsNullOrEmpty(form.QuoteDeliveryDueDate) )
                {
                    try
                    {
                        var deliveryDueDate = DateTime.Parse(form.QuoteDeliveryDueDate);
                        // The stored date is shifted by one year like the other dates, so a due
                        // date of 2010-05-03 becomes 2011年5月3日.
                        form.QuoteDeliveryDueDate = incrementOneYear(deliveryDueDate)
                            .ToString("yyyy年M月d日");
                    }
                    catch(FormatException)
                    {
                        // 明細書だと'見積日から15日以内'となっていることがあるため、日付にパースできないときはそのままにする
                    }
                }
                
                // Unlike the due date, the expiration date skips one known literal before parsing,
                // and any other unparsable text is still left unchanged by the catch.
                // DateTime.Parse uses the current culture here.
                if ( !string.IsNullOrEmpty(form.QuoteExpirationDate) && form.QuoteExpirationDate.Equals("見積日より15日以内") == false)
                {
                    try
                    {
                        var expirationDate = DateTime.Parse(form.QuoteExpirationDate);
                        form.QuoteExpirationDate = incrementOneYear(expirationDate)
                            .ToString("yyyy年M月d日");
                    }
                    catch (FormatException)
                    {
                        // 見積書だと'見積日から15日以内'となっていることがあるため、日付にパースできないときはそのままにする
                    }
                }

                // Detailed forms carry a date on each line item as well, and these are shifted the
                // same way.
                if (form is FormDetailed)
                {
                    var formDetailed = form as FormDetailed;
                    foreach (var item in formDetailed.Items)
                    {
                        if (item.FormDate != null)
                        {
                            item.FormDate = incrementOneYear(item.FormDate.Value);
                        }
                    }

                }

                return form;
            };

            // Form
            var formDao = factory.GetDao<IFormDao>();
            var formHistoryDao = factory.GetDao<IFormHistoryDao>();
            var formTemplateDao = factory.GetDao<IFormTemplateDao>();
            // ToList materializes each query before any Update call, so the updates run over a
            // fixed list.
            foreach (var form in formDao.GetQuery().ToList())
            {
                formDao.Update(operateIncrement(form));
            }

            // FormHistory
            foreach (var formHistory in formHistoryDao.GetQuery().ToList())
            {
                // A history entry holds its own form, so the shifted form is assigned back before
                // the history itself is updated.
                formHistory.Form = operateIncrement(formHistory.Form);
                formHistoryDao.Update(formHistory);
            }

            // FormTemplate
            foreach (var formTemplate in formTemplateDao.GetQuery().ToList())
            {
                // Templates go through the same form routine, so they get the same date and text
                // handling.
                formTemplateDao.Update(operateIncrement(formTemplate));
            }

            // Customer
            var customerDao = factory.GetDao<ICustomerDao>();
            foreach (var customer in customerDao.GetQuery().ToList())
            {
                // Customers and products have only their creation and update timestamps shifted.
                customer.DateCreated = incrementOneYear(customer.DateCreated);
                customer.DateUpdated = incrementOneYear(customer.DateUpdated);
                customerDao.Update(customer);
            }

            // Product
            var productDao = factory.GetDao<IProductDao>();
            foreach (var product in productDao.GetQuery().ToList())
            {
                product.DateCreated = incrementOneYear(product.DateCreated);
                product.DateUpdated = incrementOneYear(product.DateUpdated);
                productDao.Update(product);
            }
        };

        public static void PostLoad(IUnityContainer container)
        {
            // The registry value named IncrementOneYear must convert to true; a missing or
            // unreadable value means nothing is changed.
            if (HasFlag("IncrementOneYear"))
            {
                IncrementOneYear(container);
            }
        }

        private static void IncrementOneYear(IUnityContainer container)
        {
            var daoManagr = container.Resolve<IDaoManager>();


            // All five DAO passes run inside this single delegate, so they share one call to
            // Transaction.
            daoManagr.Transaction(IncrementOneYearDelegator);
        }

        private static bool InitializeIsDevelompmentMode()
        {
            try
            {
                // OpenSubKey returns null for a missing key, which gives false; any exception,
                // such as denied access, also gives false.
                using (var registryKey = GetDevelopNode())
                {
                    return registryKey != null;
                }
            }
            catch
            {
                return false;
            }
        }

        private static bool HasFlag(string name)
        {
            // Skips the registry read entirely when the key was absent at startup.
            if (!_isDevelopmentMode)
            {
                return false;
            }

            try
            {
                using (var registryKey = GetDevelopNode())
                {

                    // Convert.ToBoolean gives false for a null value, true for a nonzero DWORD,
                    // and parses "True" or "False". Any other string throws FormatException, and a
                    // key deleted since startup makes registryKey null; both land in the catch and
                    // return false.
                    return Convert.ToBoolean(registryKey.GetValue(name));
                }
            }
            catch
            {
                return false;
            }
        }

        private static RegistryKey GetDevelopNode()
        {
            return Registry.LocalMachine.OpenSubKey(@"Software\Obtato\Seikyu\Develop");
        }
    }
}
