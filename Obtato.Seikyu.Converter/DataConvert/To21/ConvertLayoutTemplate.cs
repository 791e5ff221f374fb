/*
 * Converts Seikyu20 layout templates into Seikyu21 ones. Only the read side changes: source
 * layouts are put in the OrderNo order of their same-ID LayoutTemplateInfo rows instead of table
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obtato.Seikyu.Converter.Properties;
using Obtato.Seikyu.PresentationCore.DataConvert;
using Seikyu20Model = Obtato.Seikyu.Converter.Seikyu20.Model;
using Seikyu20DataSource = Obtato.Seikyu.Converter.Seikyu20.Data.DataSource;
using Seikyu21Model = Obtato.Seikyu.Model;
using Seikyu21DataSource = Obtato.Seikyu.BizLogic.Data.DataSource;

namespace Obtato.Seikyu.Converter.DataConvert.To21
{
    internal class ConvertLayoutTemplate : To21ConvertBasicBaseTemplate<Seikyu20Model.LayoutBase, Seikyu20DataSource.ILayoutTemplateDao, Seikyu21Model.LayoutBase, Seikyu21DataSource.ILayoutTemplateDao>
    {
        internal override IEnumerable<Seikyu20Model.LayoutBase> GetSourceTable()
        {
            // ToList reads every source row up front. OrderBy is deferred and stable, so
            // GetOrderNo runs once per layout when the result is enumerated, and equal OrderNo
            // values keep table order. For example, OrderNo values 3, 1, 2 yield the second,
            // third, then first row.
            return base.GetSourceTable().ToList().OrderBy(l => GetOrderNo(l.ID));
        }

        private int GetOrderNo(Guid id)
        {
            IQueryable<Seikyu20Model.LayoutTemplateInfo> layoutTemplateInfos = Seikyu20DataAccess.GetQuery<Seikyu20Model.LayoutTemplateInfo, Seikyu20DataSource.ILayoutTemplateInfoDao>(Seikyu20DBConnection);
            // First throws if a layout has no info row with the same ID, so every layout must have
            // one.
            Seikyu20Model.LayoutTemplateInfo layoutTemplateInfo = layoutTemplateInfos.Where(i => i.ID == id).First();
            return layoutTemplateInfo.OrderNo;
        }
    }
}
