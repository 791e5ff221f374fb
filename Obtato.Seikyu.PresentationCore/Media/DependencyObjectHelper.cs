/*
 * Walks up from an element, starting with the element itself, to find either the nearest ancestor
 * of a given type or the nearest FrameworkElement whose DataContext has a given type. Both loops
 * share GetParent, which picks the visual or the logical parent by the element's kind and ends the
 * walk by returning null.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Obtato.Seikyu.BizLogic.Media
{
    /// <summary>
    /// ビジュアルツリーをたどる補助。
    /// </summary>
    public static class DependencyObjectHelper
    {
        /// <summary>
        /// 指定した要素自身か、その親をたどって最初に見つかった <typeparamref name="T"/> を返す。見つからなければ null。
        /// </summary>
        public static T GetParentObject<T>(this DependencyObject child) where T : DependencyObject
        {
            var current = child;
            while (current != null)
            {
                var found = current as T;
                if (found != null)
                {
                    return found;
                }
                current = GetParent(current);
            }
            return null;
        }

        /// <summary>
        /// 指定した要素自身か、その親をたどって最初に見つかった、DataContext が <typeparamref name="T"/> の要素を返す。見つからなければ null。
        /// </summary>
        public static FrameworkElement GetParentHavingDataContext<T>(this DependencyObject child) where T : class
        {
            var current = child;
            while (current != null)
            {
                var element = current as FrameworkElement;
                // A null DataContext never matches, so elements without one are passed over.
                if (element != null && element.DataContext is T)
                {
                    return element;
                }
                current = GetParent(current);
            }
            return null;
        }

        private static DependencyObject GetParent(DependencyObject child)
        {
            // ContentElement（文書内の要素）はビジュアルツリーに乗らないので、論理上の親をたどる。
            var contentElement = child as ContentElement;
            if (contentElement != null)
            {
                var parent = ContentOperations.GetParent(contentElement);
                // A content element with no content parent falls back to its logical parent when
                // it is a FrameworkContentElement.
                if (parent != null) return parent;

                var frameworkContentElement = contentElement as FrameworkContentElement;
                return frameworkContentElement != null ? frameworkContentElement.Parent : null;
            }

            // The type check comes first because VisualTreeHelper.GetParent throws for objects
            // that are neither Visual nor Visual3D.
            if (child is Visual || child is Visual3D)
            {
                var parent = VisualTreeHelper.GetParent(child);
                if (parent != null) return parent;
            }

            // ポップアップの中などビジュアルの親が無いときは論理上の親をたどる。
            var frameworkElement = child as FrameworkElement;
            // Any other DependencyObject, or a FrameworkElement with no logical parent, yields
            // null and ends the caller's loop.
            return frameworkElement != null ? frameworkElement.Parent : null;
        }
    }
}
