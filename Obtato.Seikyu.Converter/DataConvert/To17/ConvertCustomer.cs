/*
 * Copies every customer from the 16 database into the 17 database. It converts each customer to
 * the 18 model type and calls Update on the 18 customer DAO.
 */
using System;

using Obtato.Seikyu.PresentationCore.DataConvert;

namespace Obtato.Seikyu.Converter.DataConvert.To17
{
    internal class ConvertCustomer : To17ConvertBasicBase
    {
        /// <summary>
        /// Customers are read from the Seikyu16 connection and updated in the Seikyu17 database.
        /// </summary>
        internal override void Convert()
        {
            // 顧客
            var list1 = this.Seikyu16DataAccess.GetQuery<Seikyu16.Model.Customer, Seikyu16.Data.DataSource.ICustomerDao>(this.Seikyu16DBConnection);
            // A failure in reading or in any update ends the loop, so customers after the failing
            // one are not processed.
            try
            {
                foreach (var customer16 in list1)
                {
                    // Each customer is written in its own ExecuteAction call on the 17 connection.
                    this.Seikyu17DataAccess.ExecuteAction(this.Seikyu17DBConnection,
                                                              x =>
                                                              {
                                                                  var y = x.GetDao<Seikyu18.Data.DataSource.ICustomerDao>();
                                                                  // The conversion runs inside the action, so a
                                                                  // mapping failure is raised from ExecuteAction as
                                                                  // well.
                                                                  var customer18 = Utilities.ConversionModelType.ConverModel<Seikyu18.Model.Customer, Seikyu16.Model.Customer>(customer16);
                                                                  y.Update(customer18);
                                                              });
                }
            }
            catch (Exception e)
            {
                // A ConverterException thrown inside the loop is wrapped again here, inside a new
                // ConverterException.
                throw new ConverterException(e.Message, e);
            }
        }
    }
}
