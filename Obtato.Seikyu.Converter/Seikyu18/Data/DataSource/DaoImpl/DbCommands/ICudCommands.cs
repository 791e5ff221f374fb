/*
 * Declares the write contract shared by all command classes: insert, update and delete run on a
 * connection and transaction the caller passes in and return the number of affected rows. The
 * storage variant adds two reads over rows of a Guid plus serialized data, one for all rows and
 * one by ID.
 */
namespace Obtato.Seikyu.Converter.Seikyu18.Data.DataSource.DaoImpl.DbCommands
{
    using System;
    using System.Collections.Generic;
    using System.Data.SqlServerCe;
    using Obtato.Seikyu.Converter.Seikyu18.Data.DataSource.DaoImpl.Models;

    /// <summary>
    /// 登録・更新・削除のコマンドです。戻り値は影響を受けた行数です。
    /// </summary>
    public interface ICudCommands<T>
    {
        int ExecuteInsert(T model, SqlCeConnection con, SqlCeTransaction tran);

        int ExecuteUpdate(T model, SqlCeConnection con, SqlCeTransaction tran);

        int ExecuteDelete(T model, SqlCeConnection con, SqlCeTransaction tran);
    }

    /// <summary>
    /// ストレージ(ID とシリアライズしたデータの組)のコマンドです。
    /// </summary>
    public interface IStorageCrudCommands : ICudCommands<Storage>
    {
        /// <summary>すべての行を読みます。</summary>
        IList<Storage> ExecuteSelect(SqlCeConnection con, SqlCeTransaction tran);

        /// <summary>指定した ID の行を読みます。ない場合は null。</summary>
        Storage ExecuteSelect(Guid id, SqlCeConnection con, SqlCeTransaction tran);
    }
}
