/*
 * Copies every 1.8 customer into the 1.9 database. Each Customer is mapped to the Seikyu20 model
 * by ConversionModelType and written with Update through the 1.9 customer DAO, one ExecuteAction
 * per customer. The first failure stops the loop and is rethrown as ConverterException.
 */
using System;
using Obtato.Seikyu.Converter.Seikyu18.Data.DataSource.Criteria;
using Obtato.Seikyu.Converter.Seikyu18.Model;
using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource;
using Obtato.Seikyu.Converter.Seikyu20.Data.HQL;
using Obtato.Seikyu.Converter.Utilities;
using Obtato.Seikyu.PresentationCore.DataConvert;

namespace Obtato.Seikyu.Converter.DataConvert.To19
{
    class ConvertCustomer : To19ConvertBasicBase
    {
        #region Override

        /// <summary>
        /// 変更処理
        /// </summary>
        internal override void Convert()
        {
            // The 1.8 DAO is written out in full, because the unqualified ICustomerDao here is the
            // Seikyu20 interface imported by the using directive.
            var changedData = Seikyu18DataAccess.GetQuery<Customer, Converter.Seikyu18.Data.DataSource.ICustomerDao>(Seikyu18DBConnection);
           try
            {
                foreach (var customer18 in changedData)
                {
                    Seikyu19DataAccess.ExecuteAction(
                        Seikyu19DBConnection,
                       x =>
                       {
                          var dao = x.GetDao<ICustomerDao>();
                          var model20 = ConversionModelType.ConverModel<Seikyu20.Model.Customer, Seikyu18.Model.Customer>(customer18);
                          // Update is used here, whereas the favorite and general-input
                          // conversions Create rows after a delete.
                          dao.Update(model20);
                       });
                }
            }
            catch (Exception ex)
            {
                throw new ConverterException(ex.Message, ex);
            }
        }

        #endregion
    }
}
