/*
 * Storage DAO for GeneralInput that keeps all entries under one key as a single serialized
 * List<GeneralInput>. Create, update and delete each read the current list through GetQuery,
 * change it in memory and write the whole list back as one Storage. Entries are matched by Text
 * only, so entries sharing a Text are treated as one, and update and delete act on the first
 * match.
 */
using System;
using System.Data.SqlServerCe;
using System.Collections.Generic;
using System.Linq;
using Unity;
using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.Core;
using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.DaoImpl.DbCommands;
using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.DaoImpl.Linq;
using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.DaoImpl.Models;
using Obtato.Seikyu.Converter.Seikyu20.Model;

namespace Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.DaoImpl
{
    /// <summary>
    /// ストレージにデータを格納するDao
    /// 
    /// entity にはシリアライズされるのでプロパティで数が
    /// 増えることは問題ないのです。
    /// ただ配列などで、フィールドを指定されてしまうとアウトです。
    /// </summary>
    public abstract class CommonStorageDaoGeneralInputBase : CommonStorageDaoBase<GeneralInput>
    {
        /// <summary>
        /// キー
        /// </summary>
        private Guid _id;

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="con">接続情報。</param>
        /// <param name="tran">トランザクション情報。</param>
        /// <param name="supressError">エラー時に警告出すのか。</param>
        /// <param name="id">Serializable クラスのキーの指定。</param>
        public CommonStorageDaoGeneralInputBase(SqlCeConnection con, SqlCeTransaction tran, bool supressError, Guid id)
            : base(con, tran, supressError, id)
        {
            // The base class keeps the Guid privately, so the overrides here use this copy to
            // build Storage rows.
            _id = id;
        }


        #region --- CommonStorageDaoBase 抽象メソッドのオーバーライド ---

        /// <summary>
        /// 新規登録用のStorageを取得します。
        /// Create時に使用。
        /// </summary>
        /// <param name="model">対象モデル。</param>
        /// <returns>登録に必要な情報を含んだStorage。</returns>
        protected override Storage GetCreatingStorage(GeneralInput model)
        {
            // Storage にすでに存在しているデータを取得
            var data = GetQuery().ToList();

            // リストに追加
            data.Add(model);

            // Storage にリストを格納
            return Storage.CreateStorage<List<GeneralInput>>(_id, data);
        }

        /// <summary>
        /// 更新用のStorageを取得します。
        /// Update時に使用。
        /// </summary>
        /// <param name="model">対象モデル。</param>
        /// <returns>更新に必要な情報を含んだStorage。</returns>
        protected override Storage GetUpdatingStorage(GeneralInput model)
        {
            // Storage にすでに存在しているデータを取得
            var data = GetQuery().ToList();

            // 更新するデータを検索
            int index = data.FindIndex(item => item.Text == model.Text);

            // リストのデータを差し替え
            if (index != -1)
            {
                // Removing and inserting at the same index keeps the list order; if no entry has
                // the model's Text, the list is stored unchanged.
                data.RemoveAt(index);
                data.Insert(index, model);
            }

            // Storage にリストを格納
            return Storage.CreateStorage<List<GeneralInput>>(_id, data);
        }

        /// <summary>
        /// 削除。
        /// </summary>
        /// <param name="model">モデル。</param>
        public override void Delete(GeneralInput model)
        {
            // 対象を除いたリストでストレージを更新する
            CudCommands.ExecuteUpdate(GetDeletingStorage(model), Connection, Transaction);
        }

        /// <summary>
        /// 削除用のStorageを取得します。
        /// </summary>
        /// <param name="model">モデル。</param>
        private Storage GetDeletingStorage(GeneralInput model)
        {
            // Storage にすでに存在しているデータを取得
            var data = GetQuery().ToList();

            // 削除するデータを検索
            int index = data.FindIndex(item => item.Text == model.Text);

            // リストからデータを削除
            if (index != -1)
            {
                // Only the first entry with matching Text is removed, and a missing entry leaves
                // the list as it was. Delete writes the reduced list with ExecuteUpdate, so the
                // storage row remains even when the list becomes empty.
                data.RemoveAt(index);
            }

            // Storage にリストを格納
            return Storage.CreateStorage<List<GeneralInput>>(_id, data);
        }

        /// <summary>
        /// 複数行格納対象フラグ。
        /// </summary>
        protected override bool IsMultiEntity
        {
            get
            {
                // True makes the base Create delete existing rows first, because
                // GetCreatingStorage returns every stored entry plus the new one: two stored
                // entries and one new entry give a three-entry list written back as one Storage.
                return true;
            }
        }
        #endregion
    }
}
