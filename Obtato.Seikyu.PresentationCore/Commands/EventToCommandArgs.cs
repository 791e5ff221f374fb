/*
 * Immutable bundle of what an event-to-command call hands to the command: the sender, the command
 * that ran, its parameter and the original event args. All four are set once in the constructor
 * and have private setters.
 */
using System;
using System.Windows.Input;

namespace Obtato.Seikyu.PresentationCore.Commands
{
    /// <summary>
    /// イベントからコマンドを実行するときにコマンドへ渡す引数。
    /// </summary>
    public class EventToCommandArgs
    {
        public EventToCommandArgs(object sender, ICommand commandRan, object commandParameter, EventArgs eventArgs)
        {
            Sender = sender;
            CommandRan = commandRan;
            CommandParameter = commandParameter;
            EventArgs = eventArgs;
        }

        /// <summary>イベントの発生元。</summary>
        public object Sender { get; private set; }

        /// <summary>実行されたコマンド。</summary>
        public ICommand CommandRan { get; private set; }

        /// <summary>コマンドパラメータ。</summary>
        public object CommandParameter { get; private set; }

        /// <summary>元のイベントの引数。</summary>
        public EventArgs EventArgs { get; private set; }
    }
}
