/*
 * Shared conversion for general-input data: clears one CommonStorage row in the 17 database and
 * then copies every 16 GeneralInput record into it. T1 reads the 16 records, and T2 writes the
 * converted 18 model records.
 */
using System;

using Obtato.Seikyu.Converter.Utilities;

using Obtato.Seikyu.Converter.Seikyu16.Model;
using Obtato.Seikyu.Converter.Seikyu16.Data.DataSource;
using Obtato.Seikyu.PresentationCore.DataConvert;

namespace Obtato.Seikyu.Converter.DataConvert.To17
{
    /// <summary>
    /// 共通変換クラス
    /// </summary>
    /// <typeparam name="T1">16版Dao</typeparam>
    /// <typeparam name="T2">17版Dao</typeparam>
    internal class To17ConvertGeneralInputBase<T1, T2> : To17ConvertBase
        where T1 : Seikyu16.Data.DataSource.IDao<Seikyu16.Model.GeneralInput>
        where T2 : Seikyu18.Data.DataSource.IDao<Seikyu18.Model.GeneralInput>
    {
        /// <summary>
        /// 共通格納庫レコードを消除する
        /// </summary>
        private const string DELETE_COMMON_STORAGE_TEXT = "Delete From CommonStorage Where ID = '{0}'";

        /// <summary>
        /// 共通入力データを変換する
        /// </summary>
        internal void Convert(Guid ID)
        {
            try
            {
                // The Guid is formatted with its default format, so
                // "{6315E2F3-5749-4400-AAD8-C2E285508310}" becomes
                // '6315e2f3-5749-4400-aad8-c2e285508310' in the query, without braces.
                ExecuteNonQuery(this.Seikyu17DBConnection, string.Format(DELETE_COMMON_STORAGE_TEXT, ID));

                // The delete runs before the read, so the old row is gone even if reading or
                // converting fails later.
                var temps = Seikyu16DataAccess.GetQuery<Seikyu16.Model.GeneralInput, T1>(this.Seikyu16DBConnection);

                foreach (Seikyu16.Model.GeneralInput original in temps)
                {
                    // Each record is converted and created in its own ExecuteAction call; if there
                    // are no source records, only the delete takes effect.
                    Seikyu17DataAccess.ExecuteAction(this.Seikyu17DBConnection,
                                                            x =>
                                                            {
                                                                var dao = x.GetDao<T2>();

                                                                // 変換する
                                                                Seikyu18.Model.GeneralInput result = ConversionModelType
                                                                                                    .ConverModel<Seikyu18.Model.GeneralInput, Seikyu16.Model.GeneralInput>(original);
                                                                dao.Create(result);
                                                            });
                }
            }
            catch (Exception e)
            {
                // Any failure, including one already raised as a ConverterException, is wrapped in
                // a new ConverterException with the same message.
                throw new ConverterException(e.Message, e);
            }
        }
    }
}
