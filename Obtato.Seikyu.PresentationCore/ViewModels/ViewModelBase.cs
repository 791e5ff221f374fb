/*
 * Base for view models. It raises property-change notifications and lets a view model ask its
 * window to close or activate, through events that the window service wires up when it shows the
 * window. Dispose removes the view model's Mediator handlers before the subclass's OnDispose runs.
 * SetupVisualizer is static, so one registration routine is shared by every visualizer service.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using Obtato.Seikyu.Presentation.Dialog;

namespace Obtato.Seikyu.Presentation.ViewModels
{
    /// <summary>
    /// ビューモデルの基底クラス。変更通知、画面への閉じる・活性化の要求、破棄を受け持つ。
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// The argument is built once from the lambda and shared by every instance, so a change
        /// never rebuilds it.
        /// </summary>
        private static readonly PropertyChangedEventArgs _displayNameChangeArgs =
            ObservableHelper.CreateArgs<ViewModelBase>(x => x.DisplayName);

        private string _displayName;

        /// <summary>
        /// 画面名とビューの対応を登録する処理。
        /// 画面表示サービス（<see cref="WPFUIVisualizerService"/>）が作られるときに呼ばれる。
        /// </summary>
        public static Action<IUIVisualizerService> SetupVisualizer { get; set; }

        /// <summary>プロパティが変更されたときに発生する。</summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>画面を閉じるよう求めるときに発生する。</summary>
        public event EventHandler<CloseRequestEventArgs> CloseRequest;

        /// <summary>画面を活性化するよう求めるときに発生する。</summary>
        public event EventHandler<EventArgs> ActivateRequest;

        /// <summary>表示名。</summary>
        public virtual string DisplayName
        {
            get { return _displayName; }
            set
            {
                // Notifies only on an actual change; strings compare by value, so setting the same
                // text again raises nothing.
                if (_displayName != value)
                {
                    _displayName = value;
                    NotifyPropertyChanged(_displayNameChangeArgs);
                }
            }
        }

        /// <summary>画面の読み込みが済んだかどうか。</summary>
        protected bool IsLoaded { get; private set; }

        /// <summary>現在の画面スレッドの処理が済んだ後に処理を実行する。</summary>
        public static void BeginInvoke(Action action)
        {
            if (action == null) throw new ArgumentNullException("action");
            // Outside a running Application, the calling thread's dispatcher is used, and the
            // action runs only if that thread processes its dispatcher queue.
            var dispatcher = Application.Current != null ? Application.Current.Dispatcher : Dispatcher.CurrentDispatcher;
            dispatcher.BeginInvoke(action);
        }

        /// <summary>画面を閉じるよう求める。</summary>
        /// <param name="result">ダイアログの結果。</param>
        public void RaiseCloseRequest(bool? result = null)
        {
            // Copying the delegate first means that a handler removed on another thread between
            // the check and the call cannot cause a call through null.
            var handler = CloseRequest;
            if (handler != null)
            {
                // With no window wired to this view model, the request is simply dropped.
                handler(this, new CloseRequestEventArgs(result));
            }
        }

        /// <summary>画面を活性化するよう求める。</summary>
        public void RaiseActivateRequest()
        {
            var handler = ActivateRequest;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>プロパティの変更を通知する。</summary>
        protected void NotifyPropertyChanged(PropertyChangedEventArgs args)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>画面の読み込みが済んだときの処理。</summary>
        protected virtual void OnWindowLoaded()
        {
            IsLoaded = true;
        }

        /// <summary>画面が閉じられるときの処理。</summary>
        protected virtual void OnWindowClose()
        {
        }

        /// <summary>破棄する。破棄したビューモデルには、Mediator のメッセージはもう届かない。</summary>
        public void Dispose()
        {
            Mediator.Instance.UnregisterHandlers(this);
            OnDispose();
        }

        /// <summary>破棄するときの処理。</summary>
        protected virtual void OnDispose()
        {
        }
    }
}
