/*
 * Shows windows for view models by key. The constructor runs the shared
 * ViewModelBase.SetupVisualizer so that routine can call Register, and Show and ShowDialog then
 * build the registered window type through CreateWindow. CreateWindow sets the state as
 * DataContext and may pick an owner. When the state is a ViewModelBase, it also routes that view
 * model's CloseRequest and ActivateRequest events to the window until the window closes. The
 * key-to-type table is the only state, and it is locked on every read and write.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Obtato.Seikyu.Presentation.ViewModels;

namespace Obtato.Seikyu.Presentation.Dialog
{
    /// <summary>
    /// WPF の Window で画面を表示する <see cref="IUIVisualizerService"/>。
    /// 作られるときに <see cref="ViewModelBase.SetupVisualizer"/> を呼んで画面を登録する。
    /// </summary>
    public class WPFUIVisualizerService : IUIVisualizerService
    {
        private readonly Dictionary<string, Type> _registeredWindows = new Dictionary<string, Type>();

        public WPFUIVisualizerService()
        {
            var setup = ViewModelBase.SetupVisualizer;
            // When nothing has set SetupVisualizer, no window is registered, and every Show or
            // ShowDialog call throws for an unknown key.
            if (setup != null)
            {
                setup(this);
            }
        }

        public void Register(string key, Type winType)
        {
            if (string.IsNullOrEmpty(key)) throw new ArgumentNullException("key");
            if (winType == null) throw new ArgumentNullException("winType");
            if (!typeof(Window).IsAssignableFrom(winType)) throw new ArgumentException("Window を継承した型を指定してください。", "winType");

            lock (_registeredWindows)
            {
                // Registering a key again replaces its type rather than failing.
                _registeredWindows[key] = winType;
            }
        }

        public void Show(string key, object state, bool setOwner, EventHandler completedProc)
        {
            var win = CreateWindow(key, state, setOwner, false);
            if (completedProc != null)
            {
                // The handler is attached before Show, so the caller hears of the close however
                // the window gets closed.
                win.Closed += completedProc;
            }
            win.Show();
        }

        public bool? ShowDialog(string key, object state)
        {
            var win = CreateWindow(key, state, true, true);
            // ShowDialog always looks for an owner and wires the modal close handling, then blocks
            // until the window closes.
            return win.ShowDialog();
        }

        private Window CreateWindow(string key, object dataContext, bool setOwner, bool isModal)
        {
            if (string.IsNullOrEmpty(key)) throw new ArgumentNullException("key");

            Type winType;
            lock (_registeredWindows)
            {
                if (!_registeredWindows.TryGetValue(key, out winType))
                {
                    throw new ArgumentException(string.Format("画面 {0} は登録されていません。", key), "key");
                }
            }

            // The registered type needs a public parameterless constructor, or
            // Activator.CreateInstance throws.
            var win = (Window)Activator.CreateInstance(winType);
            win.DataContext = dataContext;

            if (setOwner)
            {
                var owner = FindOwner(win);
                if (owner != null)
                {
                    win.Owner = owner;
                }
            }

            // ビューモデルからの閉じる・活性化の要求を画面につなぐ。
            var viewModel = dataContext as ViewModelBase;
            if (viewModel != null)
            {
                EventHandler<CloseRequestEventArgs> closeRequestHandler;
                if (isModal)
                {
                    closeRequestHandler = (s, e) =>
                    {
                        try
                        {
                            // On a window shown with ShowDialog, setting DialogResult closes it
                            // and makes ShowDialog return e.Result.
                            win.DialogResult = e.Result;
                        }
                        catch (InvalidOperationException)
                        {
                            // モーダルで表示されていないときは直接閉じる。
                            win.Close();
                        }
                    };
                }
                else
                {
                    closeRequestHandler = (s, e) => win.Close();
                }
                EventHandler<EventArgs> activateRequestHandler = (s, e) => win.Activate();

                viewModel.CloseRequest += closeRequestHandler;
                viewModel.ActivateRequest += activateRequestHandler;
                // Unsubscribing on close stops the view model from holding the window through
                // these handlers, and stops later requests from reaching a closed window.
                win.Closed += (s, e) =>
                {
                    viewModel.CloseRequest -= closeRequestHandler;
                    viewModel.ActivateRequest -= activateRequestHandler;
                };
            }

            return win;
        }

        private static Window FindOwner(Window win)
        {
            var application = Application.Current;
            if (application == null)
            {
                return null;
            }

            // 活性な画面を親にする。無ければ表示中のメイン画面。
            var owner = application.Windows.OfType<Window>().FirstOrDefault(x => x.IsActive && x != win);
            // MainWindow must be visible because WPF refuses an owner window that has not been
            // shown.
            if (owner == null && application.MainWindow != null && application.MainWindow != win && application.MainWindow.IsVisible)
            {
                owner = application.MainWindow;
            }
            return owner;
        }
    }
}
