/*
 * Event data for a layout dropped onto the canvas; because it derives from CancelEventArgs, a
 * handler can set Cancel, which the raising code can read back after the event.
 */
using System.Windows;
using Obtato.Seikyu.Presentation.ViewModels;
using System.Windows.Controls;
using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;

namespace Obtato.Seikyu.Presentation.FormEdit.Arguments
{
    /// <summary>
    /// キャンバスにコントローラがドロップされた場合に発生するイベントの引数
    /// </summary>
    public class LayoutCanvasToolDroppedEventArgs : System.ComponentModel.CancelEventArgs
    {
        /// <summary>
        /// キャンバスにドロップされたレイアウトのビューモデルを取得する
        /// </summary>
        public LayoutControlViewModel ViewModel { get; private set; }

        public LayoutCanvasToolDroppedEventArgs(LayoutControlViewModel vm)
        {
            this.ViewModel = vm;
        }
    }
}
