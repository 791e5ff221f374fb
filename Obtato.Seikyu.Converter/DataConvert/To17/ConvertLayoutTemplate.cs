/*
 * Copies each Seikyu16 layout template into the Seikyu17 database: ConversionModelType.ConverModel
 * turns it into the Seikyu18 layout model, and the Seikyu18 layout DAO's Update writes it, one
 * ExecuteAction call per layout.
 */
using System;
using Obtato.Seikyu.Converter.Seikyu16.Data.DataSource;
using Obtato.Seikyu.Converter.Seikyu17;
using Obtato.Seikyu.Converter.Utilities;
using ConverterException = Obtato.Seikyu.PresentationCore.DataConvert.ConverterException;

namespace Obtato.Seikyu.Converter.DataConvert.To17
{
    internal class ConvertLayoutTemplate : To17ConvertBasicBase
    {
        internal override void Convert()
        {
            var layoutTemplatesQuery = Seikyu16DataAccess.GetQuery<Seikyu16.Model.LayoutBase, ILayoutTemplateDao>(Seikyu16DBConnection);
            try
            {
                foreach (var layout in layoutTemplatesQuery)
                {
                    Seikyu17DataAccess.ExecuteAction(
                        Seikyu17DBConnection,
                        x =>
                        {
                            var model = ConversionModelType.ConverModel<Seikyu18.Model.LayoutBase, Seikyu16.Model.LayoutBase>(layout);
                            var dao = x.GetDao<Seikyu18.Data.DataSource.ILayoutTemplateDao>();
                            dao.Update(model);
                        });
                }
            }
            catch (Exception ex)
            {
                // Failures from the loop or any action are rethrown as ConverterException, keeping
                // the original message and the exception itself as the inner exception.
                throw new ConverterException(ex.Message, ex);
            }
        }

    }
}
