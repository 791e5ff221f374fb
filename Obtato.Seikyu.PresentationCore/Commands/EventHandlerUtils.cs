/*
 * Wraps an event handler so the event source holds the handler's owner only through a weak
 * reference, and lets the wrapper remove itself once the owner has been collected. A caller
 * subscribes the returned delegate and passes an action that removes it, e.g.
 * MakeWeak<EventArgs>(OnChanged, h => source.Changed -= h).
 */
using System;
using System.Reflection;

namespace Obtato.Seikyu.PresentationCore.Commands
{
    /// <summary>
    /// イベントハンドラを弱参照で登録するための補助。
    /// </summary>
    public static class EventHandlerUtils
    {
        /// <summary>
        /// ハンドラの持ち主を弱参照で保持するハンドラを作る。
        /// 持ち主が回収された後にイベントが来ると、<paramref name="unregister"/> で自分自身を登録解除する。
        /// </summary>
        public static EventHandler<TEventArgs> MakeWeak<TEventArgs>(EventHandler<TEventArgs> eventHandler, Action<EventHandler<TEventArgs>> unregister)
        {
            if (eventHandler == null) throw new ArgumentNullException("eventHandler");

            // 静的メソッドは持ち主がいないので、そのまま使う。
            if (eventHandler.Target == null)
            {
                return eventHandler;
            }

            // The source keeps the returned Handler delegate, and that delegate in turn keeps the
            // wrapper object alive.
            var weak = new WeakEventHandler<TEventArgs>(eventHandler, unregister);
            return weak.Handler;
        }

        private sealed class WeakEventHandler<TEventArgs>
        {
            private readonly WeakReference _target;
            private readonly MethodInfo _method;
            private Action<EventHandler<TEventArgs>> _unregister;

            public WeakEventHandler(EventHandler<TEventArgs> eventHandler, Action<EventHandler<TEventArgs>> unregister)
            {
                _target = new WeakReference(eventHandler.Target);
                _method = eventHandler.Method;
                _unregister = unregister;
                Handler = Invoke;
            }

            public EventHandler<TEventArgs> Handler { get; private set; }

            private void Invoke(object sender, TEventArgs e)
            {
                var target = _target.Target;
                if (target != null)
                {
                    // A fresh delegate is bound to the live owner on every call, since only the
                    // method and a weak reference are stored.
                    var callback = (EventHandler<TEventArgs>)Delegate.CreateDelegate(typeof(EventHandler<TEventArgs>), target, _method);
                    callback(sender, e);
                    return;
                }

                if (_unregister != null)
                {
                    _unregister(Handler);
                    // Clearing the action makes the removal run at most once, even if the event
                    // fires again before it is gone.
                    _unregister = null;
                }
            }
        }
    }
}
