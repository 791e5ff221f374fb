/*
 * Copies each form template from the Seikyu16 database into the Seikyu17 database, with one
 * ExecuteAction call per template. Inside each action the 16 layouts are searched for one whose ID
 * equals the form's LayoutID, and InsertLayoutTemplate is called when none matches. The form is
 * then mapped by ConvertFormBaseModel and written with the Seikyu18 form DAO's Update.
 */
using System;
using System.Linq;
using Obtato.Seikyu.Converter.Seikyu16.Data.DataSource;
using Obtato.Seikyu.Converter.Seikyu17;
using ConverterException = Obtato.Seikyu.PresentationCore.DataConvert.ConverterException;

namespace Obtato.Seikyu.Converter.DataConvert.To17
{
    internal class ConvertFormTemplate : To17ConvertFormsBase
    {
        internal override void Convert()
        {
            var formTemplatesQuery = Seikyu16DataAccess.GetQuery<Seikyu16.Model.FormBase, IFormTemplateDao>(Seikyu16DBConnection);
            try
            {
                foreach (var formTemplate16 in formTemplatesQuery)
                {
                    Seikyu17DataAccess.ExecuteAction(
                        Seikyu17DBConnection,
                        x =>
                            {
                                var layoutTempDao =
                                    x.GetDao<Seikyu18.Data.DataSource.ILayoutTemplateDao>();

                                // The layout query is issued again for every form template; ToList
                                // fixes its result so the count below reads a materialized list.
                                var layoutTemplate = Seikyu16DataAccess.GetQuery
                                    <Seikyu16.Model.LayoutBase, ILayoutTemplateDao>(Seikyu16DBConnection).Where(
                                        lt => lt.ID == formTemplate16.LayoutID).ToList();

                                // Zero matches means the form's LayoutID names no 16 layout; the
                                // empty list is handed on together with the form.
                                if (layoutTemplate.Count() == 0)
                                {
                                    InsertLayoutTemplate(layoutTempDao, layoutTemplate, formTemplate16);
                                }

                                var formTempDao =
                                    x.GetDao<Seikyu18.Data.DataSource.IFormTemplateDao>();
                                var formTemp = ConvertFormBaseModel(formTemplate16);
                                formTempDao.Update(formTemp);
                            });
                }
            }
            catch (Exception ex)
            {
                // Any exception reaching here is rethrown as ConverterException, keeping its
                // message and itself as inner exception.
                throw new ConverterException(ex.Message, ex);
            }
        }
    }
}
