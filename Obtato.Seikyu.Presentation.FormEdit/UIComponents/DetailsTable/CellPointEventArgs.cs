/*
 * Routed event arguments that add a column index. The three constructors pass the event and source
 * straight to RoutedEventArgs, and ColumnIndex defaults to 0.
 */
using System.Windows;
using Obtato.Common.Core;

namespace Obtato.Seikyu.Presentation.FormEdit.UIComponents.DetailsTable
{
    public class CellPointEventArgs : RoutedEventArgs
    {

        public CellPointEventArgs() { }
        public CellPointEventArgs(RoutedEvent routedEvent) : base(routedEvent) { }
        public CellPointEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source) { }

        /// <summary>
        /// 列位置
        /// </summary>
        public int ColumnIndex
        {
            get; set;
        }
    }
}
