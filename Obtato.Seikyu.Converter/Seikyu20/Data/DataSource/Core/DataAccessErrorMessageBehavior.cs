/*
 * Unity interception behavior that lets the intercepted call run first and then, if the result
 * carries a DataAccessException, shows the injected error message unless the target DAO has its
 * SupressError flag set. The exception is never cleared or replaced, and the original result is
 * returned as it came back, so the caller still sees the failure after the message.
 */
using Unity;
using Microsoft.Practices.Unity.InterceptionExtension;

namespace Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.Core
{
    /// <summary>
    /// データアクセスで発生した例外時のエラーハンドリング
    /// </summary>
    public class DataAccessErrorMessageBehavior : IInterceptionBehavior
    {
        /// <summary>
        /// エラーハンドリングを行うメッセージ
        /// </summary>
        [Dependency]
        public IDataAccessErrorMessage Message { get; set; }

        [System.Diagnostics.DebuggerStepThrough]
        public System.Collections.Generic.IEnumerable<System.Type> GetRequiredInterfaces()
        {
            return System.Type.EmptyTypes;
        }

        /// <summary>
        /// エラーメッセージ表示
        /// </summary>
        /// <param name="input"></param>
        /// <param name="getNext"></param>
        /// <returns></returns>
        [System.Diagnostics.DebuggerStepThrough]
        public IMethodReturn Invoke(IMethodInvocation input, GetNextInterceptionBehaviorDelegate getNext)
        {
            var result = getNext()(input, getNext);

            // Other exception types pass through without a message; DataAccessExceptionBehavior
            // wraps any exception from the call into this type.
            if (result.Exception is DataAccessException)
            {
                // The suppression flag is read from the intercepted DAO itself, which receives it
                // through its constructor.
                var iDao = input.Target as IDao;

                // サプレスの指定があれば表示しない
                if (!iDao.SupressError)
                {
                    Message.Show();
                }
            }

            return result;
        }

        public bool WillExecute
        {
            get { return true; }
        }
    }
}
