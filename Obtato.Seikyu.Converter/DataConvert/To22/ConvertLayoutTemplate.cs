/*
 * Copies template data from the template database onto matching rows of the main database. Layout
 * rows are matched by ID, and the template-database object is handed to the main-database DAO.
 * Template-info rows for Receipt and AddressList6 pass only their ImageID to the same-ID
 * main-database row. Rows with no ID match are skipped and nothing is inserted.
 */
using System;
using System.Linq;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.Converter.Properties;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.PresentationCore.DataConvert;

namespace Obtato.Seikyu.Converter.DataConvert.To22
{
    /// <summary>
    /// Version 21.0 → 22.0 のデータベースの更新を行うクラスを提供します。
    /// </summary>
    internal class ConvertLayoutTemplate : To22ConvertBasicBase
    {
        /// <summary>
        /// 変換処理を実行
        /// </summary>
        internal override void Convert()
        {
            // ユーザーテンプレートの取得
            var layoutList = Seikyu22TemplateDataAccess.GetQuery<LayoutBase, ILayoutTemplateDao>(Seikyu22TemplateDBConnection);
            // Only the info rows are filtered by form type. The first loop below walks every
            // template-database layout, whatever its form type.
            var layoutInfoList = Seikyu22TemplateDataAccess.GetQuery<LayoutTemplateInfo, ILayoutTemplateInfoDao>(Seikyu22TemplateDBConnection)
                .Where(x => x.FormType == FormType.Receipt || x.FormType == FormType.AddressList6);

            // プリインストール(Ver20.1で作成済み)のテンプレートの取得
            var defaultLayout = Seikyu22DataAccess.GetQuery<LayoutBase, ILayoutTemplateDao>(Seikyu22DBConnection);
            // This query is materialized once, so each lookup in the second loop searches this
            // in-memory list instead of querying again.
            var defaultLayoutInfoList = Seikyu22DataAccess.GetQuery<LayoutTemplateInfo, ILayoutTemplateInfoDao>(Seikyu22DBConnection)
                .Where(x => x.FormType == FormType.Receipt || x.FormType == FormType.AddressList6)
                .ToList();

            // defaultLayout is not materialized, so the same-ID lookup inside this loop is
            // evaluated anew for each layout.
            foreach (var item in layoutList)
            {
                // TemplateID が一致するテンプレートの取得
                var defaultLayoutItem = defaultLayout.Where(x => x.ID == item.ID).FirstOrDefault();
                // A layout whose ID is absent from the main database is skipped, never inserted.
                if (defaultLayoutItem != null)
                {
                    // The template-database instance itself is what gets passed to Update on the
                    // main connection.
                    UpdateTemplatelayout(item);
                }
            }

            foreach (var item in layoutInfoList)
            {
                // The ID match is against the form-filtered main-database list, so an info row of
                // another form type there is never found.
                var layoutInfo = defaultLayoutInfoList.Where(x => x.ID == item.ID).FirstOrDefault();
                if (layoutInfo != null)
                {
                    // Only ImageID is copied. Every other field of the main-database info keeps
                    // the value it was read with.
                    layoutInfo.ImageID = item.ImageID;
                    UpdateTemplatelayoutInfo(layoutInfo);
                }
            }
        }

        /// <summary>
        /// グリッド線非表示小切手テンプレートを更新機能
        /// </summary>
        /// <param name="layout">別レイアウトテンプレート</param>
        private void UpdateTemplatelayout(LayoutBase layout)
        {
            // Each layout is written in its own ExecuteAction call on the main connection.
            Seikyu22DataAccess.ExecuteAction(Seikyu22DBConnection, x =>
            {
                var dao = x.GetDao<ILayoutTemplateDao>();

                dao.Update(layout);
            });
        }

        /// <summary>
        /// グリッド線非表示小切手テンプレート詳細を更新機能
        /// </summary>
        /// <param name="layoutInfo">別レイアウトテンプレート情報</param>
        private void UpdateTemplatelayoutInfo(LayoutTemplateInfo layoutInfo)
        {
            Seikyu22DataAccess.ExecuteAction(Seikyu22DBConnection, x =>
            {
                var dao = x.GetDao<ILayoutTemplateInfoDao>();

                dao.Update(layoutInfo);
            });
        }
    }
}
