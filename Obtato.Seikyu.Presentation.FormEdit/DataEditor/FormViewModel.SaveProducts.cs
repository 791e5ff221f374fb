/*
 * Records the invoice's product rows and free-text inputs as reusable entries, raising their usage
 * counts and recent-use dates so FrecencyManager can rescore them. RegisterProducts finds each
 * product row's Product by the supported product's ID, or else by name through the product info
 * table. It creates a Product when none matches and the row has a name, and updates the found one
 * otherwise. The newly created products are then broadcast through the Mediator.
 * RegisterGeneralInput applies the same find-or-create and usage update through any GeneralInput
 * DAO.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Model.Logic;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.FormEdit.Common;

namespace Obtato.Seikyu.Presentation.FormEdit.DataEditor
{
    /// <summary>
    /// 伝票入力のViewModel
    /// </summary>
    public partial class FormViewModel : MainContentViewModel
    {
		/// <summary>
		/// 利用履歴として保持する日付の最大件数
		/// </summary>
		private const int UsedDatesMax = 10;

		/// <summary>
		/// 伝票の明細行を商品として登録・更新します
		/// </summary>
		/// <param name="factory">DAOファクトリ</param>
		/// <param name="exemptionTaxRateTypeId">非課税の税率種別ID</param>
		private void RegisterProducts(IDaoFactory factory, Guid exemptionTaxRateTypeId)
		{
			var productDao = factory.GetDao<IProductDao>();
			var addedProducts = new List<Product>();

			foreach (var itemRow in this.FormItems)
			{
				if (itemRow.ItemType != ItemType.Product)
					continue;

				//単価がマイナスの行は登録しない
				if (itemRow.Each < 0)
					continue;

				Product product = null;
				// A row linked to a supported product is looked up by that ID; otherwise the name
				// is matched in the product info table, and the product is loaded by the info's
				// ID.
				if (itemRow.ProductInputSupported != null)
				{
					product = productDao.GetQuery()
						.Where(x => x.ID == itemRow.ProductInputSupported.ID)
						.AsEnumerable().Take(1).FirstOrDefault();
				}
				else
				{
					var productInfoDao = factory.GetDao<IProductInfoDao>();
					var info = productInfoDao.GetQuery()
						.Where(x => x.ProductName == itemRow.ProductName)
						.AsEnumerable().Take(1).FirstOrDefault();
					if (info != null)
					{
						product = productDao.GetQuery()
							.Where(x => x.ID == info.ID)
							.AsEnumerable().Take(1).FirstOrDefault();
					}
				}

				var isNew = product == null;
				if (isNew)
				{
					// A row with no matching product and no name is skipped entirely, so nothing
					// is created or counted.
					if (string.IsNullOrEmpty(itemRow.ProductName))
						continue;

					product = new Product();
					product.ProductCode = string.IsNullOrEmpty(itemRow.ProductCode) ? string.Empty : itemRow.ProductCode;
					product.ProductName = itemRow.ProductName;
					product.ProductKana = string.Empty;
					product.Unit = string.IsNullOrEmpty(itemRow.Unit) ? string.Empty : itemRow.Unit;

					// For taxable rows, a detailed row's own tax counting overrides the form's,
					// e.g. TaxIncluded with Each 1100 gives EachWithTax 1100 and EachWithoutTax
					// null.
					if (itemRow.TaxRateTypeID != exemptionTaxRateTypeId)
					{
						var taxCounting = this.TaxCounting.Value;
						var detailedRow = itemRow as FormDetailedItemRowDataViewModel;
						if (detailedRow != null)
							taxCounting = detailedRow.TaxCounting;

						product.EachWithTax = taxCounting == Obtato.Seikyu.Model.TaxCounting.TaxIncluded ? itemRow.Each : (decimal?)null;
						product.EachWithoutTax = taxCounting == Obtato.Seikyu.Model.TaxCounting.TaxIncluded ? (decimal?)null : itemRow.Each;
						// First throws if the row's tax rate type ID is not in the cached list.
						product.TaxTypeID = this.TaxRateTypeUtility.CachedTaxRateTypeList
							.Where(x => x.ID == itemRow.TaxRateTypeID)
							.AsEnumerable().First().TaxTypeID;
					}
					else
					{
						// Exempt rows always store the price as without-tax and take the exemption
						// tax type.
						product.EachWithoutTax = itemRow.Each;
						product.TaxTypeID = this.TaxTypeUtility.GetTaxExemptionTaxType().ID;
					}

					product.Memo = string.Empty;
					product.DateUpdated = DateTime.Now;
					product.DateCreated = product.DateUpdated;
					product.Rating = 0;
					product.UserDefined = false;
					product.FrecencyScore = 0;
				}

				product.UsedCount += 1;
				// Sliding window: when the history already holds 10 dates, the oldest is dropped
				// before today's is added.
				if (product.UsedDates.Count == UsedDatesMax)
					product.UsedDates.RemoveAt(0);
				product.UsedDates.Add(DateTime.Now);
				// Scored after the count and dates change, so the score includes this use.
				product.FrecencyScore = FrecencyManager.GetFrecencyScore(product);

				if (isNew)
					productDao.Create(product);
				else
					productDao.Update(product);

				if (isNew && product != null)
					addedProducts.Add(product);
			}

			// Sent even when the list is empty.
			Mediator.Instance.NotifyColleagues<List<Product>>("AddProductMessage", addedProducts);
		}

		/// <summary>
		/// 汎用入力の文字列を登録・更新します
		/// </summary>
		/// <typeparam name="T">汎用入力のDAO</typeparam>
		/// <param name="factory">DAOファクトリ</param>
		/// <param name="text">入力文字列</param>
		private void RegisterGeneralInput<T>(IDaoFactory factory, string text) where T : IDao<GeneralInput>
		{
			T dao = factory.GetDao<T>();
			var generalInput = dao.GetQuery()
				.Where(x => x.Text == text)
				.AsEnumerable().Take(1).FirstOrDefault();

			var isNew = generalInput == null;
			if (isNew)
			{
				// Empty text is stored only if a matching entry already exists.
				if (string.IsNullOrEmpty(text))
					return;

				generalInput = new GeneralInput();
			}

			generalInput.Text = text;
			generalInput.UsedCount += 1;
			if (generalInput.UsedDates.Count == UsedDatesMax)
				generalInput.UsedDates.RemoveAt(0);
			generalInput.UsedDates.Add(DateTime.Now);
			generalInput.FrecencyScore = FrecencyManager.GetFrecencyScore(generalInput);

			if (isNew)
			{
				dao.Create(generalInput);
				return;
			}
			dao.Update(generalInput);
		}

		private delegate void ZipDelegate();
    }
}
