/*
 * Rebuilds the recently created form list in the 19 database. The 18 entries are read first, then
 * the CommonStorage row with the fixed ID is deleted on the 19 connection, and each 18 entry is
 * mapped by ConverModel and added with Create. The delete precedes every Create, so the entries
 * written here follow the removal of the existing row.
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
    class ConvertRecentlyCreatedForm : To19ConvertBasicBase
    {
        private const string DELETE_COMMON_STORAGE_RECENTLY_CREATED_FORM_TEXT =
        "Delete From CommonStorage Where ID = '{FB7CDAC7-5578-4FC2-A59A-CC0FE6730721}'";

        internal override void Convert()
        {
            // This call is outside the try, so an exception thrown by GetQuery itself is not
            // wrapped in ConverterException.
            var recentlyCreatedForm18 = Seikyu18DataAccess.GetQuery<Seikyu18.Model.RecentlyCreatedForm, Seikyu18.Data.DataSource.IRecentlyCreatedFormDao>(Seikyu18DBConnection);
            try
            {
                // Runs once, before the loop; if the delete fails, no entry is created.
                base.ExecuteNonQuery(Seikyu19DBConnection, DELETE_COMMON_STORAGE_RECENTLY_CREATED_FORM_TEXT);

                foreach (var recentlyCreatedForm in recentlyCreatedForm18)
                {
                    Seikyu19DataAccess.ExecuteAction(Seikyu19DBConnection, x =>
                    {
                        var recentlyCreatedDao = x.GetDao<Seikyu20.Data.DataSource.IRecentlyCreatedFormDao>();
                        var recentlyCreatedForm20 = ConversionModelType.ConverModel<Seikyu20.Model.RecentlyCreatedForm, Seikyu18.Model.RecentlyCreatedForm>(recentlyCreatedForm);
                        // Create rather than Update is used, after the delete above.
                        recentlyCreatedDao.Create(recentlyCreatedForm20);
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
