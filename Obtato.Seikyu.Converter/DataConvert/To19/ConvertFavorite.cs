/*
 * Replaces the favorite data in the 1.9 database with the 1.8 favorites. It first deletes the
 * CommonStorage row with a fixed ID on the 1.9 connection. It then maps each 1.8 Favorite to the
 * Seikyu20 model and creates it through the 1.9 favorite DAO, one ExecuteAction per record. Any
 * failure in the delete or the creates stops the run and is rethrown as ConverterException.
 */
using System;
using Obtato.Seikyu.Converter.Seikyu18.Data.DataSource.Criteria;
using Obtato.Seikyu.Converter.Seikyu18.Data.HQL;
using Obtato.Seikyu.Converter.Seikyu18.Model;
using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource;
using Obtato.Seikyu.Converter.Seikyu20.Data.HQL;
using Obtato.Seikyu.Converter.Utilities;
using Obtato.Seikyu.PresentationCore.DataConvert;

namespace Obtato.Seikyu.Converter.DataConvert.To19
{
    class ConvertFavorite : To19ConvertBasicBase
    {
        #region Propperty

        /// <summary>
        ///   削除テンプレート
        /// </summary>
        private const string DELETE_COMMON_STRAGE_FAVORITE_TEXT
            = @"Delete From CommonStorage Where ID = '{0A05CDBC-37B4-431B-A130-3D7C05C8D25A}'";


        #endregion

        #region Override 

        /// <summary>
        /// 変更処理
        /// </summary>
        internal override void Convert()
        {
            // The 1.8 query is built before the delete, which touches only the 1.9 connection.
            var changedData = Seikyu18DataAccess.GetQuery<Favorite, Converter.Seikyu18.Data.DataSource.IFavoriteDao>(Seikyu18DBConnection);
            try
            {
                // 変換前に既存のデータを削除
                ExecuteNonQuery(Seikyu19DBConnection, DELETE_COMMON_STRAGE_FAVORITE_TEXT);
                
                // Because the delete above has already run, a failure partway through this loop
                // leaves only the favorites created so far.
                foreach (var favorite18 in changedData)
                {
                    Seikyu19DataAccess.ExecuteAction(
                        Seikyu19DBConnection,
                        x =>
                        {
                            var favoriteDao = x.GetDao<IFavoriteDao>();
                            var model20 = ConversionModelType.ConverModel<Seikyu20.Model.Favorite, Seikyu18.Model.Favorite>(favorite18);

                            favoriteDao.Create(model20);
                        });
                }
            }
            catch (Exception ex)
            {
                // ExecuteNonQuery already throws ConverterException, so a failed delete is wrapped
                // a second time with the same message.
                throw new ConverterException(ex.Message, ex);
            }
        }

        #endregion
    }
}
