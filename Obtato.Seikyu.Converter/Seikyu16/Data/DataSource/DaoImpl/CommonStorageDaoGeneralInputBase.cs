/*
 * Keeps a list of GeneralInput items as one multi-entity storage record under its Guid. Each write
 * reads the whole current list through GetQuery, edits it in memory, packs it again with
 * Storage.CreateStorage and hands the result to the base class or CudCommands. Items are matched
 * by Text, and only the first match counts.
 */
namespace Obtato.Seikyu.Converter.Seikyu16.Data.DataSource.DaoImpl
{
    using System;
    using System.Data.SqlServerCe;
    using System.Linq;
    using Obtato.Seikyu.Converter.Seikyu16.Data.DataSource.DaoImpl.Models;
    using Obtato.Seikyu.Converter.Seikyu16.Model;

    /// 汎用入力用ストレージDaoの基底クラス
    public abstract class CommonStorageDaoGeneralInputBase : CommonStorageDaoBase<GeneralInput>
    {
        /// <summary>
        /// Separate copy of the key, because the field of the same name in the base class is
        /// private.
        /// </summary>
        private Guid _id;

        public CommonStorageDaoGeneralInputBase(SqlCeConnection con, SqlCeTransaction tran, bool supressError, Guid id)
            : base(con, tran, supressError, id)
        {
            _id = id;
        }

        protected override Storage GetCreatingStorage(GeneralInput model)
        {
            // Create appends to the full current list, for example [a, b] plus c becomes [a, b,
            // c]. Because IsMultiEntity is true, the base class deletes the old record before
            // inserting this one.
            var list = GetQuery().ToList();
            list.Add(model);
            var param = Storage.CreateStorage(_id, list);
            return param;
        }
        protected override Storage GetUpdatingStorage(GeneralInput model)
        {
            var list = GetQuery().ToList();

            // Replaces the first item with equal Text at the same position, for example [a, b, c]
            // with a new b gives [a, b', c]. If no Text matches, the list is written back
            // unchanged.
            var index = list.FindIndex(item => item.Text == model.Text);
            if (index != -1) {
                list.RemoveAt(index);
                list.Insert(index, model);
            }

            var param = Storage.CreateStorage(_id, list);
            return param;
        }

        public override void Delete(GeneralInput model)
        {
            // Removing one item rewrites the list record through ExecuteUpdate rather than calling
            // ExecuteDelete.
            CudCommands.ExecuteUpdate(
                GetDeletingStorage(model),
                Connection,
                Transaction);
        }

        private Storage GetDeletingStorage(GeneralInput model)
        {
            var list = GetQuery().ToList();

            var index = list.FindIndex(item => item.Text == model.Text);
            if (index != -1) {
                list.RemoveAt(index);
            }

            var param = Storage.CreateStorage(_id, list);
            return param;
        }

        protected override bool IsMultiEntity
        {
            get
            {
                // Makes the base class Create delete the existing record before inserting the
                // rebuilt list.
                return true;
            }
        }
    }
}
