/*
 * Runs the shared general-input conversion for salespersons, pairing the Seikyu16 DAO with its
 * Seikyu18 counterpart.
 */
using System; 
using Obtato.Seikyu.Converter.Seikyu16.Data.DataSource;

namespace Obtato.Seikyu.Converter.DataConvert.To17
{
    internal class ConvertSalesPerson
        : To17ConvertGeneralInputBase
            <ISalesPersonDao, Seikyu18.Data.DataSource.ISalesPersonDao>
    {
        #region define constants

        private const string ID = "{C090A0D6-4D9A-4848-9474-BA81BFDD5FEA}";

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
