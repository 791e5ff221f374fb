/*
 * Runs the shared general-input conversion for quote delivery due dates, pairing the Seikyu16 DAO
 * with its Seikyu18 counterpart.
 */
using System; 
using Obtato.Seikyu.Converter.Seikyu16.Data.DataSource;

namespace Obtato.Seikyu.Converter.DataConvert.To17
{
    internal class ConvertQuoteDeliveryDueDate
        : To17ConvertGeneralInputBase
            <IQuoteDeliveryDueDateDao, Seikyu18.Data.DataSource.IQuoteDeliveryDueDateDao>
    {
        #region define constants

        private const string ID = "{01E18BAC-3B7D-46E0-812C-F3E8B9785D72}";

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
