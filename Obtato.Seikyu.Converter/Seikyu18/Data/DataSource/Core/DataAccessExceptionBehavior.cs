/*
 * Interception behavior that runs the rest of the pipeline and, if the call failed, logs the
 * exception through the injected logger. It then replaces the exception with a DataAccessException
 * that keeps the original message and holds the original as its inner exception; successful
 * returns go back untouched.
 */
namespace Obtato.Seikyu.Converter.Seikyu18.Data.DataSource.Core
{
    using System;
    using System.Collections.Generic;
    using Unity;
    using Microsoft.Practices.Unity.InterceptionExtension;
    using Slf;

    /// <summary>
    ///   例外ハンドラ操作の振る舞いインターセプターを提供します。
    /// </summary>
    public class DataAccessExceptionBehavior : IInterceptionBehavior
    {
        [Dependency]
        public ILogger Logger { get; set; }

        public IEnumerable<Type> GetRequiredInterfaces()
        {
            return new Type[] { };
        }

        public IMethodReturn Invoke(IMethodInvocation input, GetNextInterceptionBehaviorDelegate getNext)
        {
            var methodReturn = getNext()(input, getNext);
            if (methodReturn.Exception != null) {
                Logger.Error(methodReturn.Exception, "DB エラー: ");
                // A behavior that checks for DataAccessException, such as
                // DataAccessErrorMessageBehavior, sees this wrapped exception only if it sits
                // outside this behavior in the pipeline.
                return input.CreateExceptionMethodReturn(new DataAccessException(methodReturn.Exception.Message, methodReturn.Exception));
            }
            return methodReturn;
        }

        public bool WillExecute
        {
            get { return true; }
        }
    }
}
