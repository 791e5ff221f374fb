/*
 * Replaces the recently created form list in the Seikyu17 database with the Seikyu16 one. A fixed
 * CommonStorage row is deleted first, then each 16 record is converted by ConverModel and added
 * with the Seikyu18 DAO's Create in its own ExecuteAction call.
 */
using System;
using Obtato.Seikyu.Converter.Seikyu16.Data.DataSource;
using Obtato.Seikyu.Converter.Seikyu17;
using Obtato.Seikyu.Converter.Utilities;
using ConverterException = Obtato.Seikyu.PresentationCore.DataConvert.ConverterException;

namespace Obtato.Seikyu.Converter.DataConvert.To17
{
    internal class ConvertRecentlyCreatedForm : To17ConvertBasicBase
    {
        private const string DELETE_COMMON_STORAGE_RECENTLY_CREATED_FORM_TEXT = "Delete From CommonStorage Where ID = '{FB7CDAC7-5578-4FC2-A59A-CC0FE6730721}'";
        internal override void Convert()
        {
            var recentlyCreatedQuery = Seikyu16DataAccess.GetQuery<Seikyu16.Model.RecentlyCreatedForm, IRecentlyCreatedFormDao>(Seikyu16DBConnection);
            try
            {
                // The delete runs once, before any Create and inside the try, so its failure also
                // surfaces as ConverterException.
                ExecuteNonQuery(Seikyu17DBConnection, DELETE_COMMON_STORAGE_RECENTLY_CREATED_FORM_TEXT);
                foreach (var recentlyCreatedForm16 in recentlyCreatedQuery)
                {
                    Seikyu17DataAccess.ExecuteAction(
                        Seikyu17DBConnection,
                        x =>
                        {
                            var recentlyCreatedFormDao = x.GetDao<Seikyu18.Data.DataSource.IRecentlyCreatedFormDao>();
                            var recentlyCreatedForm17 = ConversionModelType.ConverModel<Seikyu18.Model.RecentlyCreatedForm, Seikyu16.Model.RecentlyCreatedForm>(recentlyCreatedForm16);
                            // Records are added with Create, not with Update as the template and
                            // product converters do.
                            recentlyCreatedFormDao.Create(recentlyCreatedForm17);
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
