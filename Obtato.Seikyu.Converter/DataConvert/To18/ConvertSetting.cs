/*
 * Reads the first Setting record from the Seikyu18 database and writes it back through the setting
 * DAO inside ExecuteAction, so the stored row passes once through the DAO's Update.
 */
using System;
using System.Linq;
using Obtato.Seikyu.PresentationCore.DataConvert;
using Obtato.Seikyu.Converter.Seikyu18.Data.DataSource;
using Obtato.Seikyu.Converter.Seikyu18.Model;

namespace Obtato.Seikyu.Converter.DataConvert.To18
{
    internal class ConvertSetting : To18ConvertBasicBase
    {
        internal override void Convert()
        {
            Obtato.Seikyu.Converter.Seikyu18.Model.Setting setting18 = Seikyu18DataAccess.GetQuery<Obtato.Seikyu.Converter.Seikyu18.Model.Setting, ISettingDao>(Seikyu18DBConnection).FirstOrDefault();

            // Only the write is guarded: an exception from the read above leaves Convert
            // unwrapped, while one from Update becomes a ConverterException carrying the original
            // as inner exception.
            try
            {
                Seikyu18DataAccess.ExecuteAction(Seikyu18DBConnection,
                    _ =>
                    {
                        ISettingDao dao = _.GetDao<ISettingDao>();
                        dao.Update(setting18);
                    }
                );

            }
            catch (Exception e)
            {
                throw new ConverterException(e.Message, e);
            }
        }
    }
}
