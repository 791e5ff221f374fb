// Stand-in for Unity.Interception's registration members Interceptor<T>, InterfaceInterceptor and
// InterceptionBehavior<T> (namespace Microsoft.Practices.Unity.InterceptionExtension), which NuGet does not serve.
// They only record on the registration what the Interception extension does when the type is resolved.
using System;
using System.Collections.Generic;
using Unity.Injection;
using Unity.Policy;
using Unity.Resolution;

namespace Microsoft.Practices.Unity.InterceptionExtension
{
    /// <summary>
    /// Intercepts calls through the registered interface: the resolved object is handed out wrapped in a proxy
    /// that implements that interface.
    /// </summary>
    public class InterfaceInterceptor
    {
    }

    /// <summary>
    /// Turns interception on for a registration. Only <see cref="InterfaceInterceptor"/> is supported.
    /// </summary>
    public class Interceptor<TInterceptor> : InjectionMember
        where TInterceptor : InterfaceInterceptor
    {
        public override bool BuildRequired => true;

        public override void AddPolicies<TContext, TPolicySet>(Type registeredType, Type mappedToType, string name, ref TPolicySet policies)
        {
            InterceptionPolicy.For(ref policies).Intercept = true;
        }
    }

    /// <summary>
    /// Adds a behaviour, resolved from the container, to the pipeline of an intercepted registration.
    /// Behaviours run in the order they are registered, the first one outermost.
    /// </summary>
    public class InterceptionBehavior<TBehavior> : InjectionMember
        where TBehavior : IInterceptionBehavior
    {
        public override bool BuildRequired => true;

        public override void AddPolicies<TContext, TPolicySet>(Type registeredType, Type mappedToType, string name, ref TPolicySet policies)
        {
            InterceptionPolicy.For(ref policies).BehaviorTypes.Add(typeof(TBehavior));
        }
    }

    /// <summary>
    /// What the registration members recorded on one registration.
    /// </summary>
    internal class InterceptionPolicy
    {
        public bool Intercept;

        public readonly List<Type> BehaviorTypes = new List<Type>();

        public static InterceptionPolicy For<TPolicySet>(ref TPolicySet policies)
            where TPolicySet : IPolicySet
        {
            var policy = policies.Get(typeof(InterceptionPolicy)) as InterceptionPolicy;
            if (policy == null)
            {
                policy = new InterceptionPolicy();
                policies.Set(typeof(InterceptionPolicy), policy);
            }
            return policy;
        }
    }
}
