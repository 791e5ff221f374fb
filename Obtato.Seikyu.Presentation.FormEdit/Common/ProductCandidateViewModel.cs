/*
 * Supplies product autocomplete candidates. GetCandidates searches product info by code or by
 * name, depending on the control type given at construction. It loads the matching Product for
 * each of up to eight hits and stores them in a list, then returns popup items labelled with the
 * searched field. SelectedItem reads that list by the base class's SelectedIndex, so it follows
 * the most recent search.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Unity;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.Model;

namespace Obtato.Seikyu.Presentation.FormEdit.Common
{
    public class ProductCandidateViewModel : CandidateViewModel
    {
        private List<Product> _productCandidateList = new List<Product>();
        /// <summary>
        /// ProductCode selects a search by code; every other type falls through to a search by
        /// name, so no type is rejected here.
        /// </summary>
        private Obtato.Seikyu.Model.LayoutControlType _cType;

        public ProductCandidateViewModel(Model.LayoutControlType type)
            : base(type)
        {
            _cType = type;
        }

        /// <summary>
        /// 選択された商品
        /// </summary>
        public Product SelectedItem
        {
            get
            {
                // Falls back to the first product when SelectedIndex is beyond the list, which
                // still needs at least one candidate.
                if (_productCandidateList.Count > SelectedIndex)
                {
                    return _productCandidateList[SelectedIndex];
                }
                return _productCandidateList[0];
            }
        }

        public override IEnumerable<CandidatePopupItem> GetCandidates(string searchText)
        {
            // A null search text becomes empty, and Contains with an empty string matches every
            // non-empty value, so an empty search returns the top eight rows by OrderNo.
            searchText = string.IsNullOrEmpty(searchText) ? string.Empty : searchText;

            IDaoManager daoManager = UnitySingleton.Instance.Container.Resolve<IDaoManager>();
            var productQuery = daoManager.GetDao<IProductDao>().GetQuery();

            List<Product> tmpProductCandidateList = new List<Product>();

            if (_cType == Model.LayoutControlType.ProductCode)
            {
                // Example: searching "AB" over codes ABC (OrderNo 9), AB2 (5) and XAB1 (5) yields
                // ABC first, then AB2 and XAB1, because higher OrderNo comes first and ties sort
                // by code.
                var productInfoList = daoManager.GetDao<IProductInfoDao>().GetQuery().Where(x => x.ProductCode.Contains(searchText)
                                                                                              && x.ProductCode != string.Empty)
                                                                                              .OrderByDescending(x => x.OrderNo)
                                                                                              .ThenBy(x => x.ProductCode)
                                                                                              .AsEnumerable();

                foreach (ProductInfo productInfo in productInfoList.Take(8).ToList())
                {
                    // The ProductInfo ID loads the Product with the same ID, one query per
                    // candidate, and First throws if no such Product exists.
                    tmpProductCandidateList.Add(productQuery.Where(x => x.ID == productInfo.ID).AsEnumerable().Take(1).First());
                }
            }
            else
            {
                var productInfoList = daoManager.GetDao<IProductInfoDao>().GetQuery().Where(x => x.ProductName.Contains(searchText)
                                                                                              && x.ProductName != string.Empty)
                                                                                              .OrderByDescending(x => x.OrderNo)
                                                                                              .ThenBy(x => x.ProductName)
                                                                                              .AsEnumerable();

                foreach (ProductInfo productInfo in productInfoList.Take(8).ToList())
                {
                    tmpProductCandidateList.Add(productQuery.Where(x => x.ID == productInfo.ID).AsEnumerable().Take(1).First());
                }
            }

            _productCandidateList.Clear();
            _productCandidateList = tmpProductCandidateList;

            if (_cType == Model.LayoutControlType.ProductCode)
            {
                // Popup items carry the product ID rather than a generated one, so each item stays
                // tied to its product; the label is whichever field was searched.
                return _productCandidateList.Select(x => new CandidatePopupItem(x.ID, x.ProductCode));
            }
            return _productCandidateList.Select(x => new CandidatePopupItem(x.ID, x.ProductName));
        }
    }
}
