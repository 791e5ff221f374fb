/*
 * Rebuilds the layout templates in the 16 database. Templates are read from the template database
 * and from the 16 database, and each set is put in OrderNo order. The local templates are copied,
 * deleted and re-created in a fixed sequence: first the local templates with CanChange false, then
 * the standard templates whose names start with "振込先あり", then the local templates with CanChange
 * true. The OrderNo identity is reset between the deletes and the inserts, so rows inserted
 * afterwards can be numbered from 1 in insertion order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Obtato.Seikyu.Converter.Seikyu16.Model;
using Obtato.Seikyu.Converter.Seikyu16.Data.DataSource;
using Obtato.Seikyu.Converter.Seikyu16.Model.Helpers;

namespace Obtato.Seikyu.Converter.DataConvert.To16
{
    /// <summary>
    /// 帳票テンプレートコンバーター
    /// </summary>
    internal class ConvertLayoutTemplate : To16ConvertBasicBase
    {
        /// <summary>
        /// Both queries use an inner join on ID, so a layout without a matching LayoutTemplateInfo
        /// row is dropped from its list and is never re-created.
        /// </summary>
        internal override void Convert()
        {
            // 標準テンプレート
            var standardLayouts = Seikyu16TemplateDataAccess
                        .GetQuery<LayoutBase, ILayoutTemplateDao>(Seikyu16TemplateDBConnection);

            // 標準テンプレートOrderNo
            var standardLayoutInfos = Seikyu16TemplateDataAccess
                        .GetQuery<LayoutTemplateInfo, ILayoutTemplateInfoDao>(Seikyu16TemplateDBConnection);

            // テンプレートをOrderNoの順番に並べて、予備テンプレートを取得
            var standardTemplates = (from layout in standardLayouts
                        join info in standardLayoutInfos on layout.ID equals info.ID
                        orderby info.OrderNo
                        select new { layout, info }).Select(y => y.layout).ToList();


            // 特品テンプレート
            var localLayouts = Seikyu16DataAccess.GetQuery<LayoutBase, ILayoutTemplateDao>(Seikyu16DBConnection);

            // 特品テンプレートOrderNo
            var localLayoutInfos = Seikyu16DataAccess.GetQuery<LayoutTemplateInfo, ILayoutTemplateInfoDao>(Seikyu16DBConnection);

            // テンプレートをOrderNoの順番に並べて、特品テンプレートを取得
            var localTemplates = (from layout in localLayouts
                            join info in localLayoutInfos on layout.ID equals info.ID
                            orderby info.OrderNo
                            select new { layout, info }).Select(y => y.layout).ToList();

            // The copies are taken before the delete loop, and it is these copies, not the objects
            // passed to Delete, that are created again below.
            List<LayoutBase> templates = new List<LayoutBase>();
            foreach (var tmpl in localTemplates)
            {
                templates.Add(DeepCopyHelper.DeepCopy(tmpl));
            }

            // Each template is deleted in its own ExecuteAction call on the 16 connection.
            foreach (var item in localTemplates)
            {
                Seikyu16DataAccess
                    .ExecuteAction(Seikyu16DBConnection,
                            x =>
                            {
                                var dao = x.GetDao<ILayoutTemplateDao>();
                                dao.Delete(item);
                            });
            }

            // The reset has to come after every delete and before the first create, or the new
            // rows would not be numbered from 1.
            ExecuteNonQuery(Seikyu16DBConnection, "ALTER TABLE [LayoutTemplateInfo] ALTER COLUMN [OrderNo] IDENTITY (1,1)");

            // 標準テンプレート(登録)
            if (templates != null && templates.Count > 0)
            {
                // Where keeps the OrderNo order, so within each group the templates are inserted
                // in their old relative order.
                ExecuteCreate(templates.Where(x => !x.CanChange));
            }

            // 予備テンプレート(登録)
            if (standardTemplates != null && standardTemplates.Count > 0)
            {
                // Only standard templates whose LayoutName starts with "振込先あり" are added, placed
                // between the two local groups.
                ExecuteCreate(standardTemplates.Where(x => x.LayoutName.StartsWith("振込先あり")));
            }

            // 特品テンプレート(登録)
            if (templates != null && templates.Count > 0)
            {
                ExecuteCreate(templates.Where(x => x.CanChange));
            }
        }

        /// <summary>
        /// Creates each item in its own ExecuteAction call, in the order the sequence yields; an
        /// empty sequence does nothing.
        /// </summary>
        private void ExecuteCreate(IEnumerable<LayoutBase> list)
        {
            foreach (var item in list)
            {
                Seikyu16DataAccess
                    .ExecuteAction(Seikyu16DBConnection,
                            x =>
                            {
                                var dao = x.GetDao<ILayoutTemplateDao>();
                                dao.Create(item);
                            });
            }
        }
    }
}
