/*
 * Moves the courier form setting XML between the first stored CourierFormSetting row and a file on
 * disk. Load writes the stored text out to a file, and Save reads a file back into that same row.
 * Both resolve the DAO manager from the Unity container on every call.
 */
using System.IO;
using System.Linq;
using Unity;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.Model;

namespace Obtato.Seikyu.Presentation
{
    /// <summary>
    /// 宅配送り状で使う、フォーム情報XMLについて、
    /// 読み込みと保存を仲介するクラス。
    /// 送り状の設定 (XML の文字列) は事業所データの CourierFormSetting に保存されている。
    /// </summary>
    public class InvoiceInfoXMLManager
    {
        /// <summary>
        /// 保存されている送り状の設定をファイルに書き出す。まだ無ければ空の設定を作って保存する (ファイルは書き換えない)。
        /// </summary>
        /// <param name="filePath">出力先のファイル名</param>
        public void Load(string filePath)
        {
            var daoManager = UnitySingleton.Instance.Container.Resolve<IDaoManager>();
            var dao = daoManager.GetDao<ICourierFormSettingDao>();
            // Only the first row the query returns is used, here and in Save alike; any further
            // rows are left alone.
            var data = dao.GetQuery().AsEnumerable().FirstOrDefault();

            if (data != null)
            {
                // StreamWriter replaces an existing file, so afterwards the file holds exactly the
                // stored text.
                using (var file = new StreamWriter(filePath))
                {
                    file.Write(data.Data);
                }
            }
            else
            {
                // データベースに無ければ、新しく作る
                dao.Create(new CourierFormSetting { Data = string.Empty });
            }
        }

        /// <summary>
        /// ファイルの中身を送り状の設定として保存する。ファイルが読めなければ何もしない。
        /// </summary>
        /// <param name="filePath">XMLファイルのファイル名</param>
        public void Save(string filePath)
        {
            string xml;
            try
            {
                using (var file = new StreamReader(filePath))
                {
                    xml = file.ReadToEnd();
                }
            }
            catch (IOException)
            {
                // FileNotFoundException and DirectoryNotFoundException are IOExceptions, so a
                // missing file also ends the call here, before the database is touched.
                return;
            }

            var daoManager = UnitySingleton.Instance.Container.Resolve<IDaoManager>();
            var dao = daoManager.GetDao<ICourierFormSettingDao>();
            // Load creates the row when none exists, so calling Load first gives Save a row to
            // update.
            var formSetting = dao.GetQuery().AsEnumerable().FirstOrDefault();
            formSetting.Data = xml;
            dao.Update(formSetting);
        }
    }
}
