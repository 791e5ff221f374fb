/*
 * Unity interception behavior that first lets the call run down the pipeline. When the result
 * carries a DataAccessException, it shows the injected error message, unless the intercepted DAO
 * has SupressError set. The original return, including its exception, is passed back unchanged.
 */
namespace Obtato.Seikyu.Converter.Seikyu18.Data.DataSource.Core
{
    using System;
    using System.Collections.Generic;
    using Unity;
    using Microsoft.Practices.Unity.InterceptionExtension;

    /// <summary>
    ///   例外ハンドラ操作の振る舞いインターセプターを提供します。
    /// </summary>
    public class DataAccessErrorMessageBehavior : IInterceptionBehavior
    {
        [Dependency]
        public IDataAccessErrorMessage Message { get; set; }

        public IEnumerable<Type> GetRequiredInterfaces()
        {
            return new Type[] {};
        }

        public IMethodReturn Invoke(IMethodInvocation input, GetNextInterceptionBehaviorDelegate getNext)
        {
            var methodReturn = getNext()(input, getNext);
            // Only a DataAccessException triggers the message; any other exception type is
            // returned without one.
            if (methodReturn.Exception is DataAccessException) {
                var dao = input.Target as IDao;
                if (!dao.SupressError) {
                    Message.Show();
                }
            }
            return methodReturn;
        }

        public bool WillExecute
        {
            get { return true; }
        }
    }
}
