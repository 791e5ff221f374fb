/*
 * Copies each Seikyu16 product into the Seikyu17 database. ConvertProduct17 maps it field by field
 * to a Seikyu18 product, which the Seikyu18 product DAO receives through Update inside that
 * product's own ExecuteAction call. Exceptions from the loop are rethrown as ConverterException
 * with the original kept as inner exception.
 */
using System;
using Slf;
using Obtato.Seikyu.Converter.Seikyu16.Data.DataSource;
using Obtato.Seikyu.Converter.Seikyu17;
using Obtato.Seikyu.Converter.Seikyu18.Model;
using ConverterException = Obtato.Seikyu.PresentationCore.DataConvert.ConverterException;

namespace Obtato.Seikyu.Converter.DataConvert.To17
{
    internal class ConvertProduct : To17ConvertBasicBase
    {
        public ILogger Logger { get; set; }

        internal override void Convert()
        {
            var productsQuery = Seikyu16DataAccess.GetQuery<Seikyu16.Model.Product, IProductDao>(Seikyu16DBConnection);
            try
            {
                foreach (var product16 in productsQuery)
                {
                    Seikyu17DataAccess.ExecuteAction(
                        Seikyu17DBConnection,
                        x =>
                            {
                                var productDao = x.GetDao<Seikyu18.Data.DataSource.IProductDao>();
                                // Mapping happens before Update, so an exception while mapping
                                // stops this product before its Update call.
                                var model = ConvertProduct17(product16);
                                productDao.Update(model);
                            });
                }
            }
            catch (Exception ex)
            {
                throw new ConverterException(ex.Message, ex);
            }
           
        }

        /// <summary>
        /// Builds the new model by direct assignment: ID, codes, names, prices, tax type, usage
        /// statistics and dates carry over unchanged, so the 18 record keeps the 16 record's ID.
        /// ReductionType is the one property set to null rather than copied.
        /// </summary>
        private Seikyu18.Model.Product ConvertProduct17(Seikyu16.Model.Product product16)
        {
            return new Seikyu18.Model.Product
            {
                ID = product16.ID,
                ProductCode = product16.ProductCode,
                ProductKana = product16.ProductKana,
                ProductName = product16.ProductName,
                Unit = product16.Unit,
                EachWithTax = product16.EachWithTax,
                EachWithoutTax = product16.EachWithoutTax,
                TaxTypeID = product16.TaxTypeID,
                ReductionType = null,
                Memo = product16.Memo,
                DateUpdated = product16.DateUpdated,
                DateCreated = product16.DateCreated,
                FrecencyScore = product16.FrecencyScore,
                UsedCount = product16.UsedCount,
                UsedDates = product16.UsedDates,
                Rating = product16.Rating,
                UserDefined = product16.UserDefined
            };
        }
    }
    
        
}
