/*
 * Reads all layout templates from the 18 database and, one action per layout on the 19 connection,
 * maps each to a 20 LayoutBase with ConversionModelType.ConverModel and writes it through Update
 * on the 20 layout DAO. A failure inside the loop is rethrown as ConverterException carrying the
 * same message.
 */
using System;
using Obtato.Seikyu.Converter.Seikyu18.Model;
using Obtato.Seikyu.Converter.Seikyu18.Data.DataSource;
using Obtato.Seikyu.Converter.Seikyu20.Model;
using Obtato.Seikyu.Converter.Utilities;
using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource;
using Obtato.Seikyu.PresentationCore.DataConvert;

namespace Obtato.Seikyu.Converter.DataConvert.To19
{
    class ConvertLayoutTemplate : To19ConvertBasicBase
    {
        internal override void Convert()
        {
            var layouts18 = Seikyu18DataAccess.GetQuery<Seikyu18.Model.LayoutBase, Seikyu18.Data.DataSource.ILayoutTemplateDao>(Seikyu18DBConnection);
            try
            {
                foreach (var layout in layouts18)
                {
                    Seikyu19DataAccess.ExecuteAction(Seikyu19DBConnection, x =>
                        {
                            // ConverModel takes the target type first and the source type second.
                            var layout20 = ConversionModelType.ConverModel<Seikyu20.Model.LayoutBase, Seikyu18.Model.LayoutBase>(layout);
                            var layoutDao = x.GetDao<Seikyu20.Data.DataSource.ILayoutTemplateDao>();
                            layoutDao.Update(layout20);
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
