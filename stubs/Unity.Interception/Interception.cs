// Stand-in for Unity.Interception's container extension (namespace Microsoft.Practices.Unity.InterceptionExtension),
// which NuGet does not serve. Built on Unity 5's extension points; the proxies are made by Castle DynamicProxy.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Castle.DynamicProxy;
using Unity;
using Unity.Builder;
using Unity.Extension;
using Unity.Strategies;

namespace Microsoft.Practices.Unity.InterceptionExtension
{
    /// <summary>
    /// Container extension that makes <see cref="Interceptor{TInterceptor}"/> and <see cref="InterceptionBehavior{TBehavior}"/>
    /// take effect. Add it before the registrations that use them.
    /// </summary>
    public class Interception : UnityContainerExtension
    {
        protected override void Initialize()
        {
            // PostBuildUp runs in reverse stage order, so this wraps the object before the lifetime stage keeps it.
            Context.Strategies.Add(new InterceptionStrategy(), UnityBuildStage.PostInitialization);
        }
    }

    /// <summary>
    /// Wraps a built object in an interface proxy when its registration asks for interception.
    /// </summary>
    internal class InterceptionStrategy : BuilderStrategy
    {
        private static readonly ProxyGenerator Generator = new ProxyGenerator();

        public override void PostBuildUp(ref BuilderContext context)
        {
            var interfaceType = context.RegistrationType;
            var policy = context.Registration?.Get(typeof(InterceptionPolicy)) as InterceptionPolicy;
            if (policy == null && interfaceType.IsGenericType)
            {
                // A closed generic type's registration is made from the open one without its policies.
                policy = context.Get(interfaceType.GetGenericTypeDefinition(), context.Name, typeof(InterceptionPolicy)) as InterceptionPolicy;
            }
            if (policy == null || !policy.Intercept || context.Existing == null || !interfaceType.IsInterface
                || context.Existing is IProxyTargetAccessor)
            {
                return;
            }

            var container = context.Container;
            var behaviors = policy.BehaviorTypes
                .Select(t => (IInterceptionBehavior)container.Resolve(t, null))
                .Where(b => b.WillExecute)
                .ToArray();
            if (behaviors.Length == 0)
            {
                return;
            }

            var additional = behaviors.SelectMany(b => b.GetRequiredInterfaces()).Distinct().Where(t => t != interfaceType).ToArray();
            context.Existing = Generator.CreateInterfaceProxyWithTarget(
                interfaceType, additional, context.Existing, new BehaviorPipeline(behaviors));
        }
    }

    /// <summary>
    /// Runs the behaviours around each call made on the proxy, the target call last.
    /// </summary>
    internal class BehaviorPipeline : IInterceptor
    {
        private readonly IInterceptionBehavior[] _behaviors;

        public BehaviorPipeline(IInterceptionBehavior[] behaviors)
        {
            _behaviors = behaviors;
        }

        public void Intercept(IInvocation invocation)
        {
            var input = new MethodInvocation(invocation);
            var index = 0;
            InvokeInterceptionBehaviorDelegate callTarget = (i, next) => input.Proceed();
            GetNextInterceptionBehaviorDelegate getNext =
                () => index < _behaviors.Length ? _behaviors[index++].Invoke : callTarget;

            var result = getNext()(input, getNext);
            if (result.Exception != null)
            {
                ExceptionDispatchInfo.Capture(result.Exception).Throw();
            }
            invocation.ReturnValue = result.ReturnValue;
        }
    }

    internal class MethodInvocation : IMethodInvocation
    {
        private readonly IInvocation _invocation;

        public MethodInvocation(IInvocation invocation)
        {
            _invocation = invocation;
        }

        public object Target => _invocation.InvocationTarget;

        public MethodBase MethodBase => _invocation.Method;

        public IMethodReturn CreateExceptionMethodReturn(Exception ex)
        {
            return new MethodReturn(null, ex);
        }

        /// <summary>
        /// Calls the target; an exception it throws is returned, not thrown, so the behaviours see it.
        /// </summary>
        public IMethodReturn Proceed()
        {
            try
            {
                _invocation.Proceed();
                return new MethodReturn(_invocation.ReturnValue, null);
            }
            catch (Exception ex)
            {
                return new MethodReturn(null, ex);
            }
        }
    }

    internal class MethodReturn : IMethodReturn
    {
        public MethodReturn(object returnValue, Exception exception)
        {
            ReturnValue = returnValue;
            Exception = exception;
        }

        public object ReturnValue { get; }

        public Exception Exception { get; }
    }
}
