/*
 * Supplies customer suggestions for a candidate popup, searching by customer code or by customer
 * name depending on the layout control type given at construction. GetCandidates fetches up to
 * eight matching customer info rows, loads the Customer with each ID, caches them, and returns
 * popup items in the same order. SelectedItem then maps the base class's SelectedIndex back into
 * that cached list, so it reflects the most recent GetCandidates call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.Model;
using Unity;
using System.Linq.Expressions;
using System.ComponentModel;

namespace Obtato.Seikyu.Presentation.FormEdit.Common
{
    public class CustomerCandidateViewModel : CandidateViewModel
    {
        /// <summary>
        /// Holds the customers from the last search, in the same order as the popup items that
        /// search returned.
        /// </summary>
        private List<Customer> _customerCandidateList = new List<Customer>();
        LayoutControlType _cType;
        public CustomerCandidateViewModel(LayoutControlType type)
            : base(type)
        {
            _cType = type;
        }

        public Customer SelectedItem
        {
            get
            {
                // An index past the end of the list falls back to the first cached customer.
                if (_customerCandidateList.Count > this.SelectedIndex)
                {
                    return _customerCandidateList[SelectedIndex];
                }
                else
                {
                    return _customerCandidateList[0];
                }
            }
        }

        public override IEnumerable<CandidatePopupItem> GetCandidates(string searchText)
        {
            var daoManager = UnitySingleton.Instance.Container.Resolve<IDaoManager>();
            var customerQuery = daoManager.GetDao<ICustomerDao>().GetQuery();

            List<Customer> tmpList = new List<Customer>();

            // The CustomerCode type matches on code, and every other type matches on name.
            if (_cType == Obtato.Seikyu.Model.LayoutControlType.CustomerCode)
            {
                // Example: searching "12" keeps non-empty codes containing "12", highest OrderNo
                // first and then by code; because of AsEnumerable, Take(8) runs in memory after
                // the ordered query.
                var customerDao = daoManager.GetDao<ICustomerInfoDao>().GetQuery().
                            Where(x => x.CustomerCode.Contains(searchText) && x.CustomerCode != string.Empty).
                            OrderByDescending(x => x.OrderNo).
                            ThenBy(x => x.CustomerCode).
                            AsEnumerable().
                            Take(8).
                            ToList();

                foreach (CustomerInfo ci in customerDao)
                {
                    // Each match is resolved to its full Customer by shared ID, keeping the order
                    // of the info query.
                    tmpList.Add(customerQuery.Where(x => x.ID == ci.ID).AsEnumerable().Take(1).First());
                }
            }

            else
            {
                var customerDao = daoManager.GetDao<ICustomerInfoDao>().GetQuery().
                    Where(x => x.CustomerName.Contains(searchText) && x.CustomerName != string.Empty).
                    OrderByDescending(x => x.OrderNo).
                    ThenBy(x => x.CustomerName).
                    AsEnumerable().
                    Take(8).
                    ToList();

                foreach (CustomerInfo ci in customerDao)
                {
                    tmpList.Add(customerQuery.Where(x => x.ID == ci.ID).AsEnumerable().Take(1).First());
                }
            }
            _customerCandidateList.Clear();
            _customerCandidateList = tmpList;

            // Popup text uses the same field that the search matched on.
            if (_cType == Obtato.Seikyu.Model.LayoutControlType.CustomerCode)
            {
                return _customerCandidateList.Select(candidateList => new CandidatePopupItem(candidateList.ID, candidateList.CustomerCode)).ToList();
            }
            else
            {
                return _customerCandidateList.Select(candidateList => new CandidatePopupItem(candidateList.ID, candidateList.CustomerName)).ToList();
            }
        }
    }
}
