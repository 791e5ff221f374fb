/*
 * Converts sales person data by passing a fixed GUID to the generic-input base conversion, which
 * works with the 18 and 20 sales person DAO types.
 */
using System;
using System.Text;
using Obtato.Seikyu.Converter.Seikyu18.Model;
using Obtato.Seikyu.Converter.Seikyu18.Data.DataSource;
using Obtato.Seikyu.Converter.Seikyu20.Model;
using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.PresentationCore.DataConvert;
using Obtato.Seikyu.Converter.Utilities;


namespace Obtato.Seikyu.Converter.DataConvert.To19
{
    class ConvertSalesPerson : To19ConvertGeneralInputBase<Seikyu18.Data.DataSource.ISalesPersonDao, Seikyu20.Data.DataSource.ISalesPersonDao>
    {
        private const string ID = "{C090A0D6-4D9A-4848-9474-BA81BFDD5FEA}";

        internal void Convert()
        {
            // The GUID is built from the constant string on each call.
            base.Convert(new Guid(ID));
        }
    }
}
