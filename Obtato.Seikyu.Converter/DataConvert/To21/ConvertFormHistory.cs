/*
 * Reads version 20 FormHistory records in the order of the IDs listed in the FormHistoryInfo
 * table, replacing the base class's whole-table read. The inherited Convert then copies each
 * returned record into the version 21 database.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Linq;

using Obtato.Seikyu.Converter.Utilities;
using Obtato.Seikyu.Converter.Seikyu20.Model;
using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource;
using Obtato.Seikyu.Converter.Seikyu21.Data.DataSource;
using Obtato.Seikyu.PresentationCore.DataConvert;

namespace Obtato.Seikyu.Converter.DataConvert.To21
{
    /// <summary>
    /// FormHistoryクラスのコンバートクラス
    /// </summary>
    internal class ConvertFormHistory : To21ConvertBasicBaseTemplate<Seikyu20.Model.FormHistory, IFormHistoryDao, Model.FormHistory, BizLogic.Data.DataSource.IFormHistoryDao>
    {

        /// <summary>
        /// ソーステーブルを取得するメソッドのオーバーライドー
        /// </summary>
        /// <returns></returns>
        internal override IEnumerable<Seikyu20.Model.FormHistory> GetSourceTable()
        {
            // The IDs are materialised with ToList, so the loop below works on a fixed list.
            var idList = Seikyu20DataAccess.GetQuery<Seikyu20.Model.FormHistoryInfo, IFormHistoryInfoDao>(Seikyu20DBConnection)
                .Select(x => x.ID)
                .ToList();

            var retList = new List<Seikyu20.Model.FormHistory>();
            foreach (var id in idList)
            {
                // This runs one query per ID. First throws InvalidOperationException when an ID
                // from FormHistoryInfo has no FormHistory row. FormHistory rows without a
                // FormHistoryInfo entry are not returned.
                var FormHistory = Seikyu20DataAccess.GetQuery<Seikyu20.Model.FormHistory, IFormHistoryDao>(Seikyu20DBConnection)
                        .First(x => id == x.ID);
                retList.Add(FormHistory);
            }

            return retList.AsEnumerable();
        }
    }
}
