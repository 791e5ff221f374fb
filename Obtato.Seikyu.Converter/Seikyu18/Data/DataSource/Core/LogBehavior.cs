/*
 * Interception behavior that writes an info log line naming the target's runtime type and the
 * method whenever Execute, Create, Update or Delete is called. It then passes the call on
 * unchanged; other methods, such as GetQuery, go through without logging.
 */
namespace Obtato.Seikyu.Converter.Seikyu18.Data.DataSource.Core
{
    using System.Collections.Generic;
    using System.Linq;
    using Unity;
    using Microsoft.Practices.Unity.InterceptionExtension;
    using Slf;

    /// <summary>
    ///   メソッド呼び出しログの振る舞いインターセプターを提供します。
    /// </summary>
    public class LogBehavior : IInterceptionBehavior
    {
        /// <summary>
        /// Matching is by method name only, so every overload or same-named method on an
        /// intercepted target is logged as well.
        /// </summary>
        private static readonly string[] TargetMethodNames = 
        {
            "Execute", typeof(IDao<>).GetMethod("Create").Name, typeof(IDao<>).GetMethod("Update").Name, typeof(IDao<>).GetMethod("Delete").Name
        };

        [Dependency]
        public ILogger Logger { get; set; }

        public IEnumerable<System.Type> GetRequiredInterfaces()
        {
            return new System.Type[] { };
        }

        /// <summary>
        ///   処理を行います。
        /// </summary>
        /// <param name="input">メソッド引数データ</param>
        /// <param name="getNext">次のインターセプターデリゲート</param>
        /// <returns>メソッド戻り値データ</returns>
        public IMethodReturn Invoke(IMethodInvocation input, GetNextInterceptionBehaviorDelegate getNext)
        {
            if (TargetMethodNames.Contains(input.MethodBase.Name)) {
                // The line is written before the call proceeds, so it appears even when the call
                // then fails.
                Logger.Info("[DataAccess] call {0}.{1}", input.Target.GetType().Name, input.MethodBase.Name);
            }

            return getNext()(input, getNext);
        }

        public bool WillExecute
        {
            get { return true; }
        }
    }
}
