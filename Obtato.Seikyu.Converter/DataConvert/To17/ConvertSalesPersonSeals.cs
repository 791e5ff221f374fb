/*
 * Rebuilds the salesperson seal list in the Seikyu17 database from the Seikyu16 seals that carry
 * frecency data. A fixed CommonStorage row is deleted once, then each 16 seal is mapped by
 * ConvertSalesPersonSealModel and added through the Seikyu18 seal DAO's Create in its own
 * ExecuteAction call. Any exception reaching the catch becomes a ConverterException.
 */
using System;
using Obtato.Seikyu.Converter.Seikyu16.Data.DataSource;
using Obtato.Seikyu.Converter.Seikyu17;
using Obtato.Seikyu.Converter.Seikyu18.Model;
using Obtato.Seikyu.Converter.Utilities;
using ConverterException = Obtato.Seikyu.PresentationCore.DataConvert.ConverterException;

namespace Obtato.Seikyu.Converter.DataConvert.To17
{
    internal class ConvertSalesPersonSeals : To17ConvertBasicBase
    {
        private const string DELETE_SALES_PERSON_SEALS_TEXT = "Delete From CommonStorage Where ID = '{8221C964-8C1E-4E63-8C4B-FB32A1B48A74}'";
        #region Methods
        internal override void Convert()
        {
            var salesPersonSealsQuery = Seikyu16DataAccess.GetQuery<Seikyu16.Model.SalesPersonSealWithFrecency, ISalesPersonSealDao>(Seikyu16DBConnection);
            try
            {
                // The delete precedes the loop, so it happens even when the 16 query yields no
                // seals.
                ExecuteNonQuery(Seikyu17DBConnection, DELETE_SALES_PERSON_SEALS_TEXT);
                foreach (var salesPersonSeal in salesPersonSealsQuery)
                {
                    Seikyu17DataAccess.ExecuteAction(
                        Seikyu17DBConnection,
                        x =>
                        {
                            var salesPersonSealDao = x.GetDao<Seikyu18.Data.DataSource.ISalesPersonSealDao>();
                            // Overload resolution picks the private frecency variant, because the
                            // query yields Seikyu16.Model.SalesPersonSealWithFrecency.
                            var salesPersonSeal17 = ConvertSalesPersonSealModel(salesPersonSeal);
                            salesPersonSealDao.Create(salesPersonSeal17);
                        });
                }
            }
            catch (Exception ex)
            {
                throw new ConverterException(ex.Message, ex);
            }

        }

        /// <summary>
        /// Copies the seal text, image flag and image ID plus the frecency score, use count and use
        /// dates; no other property is assigned on the new model.
        /// </summary>
        private SalesPersonSealWithFrecency ConvertSalesPersonSealModel(Seikyu16.Model.SalesPersonSealWithFrecency salePersonSeal16)
        {
            return new SalesPersonSealWithFrecency
                       {
                           FrecencyScore = salePersonSeal16.FrecencyScore,
                           ImageID = salePersonSeal16.ImageID,
                           IsImage = salePersonSeal16.IsImage,
                           SealString = salePersonSeal16.SealString,
                           UsedCount = salePersonSeal16.UsedCount,
                           UsedDates = salePersonSeal16.UsedDates
                       };
        }

        /// <summary>
        /// Plain seal variant: copies only ImageID, IsImage and SealString and leaves usage
        /// statistics at the new object's defaults.
        /// </summary>
        internal SalesPersonSeal ConvertSalesPersonSealModel(Seikyu16.Model.SalesPersonSeal salesPersonSeal)
        {
            return new SalesPersonSeal
                       {
                           ImageID = salesPersonSeal.ImageID,
                           IsImage = salesPersonSeal.IsImage,
                           SealString = salesPersonSeal.SealString,
                       };
        }
        #endregion
        
    }
}
