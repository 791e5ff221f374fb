/*
 * ICommand built from two delegates, one deciding whether it can run and one doing the work, each
 * receiving the parameter cast to its own type. Execute checks CanExecute first, and listeners
 * hear of changes both from the WPF CommandManager requery and from explicit
 * RaiseCanExecuteChanged calls.
 */
using System;
using System.Windows.Input;

namespace Obtato.Seikyu.PresentationCore.Commands
{
    /// <summary>
    /// 実行可否の判定と処理をデリゲートで受け取るコマンド。
    /// 判定が偽のときは Execute を呼んでも処理は走らない。
    /// </summary>
    /// <typeparam name="T1">実行可否の判定に渡す引数の型。</typeparam>
    /// <typeparam name="T2">処理に渡す引数の型。</typeparam>
    public class SimpleCommand<T1, T2> : ICommand
    {
        private readonly Func<T1, bool> _canExecuteMethod;
        private readonly Action<T2> _executeMethod;

        /// <summary>常に実行できるコマンドを作る。</summary>
        public SimpleCommand(Action<T2> executeMethod)
            : this(null, executeMethod)
        {
        }

        /// <summary>実行可否の判定付きのコマンドを作る。</summary>
        public SimpleCommand(Func<T1, bool> canExecuteMethod, Action<T2> executeMethod)
        {
            _canExecuteMethod = canExecuteMethod;
            _executeMethod = executeMethod;
        }

        private EventHandler _canExecuteChanged;

        /// <summary>
        /// 実行可否が変わったかもしれないときに発生する。
        /// 画面側の再評価（CommandManager.RequerySuggested）と RaiseCanExecuteChanged の両方で通知される。
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                // Each handler goes into both lists, which is why remove takes it out of both.
                _canExecuteChanged += value;
                CommandManager.RequerySuggested += value;
            }
            remove
            {
                _canExecuteChanged -= value;
                CommandManager.RequerySuggested -= value;
            }
        }

        /// <summary>実行できるかどうかを返す。</summary>
        public bool CanExecute(object parameter)
        {
            if (_canExecuteMethod == null) return true;
            return _canExecuteMethod(Cast<T1>(parameter));
        }

        /// <summary>実行できるときだけ処理を実行する。</summary>
        public void Execute(object parameter)
        {
            if (!CanExecute(parameter)) return;
            if (_executeMethod != null)
            {
                // A null execute delegate makes the command a no-op even when it can run.
                _executeMethod(Cast<T2>(parameter));
            }
        }

        /// <summary>実行可否の再評価を促す。</summary>
        public void RaiseCanExecuteChanged()
        {
            // Only handlers attached through CanExecuteChanged are called here; this does not
            // start a CommandManager requery for other commands.
            var handler = _canExecuteChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// For example, with T as int a null or string parameter yields 0 and a boxed 3 yields 3;
        /// with T as string a boxed 3 yields null.
        /// </summary>
        private static T Cast<T>(object parameter)
        {
            // null や型の合わない引数は既定値として扱う（値型の null 参照外しを避ける）。
            if (parameter is T) return (T)parameter;
            return default(T);
        }
    }
}
