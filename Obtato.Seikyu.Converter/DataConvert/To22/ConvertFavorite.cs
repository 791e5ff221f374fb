/*
 * Adds to the converted 22 database each favorite from the template database whose ID is not
 * already there.
 */
using System;
using System.Linq;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.Model;

namespace Obtato.Seikyu.Converter.DataConvert.To22
{
    /// <summary>
    /// Version 21.0 → 22.0 のデータベースの更新を行うクラスを提供します。
    /// </summary>
    internal class ConvertFavorite : To22ConvertBasicBase
    {
        /// <summary>
        /// 変換処理を実行
        /// </summary>
        internal override void Convert()
        {
            // 雛型のお気に入り検索 (既定のメニューの「…の一覧」が開くもの) のうち、変換したデータに同じ ID のものが無いものを追加する
            var favorites = Seikyu22DataAccess.GetQuery<Favorite, IFavoriteDao>(Seikyu22DBConnection).ToList();
            // Existing favorites are loaded once before the loop, so template entries that share
            // an ID are not checked against each other and are all created.
            foreach (var item in Seikyu22TemplateDataAccess.GetQuery<Favorite, IFavoriteDao>(Seikyu22TemplateDBConnection).ToList())
            {
                if (favorites.Any(x => x.ID == item.ID))
                {
                    continue;
                }
                // Each missing favorite is created in its own ExecuteAction call.
                Seikyu22DataAccess.ExecuteAction(Seikyu22DBConnection, x =>
                {
                    x.GetDao<IFavoriteDao>().Create(item);
                });
            }
        }
    }
}
