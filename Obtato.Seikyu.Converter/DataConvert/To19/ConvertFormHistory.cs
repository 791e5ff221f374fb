/*
 * Copies every 1.8 form-history record into the 1.9 database, one record at a time. Each record's
 * form is rebuilt through the shared form conversion in the base class and then written with
 * Update.
 */
#region
using System;
using System.Linq;
using Obtato.Seikyu.BizLogic.Data;
using Obtato.Seikyu.Converter.Seikyu18.Model;
using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource;
#endregion

namespace Obtato.Seikyu.Converter.DataConvert.To19
{
    /// <summary>
    /// 帳票の変換
    /// </summary>
    internal class ConvertFormHistory : To19ConvertFormsBase
    {
        /// <summary>
        /// 1.9のDBへ変換.
        /// </summary>
        internal override void Convert()
        {
            // This must run first, because the rounding fallback used for delivery-invoice forms
            // is read from the 1.8 settings here.
            InitConvert();

            // Only the IDs are projected here, and the query runs when the foreach below
            // enumerates it. Each full record is then fetched by ID inside the 1.9 action.
            var historyIds = Seikyu18DataAccess
                .GetQuery<FormHistoryInfo, Seikyu18.Data.DataSource.IFormHistoryInfoDao>((Seikyu18DBConnection))
                .Select(x => x.ID);

            try
            {
                foreach (var historyId in historyIds)
                {
                    // Each history record is converted and written in its own ExecuteAction call
                    // on the 1.9 connection.
                    Seikyu19DataAccess.ExecuteAction(
                        Seikyu19DBConnection, x =>
                                              {
                                                  x.GetDao<ILayoutTemplateDao>();
                                                  var historyForm18 = Seikyu18DataAccess.GetQuery<FormHistory, Seikyu18.Data.DataSource.IFormHistoryDao>(Seikyu18DBConnection)
                                                      .First(f => f.ID == historyId);
                                                  // The converted history keeps the 1.8 ID, and its
                                                  // form is converted according to the form's runtime
                                                  // type.
                                                  var formHistory19 = ConvertFormBaseModel(historyForm18);
                                                  var dao = x.GetDao<IFormHistoryDao>();
                                                  dao.Update(formHistory19);
                                              });
                }
            }
            catch (Exception ex)
            {
                // The first failing record stops the loop, so records already written stay in
                // place. The original message and exception are kept inside the
                // ConverterException.
                throw new Obtato.Seikyu.PresentationCore.DataConvert.ConverterException(ex.Message, ex);
            }
        }

        /// <summary>
        /// 帳票モデルへ変換
        /// </summary>
        private Seikyu20.Model.FormHistory ConvertFormBaseModel(FormHistory formHistory18)
        {
            // Only the ID and the form are set on the new history. The overload taking a FormBase
            // dispatches by type and throws ConverterException for unsupported forms.
            return new Seikyu20.Model.FormHistory
                   {
                       ID = formHistory18.ID
                                                             , Form = ConvertFormBaseModel(formHistory18.Form)
                   };
        }
    }
}
