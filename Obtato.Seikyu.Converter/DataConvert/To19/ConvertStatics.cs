/*
 * Converts each statics record by serializing the 18 object to bytes and extracting a 20 Statics
 * from those bytes, then saves it through Update on the 19 connection. Each record gets its own
 * ExecuteAction, and failures are rethrown as ConverterException.
 */
using System;
using Obtato.Seikyu.Converter.Seikyu18.Data.DataSource;
using Obtato.Seikyu.PresentationCore.DataConvert;
using Obtato.Seikyu.Converter.Seikyu18.Model;
using Obtato.Seikyu.Converter.Seikyu20.Model;
using Obtato.Seikyu.Converter.Utilities;
using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource;

namespace Obtato.Seikyu.Converter.DataConvert.To19
{
    class ConvertStatics : To19ConvertBasicBase
    {
        internal override void Convert()
        {
            var statics18 = Seikyu18DataAccess.GetQuery<Seikyu18.Model.Statics, Seikyu18.Data.DataSource.IStaticsDao>(Seikyu18DBConnection);
            try
            {
                foreach (var statics in statics18)
                {
                    Seikyu19DataAccess.ExecuteAction(Seikyu19DBConnection, x =>
                        {
                            // Unlike the other converters, no ConverModel is used; the 20 object
                            // comes from a byte round trip, so the 20 type must read what
                            // Serialize writes for the 18 type.
                            var bytes = ConversionModelType.Serialize(statics);
                            var statics20 = ConversionModelType.ExtractFrom<Seikyu20.Model.Statics>(bytes);
                            var staticsDao = x.GetDao<Seikyu20.Data.DataSource.IStaticsDao>();
                            staticsDao.Update(statics20);
                        });
                }
            }
            catch (Exception ex)
            {
                throw new ConverterException(ex.Message, ex);
            }
        }
    }
}
