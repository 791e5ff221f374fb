/*
 * Copies every form template from the 18 database into the 19 database, each one inside its own
 * ExecuteAction on the 19 connection. For each template, the 18 layout templates are queried again
 * and filtered to the one whose ID equals the template's LayoutID. When none matches,
 * InsertLayoutTemplate runs before the form is converted with ConvertFormBaseModel and written
 * through Update on the 20-typed form DAO. The base InitConvert must run first, before the 18
 * query.
 */
using System;
using System.Linq;
using Obtato.Seikyu.Converter.Seikyu18.Model;
using Obtato.Seikyu.Converter.Seikyu18.Data.DataSource;
using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource;
using Obtato.Seikyu.Converter.Utilities;
using Obtato.Seikyu.PresentationCore.DataConvert;

namespace Obtato.Seikyu.Converter.DataConvert.To19
{
    class ConvertFormTemplate : To19ConvertFormsBase
    {
        internal override void Convert()
        {
            base.InitConvert();
            var formTemplates18 = Seikyu18DataAccess.GetQuery<FormBase, Seikyu18.Data.DataSource.IFormTemplateDao>(Seikyu18DBConnection);

            try
            {
                foreach (var formTemplate18 in formTemplates18)
                {
                    Seikyu19DataAccess.ExecuteAction(Seikyu19DBConnection, x =>
                        {
                            var layoutDao = x.GetDao<Seikyu20.Data.DataSource.ILayoutTemplateDao>();
                            // The layout query is issued again for each form template, inside that
                            // template's action.
                            var layouts18 = Seikyu18DataAccess.GetQuery<LayoutBase, Seikyu18.Data.DataSource.ILayoutTemplateDao>(Seikyu18DBConnection)
                                                               .Where(lt => lt.ID == formTemplate18.LayoutID).ToList();

                            // Reached with an empty list, e.g. a form whose LayoutID matches no 18
                            // layout; InsertLayoutTemplate is still called before the form is
                            // written.
                            if (layouts18.Count() == 0)
                            {
                                InsertLayoutTemplate(layoutDao, layouts18, formTemplate18);
                            }

                            var formDao = x.GetDao<Seikyu20.Data.DataSource.IFormTemplateDao>();

                            var formTemplate20 = ConvertFormBaseModel(formTemplate18);
                            formDao.Update(formTemplate20);
                        });
                }
            }
            catch (Exception ex)
            {
                // Keeps the original message and passes the caught exception as the inner
                // exception, so the first failing template stops the loop.
                throw new ConverterException(ex.Message, ex);
            }

        }
    }
}
