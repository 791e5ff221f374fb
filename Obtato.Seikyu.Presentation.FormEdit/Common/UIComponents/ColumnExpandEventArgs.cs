/*
 * Event data with one settable flag, IsExpand, telling handlers whether a column scaling change
 * expands it.
 */
using System;
namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    public class ColumnExpandEventArgs : EventArgs
    {
        /// <summary>
        /// スケーリングが拡張かチェック
        /// </summary>
        public bool IsExpand { get; set; }
    }
}
