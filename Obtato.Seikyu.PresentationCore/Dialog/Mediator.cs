/*
 * Routes named messages between view models. RegisterHandler stores each callback as a WeakHandler
 * under its message name. NotifyColleagues takes a snapshot of the live handlers under the lock,
 * then calls them outside it, rebuilding each delegate from its MethodInfo and a weakly held
 * owner. Dead handlers and empty entries are pruned only when a message is sent.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Obtato.Seikyu.Presentation.Dialog
{
    /// <summary>
    /// 画面間のメッセージを仲介する。メッセージ名ごとに登録されたハンドラ（同僚）だけに通知する。
    /// ハンドラの持ち主は弱参照で保持するので、登録したビューモデルの寿命を延ばさない。
    /// </summary>
    public class Mediator
    {
        /// <summary>
        /// Created once, the first time the type is used; callers reach it through Instance.
        /// </summary>
        private static readonly Mediator _instance = new Mediator();

        private readonly Dictionary<string, List<WeakHandler>> _handlers = new Dictionary<string, List<WeakHandler>>();

        private readonly object _syncRoot = new object();

        /// <summary>唯一のインスタンス。</summary>
        public static Mediator Instance
        {
            get { return _instance; }
        }

        /// <summary>メッセージにハンドラを登録する。</summary>
        public void RegisterHandler<T>(string message, Action<T> callback)
        {
            // The cast selects the non-generic overload; without it, the call would resolve to
            // this method again.
            RegisterHandler(message, (Delegate)callback);
        }

        /// <summary>メッセージにハンドラを登録する。ハンドラの引数は 0 個か 1 個。</summary>
        public void RegisterHandler(string message, Delegate callback)
        {
            if (message == null) throw new ArgumentNullException("message");
            if (callback == null) throw new ArgumentNullException("callback");

            lock (_syncRoot)
            {
                List<WeakHandler> list;
                if (!_handlers.TryGetValue(message, out list))
                {
                    list = new List<WeakHandler>();
                    _handlers.Add(message, list);
                }
                // Duplicates are not checked, so a callback registered twice runs twice per
                // notification.
                list.Add(new WeakHandler(callback));
            }
        }

        /// <summary>
        /// 持ち主が target のハンドラをすべて取り除く。取り除いたハンドラには、通知の途中でももう届けない。
        /// </summary>
        public void UnregisterHandlers(object target)
        {
            lock (_syncRoot)
            {
                foreach (var list in _handlers.Values)
                {
                    // A handler whose owner has been collected has a null Target, so passing null
                    // also removes those handlers.
                    list.RemoveAll(x => x.Release(target));
                }
            }
        }

        /// <summary>メッセージに登録されたハンドラへ引数付きで通知する。</summary>
        public void NotifyColleagues<T>(string message, T parameter)
        {
            // An exception from one handler ends this loop, so handlers later in the snapshot are
            // not called.
            foreach (var handler in GetAliveHandlers(message))
            {
                handler.Invoke(parameter, true);
            }
        }

        /// <summary>メッセージに登録されたハンドラへ引数なしで通知する。引数を取るハンドラには既定値が渡る。</summary>
        public void NotifyColleagues(string message)
        {
            foreach (var handler in GetAliveHandlers(message))
            {
                // For example, an Action<int> handler receives 0 here and an Action<string>
                // handler receives null.
                handler.Invoke(null, false);
            }
        }

        private List<WeakHandler> GetAliveHandlers(string message)
        {
            lock (_syncRoot)
            {
                List<WeakHandler> list;
                // A null message, or one with no registrations, gives an empty list.
                if (message == null || !_handlers.TryGetValue(message, out list))
                {
                    return new List<WeakHandler>();
                }
                // 持ち主が回収されたハンドラは取り除く。
                list.RemoveAll(x => !x.IsAlive);
                // A name whose list is now empty is removed from the dictionary.
                if (list.Count == 0)
                {
                    _handlers.Remove(message);
                }
                // 通知中にハンドラが登録されても列挙が壊れないよう、写しを返す。
                return new List<WeakHandler>(list);
            }
        }

        /// <summary>持ち主を弱参照で保持するハンドラ。</summary>
        private sealed class WeakHandler
        {
            private readonly WeakReference _target;
            private readonly MethodInfo _method;
            private readonly Type _delegateType;
            private readonly bool _isStatic;
            /// <summary>
            /// Set by Release. Invoke checks it again because a snapshot taken before unregistering
            /// can still contain this handler.
            /// </summary>
            private bool _released;

            public WeakHandler(Delegate callback)
            {
                // A static method has no owner, so it stays alive until it is released.
                _isStatic = callback.Target == null;
                _target = _isStatic ? null : new WeakReference(callback.Target);
                _method = callback.Method;
                _delegateType = callback.GetType();
            }

            public bool IsAlive
            {
                get { return !_released && (_isStatic || _target.IsAlive); }
            }

            /// <summary>持ち主が target なら、以後届けないようにして true を返す。</summary>
            public bool Release(object target)
            {
                if (_isStatic || !ReferenceEquals(_target.Target, target)) return false;
                _released = true;
                return true;
            }

            public void Invoke(object parameter, bool hasParameter)
            {
                if (_released) return;

                object target = null;
                if (!_isStatic)
                {
                    target = _target.Target;
                    // An owner collected after the snapshot was taken is skipped without error.
                    if (target == null) return;
                }

                var parameters = _method.GetParameters();
                // The delegate is rebuilt for each call, so the owner is held strongly only while
                // the handler runs.
                Delegate callback = _isStatic
                    ? Delegate.CreateDelegate(_delegateType, _method)
                    : Delegate.CreateDelegate(_delegateType, target, _method);

                if (parameters.Length == 0)
                {
                    callback.DynamicInvoke();
                    return;
                }

                var parameterType = parameters[0].ParameterType;
                if (!hasParameter || parameter == null)
                {
                    // A missing or null argument becomes the parameter type's default; Activator
                    // gives 0 for int and false for bool. Sending "abc" to an Action<int> handler
                    // is skipped.
                    parameter = parameterType.IsValueType ? Activator.CreateInstance(parameterType) : null;
                }
                else if (!parameterType.IsInstanceOfType(parameter))
                {
                    // 型の合わない引数は、このハンドラには届けない。
                    return;
                }

                // ExceptionDispatchInfo rethrows the handler's own exception with its original
                // stack trace, instead of the reflection wrapper.
                try
                {
                    callback.DynamicInvoke(parameter);
                }
                catch (TargetInvocationException ex)
                {
                    // ハンドラ自身の例外はそのまま呼び出し元へ伝える。
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                }
            }
        }
    }
}
