/*
 * Code-behind for a detail panel user control that, besides loading its XAML, forwards mouse wheel
 * input from an inner list to that list's parent element. This lets the outer container scroll
 * instead of the list consuming the wheel.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Obtato.Common.Core;


namespace Obtato.Seikyu.Presentation.FormList.DetailPanel
{
    /// <summary>
    /// DetailPanelViewSelectOne.xaml の相互作用ロジック
    /// </summary>
    [CoverageExclusive("Viewクラスのため")]
    public partial class DetailPanelViewSelectOne : UserControl
    {
        public DetailPanelViewSelectOne()
            : base()
        {
            this.InitializeComponent();
        }




        /// <summary>
        /// マウスホイールのイベントをListViewに渡す
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MeisaiListView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (!e.Handled)
            {
                // A new MouseWheelEventArgs copies the device, timestamp and delta. The incoming
                // args belong to the tunneling preview event, so they are not raised again as a
                // bubbling MouseWheel event.
                MouseWheelEventArgs eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                eventArg.RoutedEvent = Control.MouseWheelEvent;
                eventArg.Source = sender;
                // The sender must be a Control whose logical Parent is a UIElement. Raising the
                // event on the parent starts bubbling above the list, so the list's own scrolling
                // never sees it.
                UIElement objectArg = ((Control)sender).Parent as UIElement;
                objectArg.RaiseEvent(eventArg);
                // Marking the preview handled stops the list from scrolling itself, so each wheel
                // step is applied once.
                e.Handled = true;
            }
        }
    }
}
