/*
 * Converts quote deal process entries by handing a fixed GUID to the generic-input base
 * conversion, which is typed on the 18 and 20 quote deal process DAOs.
 */
using System;
using System.Text;
using Obtato.Seikyu.Converter.Seikyu18.Model;
using Obtato.Seikyu.Converter.Seikyu18.Data.DataSource;
using Obtato.Seikyu.Converter.Seikyu20.Model;
using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource;

namespace Obtato.Seikyu.Converter.DataConvert.To19
{
    class ConvertQuoteDealProcess : To19ConvertGeneralInputBase<Seikyu18.Data.DataSource.IQuoteDealProcessDao, Seikyu20.Data.DataSource.IQuoteDealProcessDao>
    {
        /// <summary>
        /// Parsed by new Guid in Convert; the braced form is accepted by that constructor.
        /// </summary>
        private const string ID = "{3D53DC52-202F-4B68-B358-C07AE3538F85}";

        internal void Convert()
        {
            base.Convert(new Guid(ID));
        }
    }
}
