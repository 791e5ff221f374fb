// Stand-in for Unity.Interception's behaviour contracts (namespace Microsoft.Practices.Unity.InterceptionExtension),
// which NuGet does not serve. Only the members the program's behaviours use.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Microsoft.Practices.Unity.InterceptionExtension
{
    /// <summary>
    /// Returns the delegate that runs the next behaviour in the pipeline (or the target method after the last one).
    /// </summary>
    public delegate InvokeInterceptionBehaviorDelegate GetNextInterceptionBehaviorDelegate();

    /// <summary>
    /// Runs one step of the pipeline.
    /// </summary>
    public delegate IMethodReturn InvokeInterceptionBehaviorDelegate(IMethodInvocation input, GetNextInterceptionBehaviorDelegate getNext);

    /// <summary>
    /// A behaviour that runs around each call made through an intercepted interface.
    /// </summary>
    public interface IInterceptionBehavior
    {
        IMethodReturn Invoke(IMethodInvocation input, GetNextInterceptionBehaviorDelegate getNext);

        /// <summary>
        /// Interfaces the proxy must implement in addition to the intercepted one.
        /// </summary>
        IEnumerable<Type> GetRequiredInterfaces();

        /// <summary>
        /// False leaves the behaviour out of the pipeline.
        /// </summary>
        bool WillExecute { get; }
    }

    /// <summary>
    /// The call being intercepted.
    /// </summary>
    public interface IMethodInvocation
    {
        /// <summary>
        /// The object the call goes to in the end (the built object, not the proxy).
        /// </summary>
        object Target { get; }

        /// <summary>
        /// The interface method called.
        /// </summary>
        MethodBase MethodBase { get; }

        /// <summary>
        /// A result that makes the caller see <paramref name="ex"/> thrown.
        /// </summary>
        IMethodReturn CreateExceptionMethodReturn(Exception ex);
    }

    /// <summary>
    /// The outcome of an intercepted call: a return value, or an exception to throw to the caller.
    /// </summary>
    public interface IMethodReturn
    {
        object ReturnValue { get; }

        Exception Exception { get; }
    }
}
