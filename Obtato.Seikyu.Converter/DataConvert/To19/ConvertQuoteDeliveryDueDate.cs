/*
 * Runs the generic-input base conversion for quote delivery due dates, using the 18 and 20 DAO
 * types and a fixed GUID.
 */
using System;
using Obtato.Seikyu.Converter.Seikyu18.Data.DataSource;
using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource;

namespace Obtato.Seikyu.Converter.DataConvert.To19
{
    class ConvertQuoteDeliveryDueDate : To19ConvertGeneralInputBase<Seikyu18.Data.DataSource.IQuoteDeliveryDueDateDao, Seikyu20.Data.DataSource.IQuoteDeliveryDueDateDao>
    {
        private const string ID = "{01E18BAC-3B7D-46E0-812C-F3E8B9785D72}";

        internal void Convert()
        {
            // Resolves to the base Convert(Guid) overload through the argument type.
            Convert(new Guid(ID));
        }
    }
}
