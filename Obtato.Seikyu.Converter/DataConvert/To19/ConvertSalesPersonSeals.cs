/*
 * Rebuilds sales person seals in the 19 database. Seals with frecency data are read from the 18
 * database, the CommonStorage row with the fixed ID is deleted on the 19 connection, and each seal
 * is mapped by hand with ConvertSalesPersonSealModel and added through Create. Mapping is done
 * property by property rather than through ConversionModelType. Errors inside the try become
 * ConverterException.
 */
using System;
using Obtato.Seikyu.Converter.Seikyu18.Model;
using Obtato.Seikyu.Converter.Seikyu18.Data.DataSource;
using Obtato.Seikyu.Converter.Seikyu20.Model;
using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource;
using Obtato.Seikyu.Converter.Utilities;
using Obtato.Seikyu.PresentationCore.DataConvert;

namespace Obtato.Seikyu.Converter.DataConvert.To19
{
    class ConvertSalesPersonSeals : To19ConvertBasicBase
    {
        private const string DELETE_SALES_PERSON_SEALS_TEXT =
        "Delete From CommonStorage Where ID = '{8221C964-8C1E-4E63-8C4B-FB32A1B48A74}'";

        internal override void Convert()
        {
            // Queried before the try, so a failure in GetQuery itself is not wrapped.
            var salesPersonSeals18 =  Seikyu18DataAccess.GetQuery<Obtato.Seikyu.Converter.Seikyu18.Model.SalesPersonSealWithFrecency, Obtato.Seikyu.Converter.Seikyu18.Data.DataSource.ISalesPersonSealDao>(Seikyu18DBConnection);

            try
            {
                // Executed once before any seal is created; a failure here skips all inserts.
                base.ExecuteNonQuery(Seikyu19DBConnection, DELETE_SALES_PERSON_SEALS_TEXT);
                foreach (var salesPersonSeal in salesPersonSeals18)
                {
                    Seikyu19DataAccess.ExecuteAction(Seikyu19DBConnection, x =>
                    {
                        var SalesPersonSealDao = x.GetDao<Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.ISalesPersonSealDao>();
                        // Overload resolution picks the WithFrecency version, since the loop
                        // variable comes from the WithFrecency query.
                        var salesPersonSeal20 = ConvertSalesPersonSealModel(salesPersonSeal);
                        SalesPersonSealDao.Create(salesPersonSeal20);
                    });
                }
            }
            catch (Exception ex)
            {
                throw new ConverterException(ex.Message, ex);
            }
        }
        /// <summary>
        /// Assigns six properties one to one: FrecencyScore, ImageID, IsImage, SealString,
        /// UsedCount and UsedDates. Any other property of the 20 model keeps its default value, so
        /// a property added to either model must be added here by hand.
        /// </summary>
        private Obtato.Seikyu.Converter.Seikyu20.Model.SalesPersonSealWithFrecency ConvertSalesPersonSealModel(Obtato.Seikyu.Converter.Seikyu18.Model.SalesPersonSealWithFrecency salePersonSeal18)
        {
            var salePersonSeal20 = new Obtato.Seikyu.Converter.Seikyu20.Model.SalesPersonSealWithFrecency()
            {
                FrecencyScore = salePersonSeal18.FrecencyScore,
                ImageID = salePersonSeal18.ImageID,
                IsImage = salePersonSeal18.IsImage,
                SealString = salePersonSeal18.SealString,
                UsedCount = salePersonSeal18.UsedCount,
                UsedDates = salePersonSeal18.UsedDates

            };
            return salePersonSeal20;
        }

        /// <summary>
        /// Overload for a plain seal that carries over only ImageID, IsImage and SealString.
        /// </summary>
        internal Obtato.Seikyu.Converter.Seikyu20.Model.SalesPersonSeal ConvertSalesPersonSealModel(Obtato.Seikyu.Converter.Seikyu18.Model.SalesPersonSeal salesPersonSeal)
        {
            var salesPersonSeal20 = new Obtato.Seikyu.Converter.Seikyu20.Model.SalesPersonSeal
            {
                ImageID = salesPersonSeal.ImageID,
                IsImage = salesPersonSeal.IsImage,
                SealString = salesPersonSeal.SealString
            };
            return salesPersonSeal20;
        }
    }
}
