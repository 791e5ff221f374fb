/*
 * Copies every form read from the Seikyu18 database into the Seikyu19 database. InitConvert
 * prepares the base converter first. The forms are then enumerated, and each is turned into a
 * new-model form by the base class's ConvertFormBaseModel and written through the form DAO in its
 * own ExecuteAction call. Any exception raised while looping or saving is rethrown as
 * ConverterException, with the original as inner exception.
 */
using System;
using Slf;
using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource;
using Obtato.Seikyu.Converter.Seikyu20.Model;
using Obtato.Seikyu.PresentationCore.DataConvert;

namespace Obtato.Seikyu.Converter.DataConvert.To19
{
    internal class ConvertForm : To19ConvertFormsBase
    {
        public ILogger Logger
        {
            get;
            set;
        }

        internal override void Convert()
        {
            // 初期化
            this.InitConvert();

            // 帳票クエリの取得
            var variableItemDao18 = Seikyu18DataAccess.GetQuery<Seikyu18.Model.FormBase, Seikyu18.Data.DataSource.IFormDao>(Seikyu18DBConnection);

            try
            {
                foreach (Seikyu18.Model.FormBase form18 in variableItemDao18)
                {
                    Seikyu19DataAccess.ExecuteAction(Seikyu19DBConnection,
                        _ =>
                        {
                            IFormDao dao = _.GetDao<IFormDao>();
                            Obtato.Seikyu.Converter.Seikyu20.Model.FormBase form19 = this.ConvertFormBaseModel(form18);
                            // A form that converts to null is skipped rather than written.
                            if (form19 != null)
                            {
                                dao.Update(form19);
                            }
                        }
                    );
                }

            }
            catch (Exception e)
            {
                throw new ConverterException(e.Message, e);
            }
        }
    }
}
