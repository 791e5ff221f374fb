/*
 * Runs the shared general-input conversion for quote subjects, pairing the Seikyu16 DAO with its
 * Seikyu18 counterpart.
 */
using System; 
using Obtato.Seikyu.Converter.Seikyu16.Data.DataSource;

namespace Obtato.Seikyu.Converter.DataConvert.To17
{
    internal class ConvertQuoteSubject
        : To17ConvertGeneralInputBase<IQuoteSubjectDao, Seikyu18.Data.DataSource.IQuoteSubjectDao>
    {
        #region define constants

        private const string ID = "{5C422FB9-ABD1-4643-9952-1536F74B7784}";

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
