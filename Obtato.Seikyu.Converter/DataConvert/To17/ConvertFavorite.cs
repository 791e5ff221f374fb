/*
 * Copies the favorite records read through the Seikyu16 favorite query into the Seikyu17 database
 * as Seikyu18.Model.Favorite records. Convert first deletes the CommonStorage row with the fixed
 * favorites ID. It then walks the query and makes one ExecuteAction call on Seikyu17DBConnection
 * per record. Each call's delegate converts the record through a byte round trip and hands it to
 * the favorite DAO's Create. Exceptions raised inside the try are rethrown as ConverterException.
 */
using System;
using System.Data.SqlServerCe;
using System.Linq;
using Obtato.Seikyu.Converter.Seikyu16.Data.DataSource;
using Obtato.Seikyu.Converter.Seikyu16;
using Obtato.Seikyu.Converter.Seikyu16.Model;
using Obtato.Seikyu.Converter.Seikyu17;
using Obtato.Seikyu.Converter.Seikyu18.Data.DataSource;
using Obtato.Seikyu.Converter.Seikyu18.Model;
using Obtato.Seikyu.Converter.Utilities;
using Obtato.Seikyu.PresentationCore.DataConvert;

namespace Obtato.Seikyu.Converter.DataConvert.To17
{
    /// <summary> よく使う宛先のデータを変換します。 </summary>
    class ConvertFavorite : To17ConvertBasicBase
    {
        #region Constants

        /// <summary> CommonStorageの中のよく使うの宛先データを削除する(ID： 0A05CDBC-37B4-431B-A130-3D7C05C8D25A)。 </summary>
        private const string DELETE_COMMON_STRAGE_FAVORITE_TEXT = @"Delete From CommonStorage Where ID = '{0A05CDBC-37B4-431B-A130-3D7C05C8D25A}'";

        #endregion

        #region ConvertBase Methods

        /// <summary> 変換処理を実行します。 </summary>
        internal override void Convert()
        {
            // GetQuery is called before the try, so an exception from it reaches the caller
            // unwrapped; rows fetched while the foreach enumerates are inside the try.
            IQueryable<Seikyu16.Model.Favorite> favorites = Seikyu16DataAccess
                .GetQuery<Seikyu16.Model.Favorite, Seikyu16.Data.DataSource.IFavoriteDao>(Seikyu16DBConnection);

            Action<Seikyu18.Data.DataSource.DaoFactory> action;
            try
            {
                //変換する前に、旧データでよく使う宛先の保存先をクリアします。
                ExecuteNonQuery(Seikyu17DBConnection, DELETE_COMMON_STRAGE_FAVORITE_TEXT);

                // Each favorite gets its own ExecuteAction call, so rows are created one at a
                // time; an exception on one record leaves the loop and the remaining records are
                // not written.
                foreach (Seikyu16.Model.Favorite favorite16 in favorites)
                {
                    // The delegate captures this local rather than the loop variable, so each call
                    // sees the favorite of its own iteration however the compiler scopes foreach
                    // variables.
                    Seikyu16.Model.Favorite favorite16_copy = favorite16;
                    Seikyu17DataAccess.ExecuteAction(Seikyu17DBConnection, action = (x) =>
                    {
                        Seikyu18.Data.DataSource.IFavoriteDao favoriteDao = x.GetDao<Seikyu18.Data.DataSource.IFavoriteDao>();
                        Seikyu18.Model.Favorite favorite_target = ConvertFavorite17(favorite16_copy);
                        favoriteDao.Create(favorite_target);
                    });
                }
            }
            catch (Exception e)
            {
                // Only the message and the inner exception are carried over, so callers see
                // ConverterException instead of the original exception type.
                throw new ConverterException(e.Message, e);
            }
        }

        /// <summary> 16の宛先を17の宛先にコンバートする関数 </summary>
        /// <param name="favorite16"></param>
        /// <returns>変換した宛先</returns>
        private Seikyu18.Model.Favorite ConvertFavorite17(Seikyu16.Model.Favorite favorite16)
        {
            // No field is mapped by hand: the source is serialized and the same bytes are read
            // back as the target type, so the result holds whatever ExtractFrom can read from the
            // source's serialized form.
            byte[] resultByte = ConversionModelType.Serialize<Seikyu16.Model.Favorite>(favorite16);
            Seikyu18.Model.Favorite resultFavorite = ConversionModelType.ExtractFrom<Seikyu18.Model.Favorite>(resultByte);
            
            return resultFavorite;
        }

        #endregion
    }

}
