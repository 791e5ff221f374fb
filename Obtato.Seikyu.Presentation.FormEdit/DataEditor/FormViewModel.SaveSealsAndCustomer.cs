/*
 * Records which seals and which customer this form used, so that usage counts and recent-use dates
 * can be kept for them. UpdateSalesPersonSeal gathers the distinct image seal IDs and non-empty
 * text seals from SealList. For each one it finds or creates a stored record, increments its count
 * and appends the current time to a capped date history. UpdateCustomer finds the customer, either
 * from the input-support selection or by name through customer info, and creates one from the form
 * fields if none is found. It then updates the customer's usage and frecency score and broadcasts
 * any newly created customer through Mediator. Both methods use the caller's IDaoFactory and share
 * the UsedDatesMax cap.
 */
using Infragistics.Windows.DataPresenter;
using Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Model.Logic;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.FormEdit.Arguments;
using Obtato.Seikyu.Presentation.FormEdit.Common;
using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;

namespace Obtato.Seikyu.Presentation.FormEdit.DataEditor
{
    /// <summary>
    /// DataEditorエリアの処理を行うコンテキスト
    /// </summary>
    public partial class FormViewModel : MainContentViewModel
    {
        #region データベース内容の変化
        private void UpdateSalesPersonSeal(IDaoFactory factory)
        {
            List<Guid> seals1 = new List<Guid>();
            List<string> seals2 = new List<string>();

            // SealList is nested, so it is flattened here. The Contains checks below make a seal
            // that appears in several slots count once per save; for example, the same image ID in
            // two rows gives one entry in seals1.
            var seals = SealList.SelectMany(x => x);
            foreach (var seal in seals)
            {
                if (seal.IsImage)
                {
                    if (!seals1.Contains(seal.Id.Value))
                        seals1.Add(seal.Id.Value);
                }
                else
                {
                    // Text seals with a null or empty string are skipped, while image seals are
                    // keyed only by their Id.
                    if (!string.IsNullOrEmpty(seal.SealString) && !seals2.Contains(seal.SealString))
                        seals2.Add(seal.SealString);
                }
            }

            var dao = factory.GetDao<ISalesPersonSealDao>();
            foreach (var seal in seals1)
            {
                // Only the first matching record is read. A null result means this seal has no
                // stored record yet, so a new one is created.
                var data = dao.GetQuery().Where(x => x.IsImage && x.ImageID == seal).AsEnumerable().Take(1).FirstOrDefault();
                bool isNew = data == null;
                if (isNew)
                    data = new SalesPersonSealWithFrecency();
                data.IsImage = true;
                data.ImageID = seal;
                data.UsedCount++;
                // The history is capped. When it already holds UsedDatesMax entries, the oldest
                // entry at index 0 is dropped before appending; with a cap of 3, [a,b,c] becomes
                // [b,c,now].
                if (data.UsedDates.Count == UsedDatesMax)
                    data.UsedDates.RemoveAt(0);
                data.UsedDates.Add(DateTime.Now);
                if (isNew)
                    dao.Create(data);
                else
                    dao.Update(data);
            }
            foreach (var seal in seals2)
            {
                // This lookup matches on the text and only among non-image records, so an image
                // record is never reused for a string seal.
                var data = dao.GetQuery().Where(x => !x.IsImage && x.SealString == seal).AsEnumerable().Take(1).FirstOrDefault();
                bool isNew = data == null;
                if (isNew)
                    data = new SalesPersonSealWithFrecency();
                data.IsImage = false;
                data.SealString = seal;
                data.UsedCount++;
                if (data.UsedDates.Count == UsedDatesMax)
                    data.UsedDates.RemoveAt(0);
                data.UsedDates.Add(DateTime.Now);
                if (isNew)
                    dao.Create(data);
                else
                    dao.Update(data);
            }
        }

        private void UpdateCustomer(IDaoFactory factory)
        {
            var dao = factory.GetDao<ICustomerDao>();
            List<Customer> newCustomers = new List<Customer>();
            Customer data = null;
            // A customer picked through input support is matched by its ID. Otherwise the typed
            // name is looked up in customer info, and that entry's ID is used to load the
            // Customer.
            if (CustomerInputSupported != null)
            {
                data = dao.GetQuery().Where(x => x.ID == CustomerInputSupported.ID).AsEnumerable().Take(1).FirstOrDefault();
            }
            else
            {
                var info = factory.GetDao<ICustomerInfoDao>().GetQuery().Where(x => x.CustomerName == CustomerName.Value).AsEnumerable().Take(1).FirstOrDefault();
                if (info != null)
                {
                    data = dao.GetQuery().Where(x => x.ID == info.ID).AsEnumerable().Take(1).FirstOrDefault();
                }
            }
            bool isNew = data == null;
            if (isNew)
            {
                // With no match and an empty name, nothing is saved and no message is sent.
                if (string.IsNullOrEmpty(CustomerName.Value))
                    return;
                data = new Customer()
                {
                    CustomerCode = CustomerCode.Value,
                    CustomerName = CustomerName.Value,
                    CustomerKana = string.Empty,
                    Zip = CustomerZip.Value,
                    Address1 = CustomerAddress1.Value,
                    Address2 = CustomerAddress2.Value,
                    Tel = CustomerTel.Value,
                    Fax = CustomerFax.Value,
                    Position = CustomerPosition.Value,
                    Department = CustomerDepartment.Value,
                    ContactPerson = CustomerContactPerson.Value,
                    Title = CustomerTitle.Value,
                    Memo = string.Empty,
                    DateUpdated = DateTime.Now,
                    Rating = 0,
                    UserDefined = false,
                    FrecencyScore = 0,
                };
                // DateCreated copies DateUpdated so both hold the same timestamp.
                data.DateCreated = data.DateUpdated;
            }
            data.UsedCount++;
            if (data.UsedDates.Count == UsedDatesMax)
                data.UsedDates.RemoveAt(0);
            data.UsedDates.Add(DateTime.Now);
            // The score is computed after UsedCount and UsedDates change, so it includes this use.
            data.FrecencyScore = FrecencyManager.GetFrecencyScore(data);

            if (isNew)
                dao.Create(data);
            else
                dao.Update(data);
            if (isNew && data != null)
                newCustomers.Add(data);

            // This message is sent on every path that reaches here, so when an existing customer
            // is updated the list is empty.
            Mediator.Instance.NotifyColleagues("AddCustomerMessage", newCustomers);
        }
        #endregion
    }
}
