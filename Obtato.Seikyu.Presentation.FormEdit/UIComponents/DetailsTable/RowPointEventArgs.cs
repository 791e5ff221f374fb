using System.Windows;
using Obtato.Common.Core;

namespace Obtato.Seikyu.Presentation.FormEdit.UIComponents.DetailsTable
{
    /// <summary>
    /// Routed event arguments that carry the row and column index of a table cell.
    /// </summary>
    [CoverageExclusive("Viewクラスのため")]
    public class RowPointEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// RowPointEventArgsクラスの新しいインスタンスを初期化します。
        /// </summary>
        public RowPointEventArgs() : base()
        { }

        /// <summary>
        /// RowPointEventArgsクラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="routedEvent">イベント</param>
        public RowPointEventArgs(RoutedEvent routedEvent) : base(routedEvent)
        { }

        /// <summary>
        /// RowPointEventArgsクラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="routedEvent">イベント</param>
        /// <param name="source">イベント発行源</param>
        public RowPointEventArgs(RoutedEvent routedEvent,object source) : base(routedEvent,source)
        { }

        /// <summary>
        /// 行番号
        /// </summary>
        public int RowIndex { get; set; }

        /// <summary>
        /// 列番号
        /// </summary>
        public int ColumnIndex { get; set; }
    }
}
