using Unity;
using Microsoft.Practices.Unity.InterceptionExtension;
using Slf;

namespace Obtato.Seikyu.BizLogic.Data.DataSource.Core
{
    /// <summary>
    /// データアクセスで発生したSqlExceptionを
    /// データアクセス例外に変換する。
    /// </summary>
    public class DataAccessExceptionBehavior : IInterceptionBehavior
    {
        [Dependency]
        public ILogger Logger { get; set; }

        [System.Diagnostics.DebuggerStepThrough]
        public System.Collections.Generic.IEnumerable<System.Type> GetRequiredInterfaces()
        {
            return System.Type.EmptyTypes;
        }

        /// <summary>
        /// 完了条件 :
        ///  sql の例外をキャッチすること
        ///  例外をセットした IMethodReturn を返すこと
        ///  SqlException のエラーメッセージで画面の表示に使えるもの(メインフレーム側で表示しますでも) は使う
        /// </summary>
        /// <param name="input"></param>
        /// <param name="getNext"></param>
        /// <returns></returns>
        [System.Diagnostics.DebuggerStepThrough]
        public IMethodReturn Invoke(IMethodInvocation input, GetNextInterceptionBehaviorDelegate getNext)
        {
            // The rest of the pipeline runs first. This behavior never catches anything itself; it
            // only inspects the exception carried in the returned result.
            var result = getNext()(input, getNext);

            if (result.Exception != null)
            {
                // 実行時のエラーは、ログレベルはエラー
                Logger.Error(result.Exception, "DB エラー: ");
                // Every failure is wrapped as DataAccessException, not only SQL errors, and the
                // original is kept as the inner exception. DataAccessErrorMessageBehavior reacts
                // only to this type.
                return input.CreateExceptionMethodReturn(new DataAccessException(result.Exception.Message, result.Exception));
            }

            return result;
        }

        public bool WillExecute
        {
            get { return true; }
        }
    }
}
