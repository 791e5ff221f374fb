/*
 * Moves the courier-form XML between a file and the first CourierFormSetting row. Load writes the
 * stored text out to the file, or creates an empty row when none exists, and Save reads the file
 * back into that row.
 */
using System.IO;
using Unity;
using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource;
using Obtato.Seikyu.Converter.Seikyu20.Model;
using Obtato.Seikyu.BizLogic.DI;
using System;
using System.Linq;

namespace Obtato.Seikyu.Converter.Seikyu20.Data
{
    /// <summary>
    /// 宅配送り状で使う、フォーム情報XMLについて、
    /// 読み込みと保存を仲介するクラス
    /// </summary>
    public class InvoiceInfoXMLManager
    {
        /// <summary>
        /// XMLファイルの保存値を取り出して、保存する
        /// </summary>
        /// <param name="filePath">出力先のファイル名</param>
        public void Load(string filePath)
        {
            // データベースを読むためのクラス
            var daoManager = UnitySingleton.Instance.Container.Resolve<IDaoManager>();
            var dao        = daoManager.GetDao<ICourierFormSettingDao>();
            // Only the first row is used; FirstOrDefault returns null when the table is empty.
            var data       = dao.GetQuery().FirstOrDefault();

            // データがなければ、空のデータを生成しておく
            try
            {
                if (data != null)
                {
                    // StreamWriter replaces any existing file at the path.
                    using (var file = new StreamWriter(filePath))
                    {
                        file.Write(data.Data);
                    }
                }
                else
                {
                    // DataBaseから中身が見つからなかったら、新しく作る
                    var courierFormSetting = new CourierFormSetting
                                             	{
                                             		Data = string.Empty,
                                             	};
                    // No file is written on this branch, so a first call against an empty store
                    // leaves the file as it was.
                    dao.Create(courierFormSetting);
                }
            }
            catch (Exception)
            {            
                throw;
            }
        }

        /// <summary>
        /// XMLファイルの中身をデータベースにロードする
        /// </summary>
        ///
        /// <param name="filePath">XMLファイルのファイル名</param>
        public void Save(string filePath)
        {
            string xml = string.Empty;
            try
            {
                using (var file = new StreamReader(filePath))
                {
                    xml = file.ReadToEnd();
                }
            }
            catch (IOException)
            {
                // Any IOException while reading, a missing file included, ends Save with the
                // database unchanged.
                return;
            }

            var daoManager = UnitySingleton.Instance.Container.Resolve<IDaoManager>();
            var dao        = daoManager.GetDao<ICourierFormSettingDao>();
            var formSetting = dao.GetQuery().FirstOrDefault();
            // Relies on a row already existing, which Load creates when the table is empty.
            formSetting.Data = xml;
            dao.Update(formSetting);
        }
    }
}
