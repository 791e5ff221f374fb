/*
 * Lets markup attach event-and-command pairs to any element. Reading the Items attached property
 * creates a collection tied to that element, and each EventCommand added to it hooks its named
 * public event through reflection. When the event fires, the command receives an
 * EventToCommandArgs holding the sender, the command, the parameter and the event args. The
 * command runs only if CanExecute accepts those args.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Obtato.Seikyu.PresentationCore.Commands;

namespace Obtato.Seikyu.Presentation.AttachedBehaviours
{
    /// <summary>
    /// 画面部品のイベントでビューモデルのコマンドを実行する。コマンドには <see cref="EventToCommandArgs"/> を渡す。
    /// <code>
    /// &lt;b:EventCommands.Items&gt;
    ///     &lt;b:EventCommand EventName="Loaded" Command="{Binding LoadedCommand}" /&gt;
    /// &lt;/b:EventCommands.Items&gt;
    /// </code>
    /// </summary>
    public static class EventCommands
    {
        /// <summary>
        /// Registered under the name ItemsInternal and has no public setter, so markup reaches it
        /// only through GetItems, which creates the collection the first time it is read.
        /// </summary>
        public static readonly DependencyProperty ItemsProperty =
            DependencyProperty.RegisterAttached("ItemsInternal", typeof(EventCommandCollection), typeof(EventCommands), new PropertyMetadata(null));

        /// <summary>
        /// 部品のイベントとコマンドの組 (無ければ作る)
        /// </summary>
        public static EventCommandCollection GetItems(DependencyObject obj)
        {
            var items = (EventCommandCollection)obj.GetValue(ItemsProperty);
            if (items == null)
            {
                // The collection is created with its owner, so items added later can hook the
                // owner's events.
                items = new EventCommandCollection(obj);
                obj.SetValue(ItemsProperty, items);
            }
            return items;
        }
    }

    /// <summary>
    /// 部品のイベントとコマンドの組の集まり。加えられた組を部品のイベントにつなぐ。
    /// </summary>
    public class EventCommandCollection : FreezableCollection<EventCommand>
    {
        private readonly DependencyObject _owner;

        /// <summary>
        /// An instance made with this constructor has no owner and no collection-changed handler,
        /// so items added to it are never attached; clones from CreateInstanceCore are such
        /// instances.
        /// </summary>
        public EventCommandCollection()
        {
        }

        internal EventCommandCollection(DependencyObject owner)
        {
            _owner = owner;
            ((System.Collections.Specialized.INotifyCollectionChanged)this).CollectionChanged += (s, e) =>
            {
                // Only additions are acted on; removals and resets carry no new items and change
                // no handlers.
                if (e.NewItems == null) return;
                foreach (EventCommand item in e.NewItems)
                {
                    // An item attaches only once, when it is added, so its EventName must already
                    // be set at that point. An item added with an empty name is skipped and not
                    // attached later.
                    item.Attach(_owner);
                }
            };
        }

        protected override Freezable CreateInstanceCore()
        {
            return new EventCommandCollection();
        }
    }

    /// <summary>
    /// イベント名と、そのイベントで実行するコマンド
    /// </summary>
    public class EventCommand : Freezable
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(EventCommand), new PropertyMetadata(null));

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(EventCommand), new PropertyMetadata(null));

        /// <summary>イベント名</summary>
        public string EventName { get; set; }

        /// <summary>実行するコマンド</summary>
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        /// <summary>コマンドパラメータ</summary>
        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        internal void Attach(DependencyObject owner)
        {
            if (owner == null || string.IsNullOrEmpty(EventName))
            {
                return;
            }
            // Only public instance events of the owner's runtime type, including inherited ones,
            // are found. A name that is not found throws ArgumentException from the add.
            var eventInfo = owner.GetType().GetEvent(EventName, BindingFlags.Public | BindingFlags.Instance);
            if (eventInfo == null)
            {
                throw new ArgumentException(string.Format("{0} にイベント {1} がありません。", owner.GetType().Name, EventName));
            }
            var method = typeof(EventCommand).GetMethod("OnEvent", BindingFlags.NonPublic | BindingFlags.Instance);
            // Binds the private OnEvent(object, EventArgs) to the event's own handler type. This
            // works for handler types whose second parameter derives from EventArgs, through
            // delegate parameter contravariance.
            var handler = Delegate.CreateDelegate(eventInfo.EventHandlerType, this, method);
            // Every call to Attach adds a further handler, so attaching the same item twice runs
            // its command twice for each event.
            eventInfo.AddEventHandler(owner, handler);
        }

        private void OnEvent(object sender, EventArgs e)
        {
            // Command is read when the event fires, so a command changed later through its binding
            // takes effect without attaching again.
            var command = Command;
            if (command == null)
            {
                return;
            }
            var args = new EventToCommandArgs(sender, command, CommandParameter, e);
            // The same args object is passed to both CanExecute and Execute.
            if (command.CanExecute(args))
            {
                command.Execute(args);
            }
        }

        protected override Freezable CreateInstanceCore()
        {
            // Freezable needs this to create clones; a clone starts unattached.
            return new EventCommand();
        }
    }
}
