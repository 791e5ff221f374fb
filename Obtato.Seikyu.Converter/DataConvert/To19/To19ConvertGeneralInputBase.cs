/*
 * Converts general-input records from 1.8 to 1.9. T1 is the 1.8 DAO used to read and T2 is the 1.9
 * DAO used to write. Convert first deletes the CommonStorage row with the given ID on the 1.9
 * connection. It then reads every GeneralInput through T1, maps each one to the Seikyu20 model and
 * creates it through T2. Failures stop the run and are rethrown as ConverterException.
 */
using System;
using Obtato.Seikyu.Converter.Seikyu18.Data.DataSource;
using IDao18 = Obtato.Seikyu.Converter.Seikyu18.Data.DataSource.IDao<Obtato.Seikyu.Converter.Seikyu18.Model.GeneralInput>;
using IDao20 = Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.IDao<Obtato.Seikyu.Converter.Seikyu20.Model.GeneralInput>;
using HQL18 = Obtato.Seikyu.Converter.Seikyu18.Data.HQL;
using HQL20 = Obtato.Seikyu.Converter.Seikyu20.Data.HQL;
using Model18 = Obtato.Seikyu.Converter.Seikyu18.Model;
using Obtato.Seikyu.Converter.Utilities;
using Obtato.Seikyu.PresentationCore.DataConvert;

namespace Obtato.Seikyu.Converter.DataConvert.To19
{
    /// <summary>
    ///	v1.8汎用入力データ変換の基底クラス
    /// </summary>
    class To19ConvertGeneralInputBase<T1, T2> : To19ConvertBase
        where T1 : IDao18
        where T2 : IDao20
    {
        #region Propperty

        /// <summary>
        ///   削除テンプレート
        /// </summary>
        private const string DELETE_COMMON_STORAGE_TEXT = "Delete From CommonStorage Where ID = '{0}'";

        #endregion
        
        #region Override

        /// <summary>
        ///   変換
        /// </summary>
        internal void Convert(Guid ID)
        {
            try
            {
                // string.Format writes the Guid in its default form, with hyphens and no braces,
                // inside the quotes.
                ExecuteNonQuery(Seikyu19DBConnection, string.Format(DELETE_COMMON_STORAGE_TEXT, ID));

                // Read only after the delete succeeds, so a failed delete leaves the 1.9 data
                // untouched.
                var changedData = Seikyu18DataAccess.GetQuery<Model18.GeneralInput, T1>(Seikyu18DBConnection);
                foreach (var data in changedData)
                {
                    Seikyu19DataAccess.ExecuteAction(
                        Seikyu19DBConnection,
                        x =>
                        {
                            // The DAO is resolved again for each record, inside that record's own
                            // ExecuteAction.
                            T2 dao = x.GetDao<T2>();

                            var model20 = ConversionModelType.ConverModel<Converter.Seikyu20.Model.GeneralInput, Model18.GeneralInput>(data);

                            // Create adds a new row for each record.
                            dao.Create(model20);
                        });
                }
            }
            catch (Exception ex)
            {
                // 変換例外に変換して発生
                throw new ConverterException(ex.Message, ex);
            }
        }

        #endregion
    }
}
