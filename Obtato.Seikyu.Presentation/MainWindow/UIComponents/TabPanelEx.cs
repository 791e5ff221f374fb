/*
 * Lays out a tab strip from four children marked with the attached Dock value: the tabs, a new-tab
 * button, a help button and a remnant area. MeasureOverride measures the two buttons first, gives
 * the tabs the width left after them, and gives the remnant what is left after that.
 * ArrangeOverride puts the tabs at the left, the new-tab button right after them, the remnant
 * after both, and the help button against the right edge. Both passes look each child up by its
 * Dock value, so all four must be present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Obtato.Seikyu.Presentation.MainWindow.UIComponents
{
    /// <summary>
    /// 拡張タブのコントロールパネル
    /// </summary>
    [Common.Core.CoverageExclusive("Viewクラスのため")]
    public class TabPanelEx : Panel
    {
        /// <summary>
        /// ドッキング方向プロパティ
        /// </summary>
        public static readonly DependencyProperty DockProperty = DependencyProperty.RegisterAttached(
            "Dock", typeof(TabPanelDock), typeof(TabPanelEx));

        /// <summary>
        /// 指定されたドッキング方向を取得
        /// </summary>
        /// <param name="element">添付されているオブジェクト</param>
        /// <returns>指定されているタブのドッキング方向</returns>
        public static TabPanelDock GetDock(UIElement element)
        {
            return (TabPanelDock)element.GetValue(TabPanelEx.DockProperty);
        }

        /// <summary>
        /// ドッキング方向を指定
        /// </summary>
        /// <param name="element">添付されているオブジェクト</param>
        /// <param name="value">方向</param>
        public static void SetDock(UIElement element, TabPanelDock value)
        {
            element.SetValue(TabPanelEx.DockProperty, value);
        }

        /// <summary>
        /// オブジェクトの測定値
        /// </summary>
        /// <param name="availableSize"></param>
        /// <returns></returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            UIElement newtabElement = GetElementByDock(TabPanelDock.NewTab);
            newtabElement.Measure(availableSize);

            UIElement helpElement = GetElementByDock(TabPanelDock.Help);
            helpElement.Measure(availableSize);

            double topElementWidth =
                newtabElement.DesiredSize.Width +
                helpElement.DesiredSize.Width;

            UIElement tabElement = GetElementByDock(TabPanelDock.Tab);
            // Width left for the tabs: with 500 available, new-tab 30 and help 20, the tabs get
            // 450, clamped at 0 if the buttons alone are wider.
            tabElement.Measure(new Size(Math.Max(0, availableSize.Width - topElementWidth), availableSize.Height));
            topElementWidth += tabElement.DesiredSize.Width;            
            
            UIElement remnantElement = GetElementByDock(TabPanelDock.Remnant);
            // If the tabs then ask for 300, the remnant gets 500 - 350 = 150.
            remnantElement.Measure(new Size(Math.Max(0, availableSize.Width - topElementWidth), availableSize.Height));
            topElementWidth += remnantElement.DesiredSize.Width;

            // The remnant's height does not count toward the panel's height.
            double tabElementHeight = 
                Math.Max(tabElement.DesiredSize.Height,
                    Math.Max(newtabElement.DesiredSize.Height, helpElement.DesiredSize.Height));

            // The panel takes the whole offered width, and falls back to the sum of the children's
            // widths only when the width is unbounded.
            return new Size(availableSize.Width == double.PositiveInfinity ? topElementWidth : availableSize.Width, 
                tabElementHeight);
        }

        /// <summary>
        /// コントロール内に配置コントロールを配置
        /// </summary>
        /// <param name="finalSize"></param>
        /// <returns></returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            UIElement tabElement = GetElementByDock(TabPanelDock.Tab);
            tabElement.Arrange(CreateRect(0, tabElement.DesiredSize));

            UIElement newtabElement = GetElementByDock(TabPanelDock.NewTab);
            newtabElement.Arrange(CreateRect(tabElement.DesiredSize.Width, newtabElement.DesiredSize));

            UIElement remnantElement = GetElementByDock(TabPanelDock.Remnant);
            // With the widths above, the tabs sit at 0, the new-tab button at 300 and the remnant
            // at 330.
            remnantElement.Arrange(CreateRect(tabElement.DesiredSize.Width + newtabElement.DesiredSize.Width, 
                remnantElement.DesiredSize));

            UIElement helpElement = GetElementByDock(TabPanelDock.Help);
            // With a final width of 500, help is placed at 480, whatever the other children's
            // widths are.
            helpElement.Arrange(CreateRect(finalSize.Width - helpElement.DesiredSize.Width, helpElement.DesiredSize));

            return finalSize;
        }

        /// <summary>
        /// 要素をドッキング方向から取得
        /// </summary>
        /// <param name="dock"></param>
        /// <returns></returns>
        private UIElement GetElementByDock(TabPanelDock dock)
        {
            // The first child with a matching Dock value wins, so any later duplicate is never
            // measured or arranged.
            foreach (UIElement element in this.Children)
            {
                if (GetDock(element) == dock) return element;
            }

            // Thrown from both layout passes when no child has the requested Dock value.
            throw new System.Collections.Generic.KeyNotFoundException("TabPanelDockが指定されていません。");
        }

        /// <summary>
        /// 矩形情報作成
        /// </summary>
        /// <param name="x"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        private Rect CreateRect(double x, Size size)
        {
            // Every child is placed at the top edge, with its measured height.
            return new Rect(x, 0, size.Width, size.Height);
        }
    }
}
