/*
 * Interception behavior that wraps each Create, Update or Delete call in its own SQL CE
 * transaction when the target DAO does not already carry one. It opens the connection if it was
 * closed and stores the new transaction on the target's IConnectionInfo so the DAO's commands use
 * it. It commits when the call succeeds, rolls back when the call returned an exception, and
 * finally clears the transaction and closes the connection only if it opened it. Calls to other
 * methods, and calls on a DAO that already has a transaction, pass straight through.
 */
namespace Obtato.Seikyu.Converter.Seikyu18.Data.DataSource.Core
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlServerCe;
    using System.Linq;
    using Microsoft.Practices.Unity.InterceptionExtension;

    /// <summary>
    ///   トランザクションの振る舞いインターセプターを提供します。
    /// </summary>
    public class TransactionManagerBehavior : IInterceptionBehavior
    {
        private readonly object _lockObject = new object();
        /// <summary>
        /// これらのメソッドにトランザクション処理を施します。
        /// </summary>
        private static readonly string[] TargetMethodNames = 
        {
            typeof(IDao<>).GetMethod("Create").Name, typeof(IDao<>).GetMethod("Update").Name,typeof(IDao<>).GetMethod("Delete").Name
        };

        public virtual IEnumerable<Type> GetRequiredInterfaces()
        {
            return new Type[] { };
        }

        /// <summary>
        ///   処理を行います。
        /// </summary>
        /// <param name="input">メソッド引数データ</param>
        /// <param name="getNext">次のインターセプターデリゲート</param>
        /// <returns>メソッド戻り値データ</returns>
        public IMethodReturn Invoke(IMethodInvocation input, GetNextInterceptionBehaviorDelegate getNext)
        {
            if (!TargetMethodNames.Contains(input.MethodBase.Name)) {
                return getNext()(input, getNext);
            }

            var conInfo = input.Target as IConnectionInfo;
            // An existing transaction is left for whoever set it to commit or roll back; this call
            // just runs inside it.
            if (conInfo.Transaction != null) {
                return getNext()(input, getNext);
            }

            // The lock object is per behavior instance, so it serialises wrapped calls only among
            // targets sharing this instance.
            lock (_lockObject) {
                var isConnectionOpened = false;
                try {
                    isConnectionOpened = EnsureConnectionOpen(conInfo);

                    using (var transaction = conInfo.Connection.BeginTransaction()) {
                        conInfo.Transaction = transaction;

                        var ret = getNext()(input, getNext);
                        if (ret.Exception != null) {
                            if (conInfo.Transaction != null) {
                                conInfo.Transaction.Rollback();
                            }
                        } else {
                            conInfo.Transaction.Commit();
                        }
                        return ret;
                    }
                } catch (System.Data.SqlServerCe.SqlCeException ex) {
                    // A SqlCeException thrown while opening, beginning, committing or rolling back
                    // becomes an exception return instead of propagating; other exception types
                    // are not caught here.
                    return input.CreateExceptionMethodReturn(ex);
                } finally {
                    // Clearing the property in finally means the DAO is left without a transaction
                    // after the call, whether it succeeded or failed.
                    conInfo.Transaction = null;
                    if (isConnectionOpened) {
                        CloseConnection(conInfo);
                    }
                }
            }
        }

        private static bool EnsureConnectionOpen(IConnectionInfo conInfo)
        {
            if (conInfo.Connection.State != ConnectionState.Open) {
                conInfo.Connection.Open();
                return true;
            }
            return false;
        }

        private static void CloseConnection(IConnectionInfo conInfo)
        {
            try {
                conInfo.Connection.Close();
            } catch {
            }
        }

        public bool WillExecute
        {
            get { return true; }
        }
    }
}
