/*
 * Takes the first setting row from the 18 database and, in a single action on the 19 connection,
 * maps it to the 20 Setting model with ConverModel and saves it through Update on the setting DAO.
 */
using System;
using System.Linq;
using Obtato.Seikyu.Converter.Seikyu18.Model;
using Obtato.Seikyu.Converter.Seikyu18.Data.DataSource;
using Obtato.Seikyu.Converter.Seikyu20.Model;
using Obtato.Seikyu.Converter.Utilities;
using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource;
using Obtato.Seikyu.PresentationCore.DataConvert;

namespace Obtato.Seikyu.Converter.DataConvert.To19
{
    class ConvertSetting : To19ConvertBasicBase
    {
        internal override void Convert()
        {
            // Only the first row is used and any later rows are ignored; with no rows, setting18
            // is null and that null is what reaches ConverModel.
            var setting18 = Seikyu18DataAccess.GetQuery<Seikyu18.Model.Setting, Seikyu18.Data.DataSource.ISettingDao>(Seikyu18DBConnection).FirstOrDefault();
            try
            {
                Seikyu19DataAccess.ExecuteAction(Seikyu19DBConnection, x =>
                {
                    var settingDao = x.GetDao<Seikyu20.Data.DataSource.ISettingDao>();
                    var setting20 = ConversionModelType.ConverModel<Seikyu20.Model.Setting, Seikyu18.Model.Setting>(setting18);
                    // Update is called once, with no loop.
                    settingDao.Update(setting20);
                });
            }
            catch (Exception ex)
            {
                throw new ConverterException(ex.Message, ex);
            }
        }
    }
}
