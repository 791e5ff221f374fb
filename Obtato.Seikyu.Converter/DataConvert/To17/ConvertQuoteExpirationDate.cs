/*
 * Runs the shared general-input conversion for quote expiration dates, pairing the Seikyu16 DAO
 * with its Seikyu18 counterpart.
 */
using System; 
using Obtato.Seikyu.Converter.Seikyu16.Data.DataSource;

namespace Obtato.Seikyu.Converter.DataConvert.To17
{
    internal class ConvertQuoteExpirationDate
        : To17ConvertGeneralInputBase
            <IQuoteExpirationDateDao, Seikyu18.Data.DataSource.IQuoteExpirationDateDao>
    {
        #region define constants

        private const string ID = "{4733BE7F-286D-46C6-ADBD-5F477262E8F4}";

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
