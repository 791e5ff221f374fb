/*
 * Reads the stored setting from the 16 database, resets its account information and writes it
 * back.
 */
using System;
using System.Linq;

using Obtato.Seikyu.Converter.Seikyu16.Data.DataSource;
using Obtato.Seikyu.Converter.Seikyu16.Model;

namespace Obtato.Seikyu.Converter.DataConvert.To16
{
    /// <summary>
    /// 現在のデータを転換する
    /// </summary>
    internal class ConvertSetting : To16ConvertBasicBase
    {
        internal override void Convert()
        {
            // 現在のデータを取得する
            var setting = this.Seikyu16DataAccess
                                .GetQuery<Seikyu16.Model.Setting, ISettingDao>(this.Seikyu16DBConnection)
                                .First();
            // Any existing account information is discarded and replaced with a newly constructed
            // AccountInfo before the update.
            setting.AccountInfo = new AccountInfo();

            this.Seikyu16DataAccess
                .ExecuteAction(Seikyu16DBConnection,
                                    x =>
                                    {
                                        var dao = x.GetDao<ISettingDao>();
                                        dao.Update(setting);
                                    });
        }
    }
}
