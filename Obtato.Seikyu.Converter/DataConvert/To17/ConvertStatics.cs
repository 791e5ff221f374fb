/*
 * Carries the statistics records read through the Seikyu16 Statics query into the Seikyu17
 * database by passing each converted record to the Seikyu18 statics DAO's Update. Each record gets
 * its own ExecuteAction call on Seikyu17DBConnection. Inside that call the record is serialized
 * with ConversionModelType, read back as Seikyu18.Model.Statics and then written. Exceptions
 * inside the try are rethrown as ConverterException with the original as inner exception.
 */
using System;
using System.Linq;
using Obtato.Seikyu.Converter.Seikyu16;
using Obtato.Seikyu.Converter.Seikyu16.Data.DataSource;
using Obtato.Seikyu.Converter.Seikyu16.Model;
using Obtato.Seikyu.Converter.Seikyu17;
using Obtato.Seikyu.Converter.Seikyu18.Data.DataSource;
using Obtato.Seikyu.Converter.Seikyu18.Model;
using Obtato.Seikyu.Converter.Utilities;
using Obtato.Seikyu.PresentationCore.DataConvert;

namespace Obtato.Seikyu.Converter.DataConvert.To17
{
    /// <summary>
    /// 共通ストレージの実装物である統計データを変換するクラスです。
    /// </summary>
    internal class ConvertStatics : To17ConvertBasicBase
    {
        #region ConvertBase Method

        /// <summary> 変換処理を実行します。 </summary>
        internal override void Convert()
        {
            // This call is outside the try, so an exception from GetQuery itself is not wrapped as
            // ConverterException.
            System.Linq.IQueryable<Seikyu16.Model.Statics> statics = Seikyu16DataAccess.GetQuery<Seikyu16.Model.Statics, Seikyu16.Data.DataSource.IStaticsDao>(Seikyu16DBConnection);
            try
            {
                foreach (Seikyu16.Model.Statics statics16 in statics)
                {
                    // Each delegate captures this per-iteration local, so it converts the record
                    // of its own pass through the loop.
                    Seikyu16.Model.Statics statics16_copy = statics16;
                    Seikyu17DataAccess.ExecuteAction(Seikyu17DBConnection, x =>
                    {
                        // The byte round trip runs inside the delegate, so a serialization or
                        // extraction failure surfaces from ExecuteAction and is wrapped by the
                        // catch below.
                        byte[] statics_byte = Utilities.ConversionModelType.Serialize<Seikyu16.Model.Statics>(statics16_copy);
                        Seikyu18.Model.Statics statics17 = ConversionModelType.ExtractFrom<Seikyu18.Model.Statics>(statics_byte);
                        Seikyu18.Data.DataSource.IStaticsDao staticsDao17 = x.GetDao<Seikyu18.Data.DataSource.IStaticsDao>();
                        staticsDao17.Update(statics17);
                    });
                }
            }
            catch (Exception e)
            {
                throw new ConverterException(e.Message,e);
            }
        }

        #endregion
    }
}
