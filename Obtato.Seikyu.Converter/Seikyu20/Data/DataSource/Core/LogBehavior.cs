/*
 * Interception behavior that writes an info log line before the call proceeds, but only when the
 * intercepted method's name is in a fixed list. It then passes the call on and returns the result
 * unchanged. Matching is by name alone, so any method on the target with one of these names is
 * logged, whatever its parameters or declaring type.
 */
using Unity;
using Microsoft.Practices.Unity.InterceptionExtension;
using Slf;
using System.Linq;

namespace Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.Core
{
    /// <summary>
    /// データアクセスメソッドの呼び出しをログに出力する。
    /// </summary>
    public class LogBehavior : IInterceptionBehavior
    {
        /// <summary>
        /// The IDao&lt;&gt; entries resolve to "Create", "Update" and "Delete"; GetMethod returns
        /// null for a name it cannot find, and reading Name on it would then make this static
        /// initializer throw.
        /// </summary>
        static readonly string[] TargetMethodNames =
            new[] {
                "Execute", // CudCommand.ExecuteXXXX
                typeof(IDao<>).GetMethod("Create").Name,
                typeof(IDao<>).GetMethod("Update").Name,
                typeof(IDao<>).GetMethod("Delete").Name,
            };

        /// <summary>
        /// ログ出力に使用するILogger。
        /// </summary>
        [Dependency]
        public ILogger Logger { get; set; }

        public System.Collections.Generic.IEnumerable<System.Type> GetRequiredInterfaces()
        {
            return System.Type.EmptyTypes;
        }

        /// <summary>
        /// 対象メソッドの呼び出し時に「[DataAccess] call 型名.メソッド名」をログに出力する。
        /// </summary>
        /// <param name="input"></param>
        /// <param name="getNext"></param>
        /// <returns></returns>
        public IMethodReturn Invoke(IMethodInvocation input, GetNextInterceptionBehaviorDelegate getNext)
        {
            // The LINQ Contains is an exact, case-sensitive string comparison against the runtime
            // method name.
            if (TargetMethodNames.Contains(input.MethodBase.Name))
            {
                Logger.Info("[DataAccess] call {0}.{1}",
                    input.Target.GetType().Name, input.MethodBase.Name);
            }

            var result = getNext()(input, getNext);

            return result;
        }

        public bool WillExecute
        {
            get { return true; }
        }
    }
}
