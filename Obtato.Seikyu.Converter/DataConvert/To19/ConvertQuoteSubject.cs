/*
 * Converts quote subjects by calling the generic-input base conversion with a fixed GUID and the
 * 18 and 20 subject DAO types.
 */
using System;
using System.Text;
using Obtato.Seikyu.Converter.Seikyu18.Data.DataSource;
using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource;

namespace Obtato.Seikyu.Converter.DataConvert.To19
{
    class ConvertQuoteSubject : To19ConvertGeneralInputBase<Seikyu18.Data.DataSource.IQuoteSubjectDao, Seikyu20.Data.DataSource.IQuoteSubjectDao>
    {
        private const string ID = "{5C422FB9-ABD1-4643-9952-1536F74B7784}";

        internal void Convert()
        {
            // The GUID string is parsed here on each call.
            base.Convert(new Guid(ID));
        }
    }
}
