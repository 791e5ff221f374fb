/*
 * Routed event arguments with no data of their own, used for EditorTableRow.UpdateRequestEvent;
 * each constructor passes straight to RoutedEventArgs.
 */
using System.Windows;

namespace Obtato.Seikyu.Presentation.FormEdit.UIComponents.EditorTable
{
    public class EditorTableUpdateRequestEventArgs : RoutedEventArgs
    {
        public EditorTableUpdateRequestEventArgs()
            : base()
        {
        }

        public EditorTableUpdateRequestEventArgs(RoutedEvent routedEvent)
            : base(routedEvent)
        {
        }

        public EditorTableUpdateRequestEventArgs(RoutedEvent routedEvent, object source)
            : base(routedEvent, source)
        {
        }
    }
}
