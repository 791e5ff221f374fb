/*
 * Intercepts DAO interface calls and lets each call run first. If the call ended in a
 * DataAccessException, it shows a message through the injected IDataAccessErrorMessage unless the
 * target DAO's SupressError is set. The exception stays in the returned result, so it still
 * reaches the caller.
 */
namespace Obtato.Seikyu.Converter.Seikyu16.Data.DataSource.Core
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using Unity;
    using Microsoft.Practices.Unity.InterceptionExtension;
    using Obtato.Common.Core;
    using Obtato.Seikyu.Converter.Seikyu16.Data.DataSource;

    [CoverageExclusive("請求16のテスト済みクラスをコンバート用に配置したもののため")]
    public class DataAccessErrorMessageBehavior : IInterceptionBehavior
    {
        /// <summary>
        /// Unity sets this through property injection when it builds the behavior, and the
        /// initializer maps it to DataAccessErrorMessage.
        /// </summary>
        [Dependency]
        public IDataAccessErrorMessage Message { get; set;  }

        #region データアクセスエラー時にメッセージ表示を行うロジック
        [DebuggerStepThrough]
        public IEnumerable<Type> GetRequiredInterfaces()
        {
            // No extra interfaces are added to the proxy.
            return Type.EmptyTypes;
        }

        [DebuggerStepThrough]
        public IMethodReturn Invoke(
            IMethodInvocation input, 
            GetNextInterceptionBehaviorDelegate getNext)
        {
            // The remaining behaviors and the target method run before the check, so the check
            // sees the final outcome.
            var methodReturn = getNext()(input, getNext);

            // A call that completed without error has a null Exception, which fails this test.
            if (methodReturn.Exception is DataAccessException)
            {
                // 呼び出し元が処理を行っているか
                var target = input.Target as IDao;
                if (!target.SupressError)
                {
                    Message.Show();
                }
            }

            return methodReturn;
        }

        public bool WillExecute
        {
            // Returning true keeps this behavior in every intercepted call's pipeline.
            get { return true; }
        }
        #endregion
    }
}
