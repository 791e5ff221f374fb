/*
 * Strips data bindings and child references from an element and everything under it, so a
 * discarded window's controls stop holding one another. Both public methods work from the same
 * list built by GetSelfAndDescendants, which walks the visual and logical trees together.
 * RemoveChildren walks that list backwards so inner elements are detached before their containers.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Obtato.Seikyu.PresentationCore.Controls
{
    /// <summary>
    /// 破棄するコントロールから、バインディングと子コントロールへの参照を外す。
    /// 画面のリソースを通じてコントロールが解放されなくなるのを防ぐ。
    /// </summary>
    public static class WindowResouceHelper
    {
        /// <summary>要素とその子孫すべてのバインディングを外す。</summary>
        public static void RemoveChildsBindings<T>(this T element) where T : DependencyObject
        {
            if (element == null) return;
            foreach (var item in GetSelfAndDescendants(element))
            {
                // Every listed element loses all of its bindings, including the starting element.
                BindingOperations.ClearAllBindings(item);
            }
        }

        /// <summary>要素とその子孫から、子コントロールへの参照を外す。</summary>
        public static void RemoveChildren(this DependencyObject element)
        {
            if (element == null) return;

            // 子孫から先に外す（親から外すと子孫をたどれなくなる）。
            var items = GetSelfAndDescendants(element);
            // Each element is listed before all of its descendants, so the reversed list puts
            // descendants first.
            items.Reverse();
            foreach (var item in items)
            {
                var panel = item as Panel;
                // An IsItemsHost panel holds containers generated by its ItemsControl, and WPF
                // refuses direct edits to its Children, so it is left to that ItemsControl.
                if (panel != null && !panel.IsItemsHost)
                {
                    panel.Children.Clear();
                    continue;
                }

                var contentControl = item as ContentControl;
                if (contentControl != null)
                {
                    contentControl.Content = null;
                    continue;
                }

                var decorator = item as Decorator;
                if (decorator != null)
                {
                    decorator.Child = null;
                    continue;
                }

                var itemsControl = item as ItemsControl;
                // While ItemsSource is set, Items cannot be edited and Clear would throw, so only
                // directly filled item lists are cleared.
                if (itemsControl != null && itemsControl.ItemsSource == null)
                {
                    itemsControl.Items.Clear();
                }
            }
        }

        private static List<DependencyObject> GetSelfAndDescendants(DependencyObject element)
        {
            var result = new List<DependencyObject>();
            // An element can be reached through both its visual and its logical parent; the
            // visited set keeps it from being listed twice.
            var visited = new HashSet<DependencyObject>();
            var stack = new Stack<DependencyObject>();
            stack.Push(element);
            while (stack.Count > 0)
            {
                var current = stack.Pop();
                if (!visited.Add(current)) continue;
                result.Add(current);

                // VisualTreeHelper accepts only Visual and Visual3D objects, so any other
                // DependencyObject is expanded through the logical tree only.
                if (current is Visual || current is System.Windows.Media.Media3D.Visual3D)
                {
                    var count = VisualTreeHelper.GetChildrenCount(current);
                    for (var i = 0; i < count; i++)
                    {
                        stack.Push(VisualTreeHelper.GetChild(current, i));
                    }
                }

                // 表示前でビジュアルツリーに無い子は論理ツリーでたどる。
                foreach (var child in LogicalTreeHelper.GetChildren(current))
                {
                    // Logical children can be plain objects, such as a string set as content, and
                    // only DependencyObjects are walked further.
                    var dependencyObject = child as DependencyObject;
                    if (dependencyObject != null)
                    {
                        stack.Push(dependencyObject);
                    }
                }
            }
            return result;
        }
    }
}
