/*
 * Runs the shared general-input conversion for quote deal process entries, pairing the Seikyu16
 * DAO with its Seikyu18 counterpart.
 */
using System; 
using Obtato.Seikyu.Converter.Seikyu16.Data.DataSource;

namespace Obtato.Seikyu.Converter.DataConvert.To17
{
    internal class ConvertQuoteDealProcess
        : To17ConvertGeneralInputBase
            <IQuoteDealProcessDao, Seikyu18.Data.DataSource.IQuoteDealProcessDao>
    {
        #region define constants

        private const string ID = "{3D53DC52-202F-4B68-B358-C07AE3538F85}";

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
