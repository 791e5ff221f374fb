/*
 * Runs the shared general-input conversion for quote delivery places, pairing the Seikyu16 DAO
 * with its Seikyu18 counterpart.
 */
using System;
using Obtato.Seikyu.Converter.Seikyu16.Data.DataSource;

namespace Obtato.Seikyu.Converter.DataConvert.To17
{
    internal class ConvertQuoteDeliveryPlace
        : To17ConvertGeneralInputBase<IQuoteDeliveryPlaceDao, Seikyu18.Data.DataSource.IQuoteDeliveryPlaceDao>
    {
        #region define constants

        private const string ID = "{8A4D9A82-D0C2-4FF1-8D06-27E11290CFE6}";

        #endregion

        #region public methods

        internal void Convert()
        {
            // The constant is parsed on each call; a malformed string would throw FormatException.
            Convert(new Guid(ID));
        }

        #endregion
    }
}
