/*
 * Converts quote delivery places through the generic-input base class, passing the fixed GUID
 * below as the key and the 18 and 20 DAO types as generic arguments.
 */
using System;
using Obtato.Seikyu.Converter.Seikyu18.Model;
using Obtato.Seikyu.Converter.Seikyu18.Data.DataSource;
using Obtato.Seikyu.Converter.Seikyu20.Model;
using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource;

namespace Obtato.Seikyu.Converter.DataConvert.To19
{
    class ConvertQuoteDeliveryPlace : To19ConvertGeneralInputBase<Seikyu18.Data.DataSource.IQuoteDeliveryPlaceDao, Seikyu20.Data.DataSource.IQuoteDeliveryPlaceDao>
    {
        /// <summary>
        /// Turned into a Guid on each call to Convert.
        /// </summary>
        private const string ID = "{8A4D9A82-D0C2-4FF1-8D06-27E11290CFE6}";

        internal void Convert()
        {
            Convert(new Guid(ID));
        }
    }


}
