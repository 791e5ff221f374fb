/*
 * Routed event arguments that add one settable TableRowViewModel, TableRowInfo, to the base event
 * data, with each constructor passing its arguments straight to RoutedEventArgs.
 */
using System.Windows;
using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;

namespace Obtato.Seikyu.Presentation.FormEdit.UIComponents.EditorTable
{
    public class ColumnResizedEventArgs : RoutedEventArgs
    {
        public ColumnResizedEventArgs()
            : base()
        {
        }

        public ColumnResizedEventArgs(RoutedEvent routedEvent)
            : base(routedEvent)
        {
        }

        public ColumnResizedEventArgs(RoutedEvent routedEvent, object source)
            : base(routedEvent, source)
        {
        }

        public TableRowViewModel TableRowInfo
        {
            get;
            set;
        }
    }
}
