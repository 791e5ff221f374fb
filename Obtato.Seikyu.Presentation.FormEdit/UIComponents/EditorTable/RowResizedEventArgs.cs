/*
 * Carries a routed event's row height and detail flag to its handlers, on top of the event
 * identity and source that RoutedEventArgs holds.
 */
using System.Windows;
namespace Obtato.Seikyu.Presentation.FormEdit.UIComponents.EditorTable
{
    public class RowResizedEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// RoutedEvent stays unset here and must be assigned before the args are raised, or WPF
        /// rejects them.
        /// </summary>
        public RowResizedEventArgs() { }
        public RowResizedEventArgs(RoutedEvent routedEvent) : base(routedEvent) { }
        public RowResizedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source) { }
        /// <summary>
        /// RowResize イベントの際の設定値を SeikyuForm に伝達するため
        /// </summary>
        public double RowHeight { get; set; }
        /// <summary>
        /// No constructor takes this or RowHeight, so the raiser sets both; unset, they stay false
        /// and 0.
        /// </summary>
        public bool IsDetail { get; set; }
    }
}
