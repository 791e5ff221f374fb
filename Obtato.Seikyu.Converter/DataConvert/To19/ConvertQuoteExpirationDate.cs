/*
 * Delegates conversion of quote expiration dates to the generic-input base, keyed by a fixed GUID
 * and typed on the 18 and 20 DAO interfaces.
 */
using System;
using System.Text;
using Obtato.Seikyu.Converter.Seikyu18.Data.DataSource;
using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource;

namespace Obtato.Seikyu.Converter.DataConvert.To19
{
    class ConvertQuoteExpirationDate : To19ConvertGeneralInputBase<Seikyu18.Data.DataSource.IQuoteExpirationDateDao, Seikyu20.Data.DataSource.IQuoteExpirationDateDao>
    {
        private const string ID = "{4733BE7F-286D-46C6-ADBD-5F477262E8F4}";

        internal void Convert()
        {
            // Calls the base overload explicitly.
            base.Convert(new Guid(ID));
        }
    }
}
