/*
 * Interception behavior that wraps Create, Update and Delete calls on a DAO in a SQL Server
 * Compact transaction. It commits when the call returns no exception and rolls back when it does.
 * Other methods go straight to the next behavior, and so do calls made while the target already
 * holds a transaction; such calls join the outer transaction. The behavior reaches the DAO through
 * IConnectionInfo. It opens the DAO's connection if needed and puts the new transaction in its
 * Transaction property for the call to use. Afterwards it clears that property and closes the
 * connection only if it opened it.
 */
using System;
using Microsoft.Practices.Unity.InterceptionExtension;
using System.Data.SqlServerCe;
using System.Linq;

namespace Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.Core
{
    /// <summary>
    /// 登録・更新・削除をトランザクション内で実行する。
    /// </summary>
    public class TransactionManagerBehavior : IInterceptionBehavior
    {
        // トランザクション管理の対象となるメソッド名
        static readonly string[] TargetMethodNames =
            new[] {
                typeof(IDao<>).GetMethod("Create").Name,
                typeof(IDao<>).GetMethod("Update").Name,
                typeof(IDao<>).GetMethod("Delete").Name,
            };

        [System.Diagnostics.DebuggerStepThrough]
        public virtual System.Collections.Generic.IEnumerable<Type> GetRequiredInterfaces()
        {
            return Type.EmptyTypes;
        }

        /// <summary>
        /// 対象メソッドをトランザクション内で実行し、
        /// 成功時はコミット、失敗時はロールバックする。
        /// </summary>
        /// <param name="input"></param>
        /// <param name="getNext"></param>
        /// <returns></returns>
        [System.Diagnostics.DebuggerStepThrough]
        public IMethodReturn Invoke(IMethodInvocation input, GetNextInterceptionBehaviorDelegate getNext)
        {
            if (!TargetMethodNames.Contains(input.MethodBase.Name))
            {
                // 対象外のメソッドはトランザクションを開始しない
                return getNext()(input, getNext);
            }
            // All three DAO base classes that implement IConnectionInfo expose Connection and
            // Transaction as settable properties, which is what this behavior writes to.
            var conInfo = input.Target as IConnectionInfo;
            if (conInfo.Transaction != null)
            {
                // すでに外側でトランザクション開始している場合
                return getNext()(input, getNext);
            }
            // The lock object is an instance field, so calls are serialized only through this
            // behavior instance.
            lock (_lockObject)
            {
                var needClose = false;
                try
                {
                    // needClose is assigned before BeginTransaction, so the finally block still
                    // closes a connection opened here if starting the transaction throws.
                    needClose = EnsureConnectionOpen(conInfo);
                    using (var sqlcmt = conInfo.Connection.BeginTransaction())
                    {
                        conInfo.Transaction = sqlcmt;
                        var result = getNext()(input, getNext);
                        if (result.Exception != null)
                        {
                            if (conInfo.Transaction != null)
                            {
                                conInfo.Transaction.Rollback();
                            }
                        }
                        else
                        {
                            conInfo.Transaction.Commit();
                        }
                        return result;
                    }
                }
                catch (SqlCeException ex)
                {
                    // データベースへのアクセスで起こったエラーは、例外を戻り値として返す
                    return input.CreateExceptionMethodReturn(ex);
                }
                finally
                {
                    // Clearing the property leaves the DAO without a finished transaction, so its
                    // next target call is not mistaken for a nested one and starts its own
                    // transaction.
                    conInfo.Transaction = null;
                    if (needClose)
                    {
                        CloseConnection(conInfo);
                    }
                }
            }
        }

        /// <summary>
        /// コネクションの状態を確認し,開いていない場合は開く.
        /// </summary>
        /// <returns>true : コネクションを開いた(閉じる必要がある)</returns>
        [System.Diagnostics.DebuggerStepThrough]
        static bool EnsureConnectionOpen(IConnectionInfo conInfo)
        {
            if (conInfo.Connection.State != System.Data.ConnectionState.Open)
            {
                conInfo.Connection.Open();
                return true;
            }
            return false;
        }

        /// <summary>
        /// コネクションを閉じることを試みる.
        /// エラーは無視します.
        /// </summary>
        static void CloseConnection(IConnectionInfo conInfo)
        {
            try
            {
                // Close failures are swallowed so they cannot replace the result or exception
                // already produced by the call.
                conInfo.Connection.Close();
            }
            catch { } // エラーは無視

        }

        /// <summary>
        /// インターセプターを有効にするかどうか。
        /// </summary>
        public bool WillExecute
        {
            get { return true; }
        }

        #region --- Field ---

        /// <summary>
        /// ロックオブジェクト
        /// </summary>
        readonly object _lockObject = new object();

        #endregion
    }
}
