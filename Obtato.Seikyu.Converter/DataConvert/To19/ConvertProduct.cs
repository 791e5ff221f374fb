/*
 * Moves every product row from the 18 database to the 19 database. Each product is mapped to the
 * 20 Product model by ConversionModelType.ConverModel and saved with Update on the 20 product DAO,
 * in a separate ExecuteAction. Exceptions raised in the loop become ConverterException with the
 * inner exception kept.
 */
using System;
using Obtato.Seikyu.Converter.Utilities;
using Obtato.Seikyu.Converter.Seikyu18.Data.DataSource;
using Obtato.Seikyu.Converter.Seikyu18.Model;
using Obtato.Seikyu.Converter.Seikyu20.Model;
using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource;
using Slf;
using Obtato.Seikyu.PresentationCore.DataConvert;

namespace Obtato.Seikyu.Converter.DataConvert.To19
{
    class ConvertProduct : To19ConvertBasicBase
    {
        public ILogger Logger { get; set; }

        internal override void Convert()
        {
            var products18 = Seikyu18DataAccess.GetQuery<Seikyu18.Model.Product, Seikyu18.Data.DataSource.IProductDao>(Seikyu18DBConnection);
            try
            {
                foreach (var product18 in products18)
                {
                    Seikyu19DataAccess.ExecuteAction(Seikyu19DBConnection, x =>
                    {
                        var productDao = x.GetDao<Seikyu20.Data.DataSource.IProductDao>();
                        // Type arguments are target first, then source, matching the other
                        // converters here.
                        var product20 = ConversionModelType.ConverModel<Seikyu20.Model.Product, Seikyu18.Model.Product>(product18);
                        productDao.Update(product20);
                    });
                }
            }
            catch (Exception ex)
            {
                throw new ConverterException(ex.Message, ex);
            }
        }
    }
}
