/*
 * Generic converter that reads every row of a version 20 table through the old DAO type and writes
 * each one to the version 21 table through the new DAO, after mapping the old model to the new
 * one. Subclasses mainly choose the four type arguments and may replace GetSourceTable.
 */
using System;
using System.Collections.Generic;

using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.PresentationCore.DataConvert;
using Obtato.Seikyu.Converter.Utilities;

namespace Obtato.Seikyu.Converter.DataConvert.To21
{
    /// <summary>
    /// フォーマットバージョン21の表変換クラスのジェネリックバージョンの基底クラスー
    /// </summary>
    internal class To21ConvertBasicBaseTemplate<_OldModel, _OldDao, _NewModel, _NewDao> : To21ConvertBasicBase<_OldModel>
        where _NewDao : IDao<_NewModel>
    {

        /// <summary>
        /// ソーステーブルを取得するメソッドー
        /// (20フォーマット表から)
        /// </summary>
        /// <returns></returns>
        internal override IEnumerable<_OldModel> GetSourceTable()
        {
            return Seikyu20DataAccess.GetQuery<_OldModel, _OldDao>(Seikyu20DBConnection);
        }

        /// <summary>
        /// 現行バージョンの表のレコードデータをコンバートー
        /// </summary>
        internal override void Convert()
        {

            var retList = GetSourceTable();

            try
            {

                foreach (var x in retList)
                {

                    // Copying to a local gives the lambda below its own variable for each record.
                    var x1 = x;

                    // Each record goes through its own ExecuteAction call, which gets the new DAO
                    // from the factory it is handed.
                    Seikyu21DataAccess.ExecuteAction(Seikyu21DBConnection, daoFactory21 =>
                    {
                        var newModel = ConversionModelType.ConverModel<_NewModel, _OldModel>(x1);
                        daoFactory21.GetDao<_NewDao>().Create(newModel);
                    });

                }
            }
            catch (Exception ex)
            {
                // Errors raised while iterating or saving are rethrown as ConverterException, with
                // the original as the inner exception.
                throw new ConverterException(ex.Message, ex);
            }

        }
    }
}
