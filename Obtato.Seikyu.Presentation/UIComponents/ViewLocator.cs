/*
 * Walks the view model's type and then its base types. At each level it tries a DataTemplate
 * resource keyed by that type before the naming convention, so a subclass without its own view
 * falls back to its base class's view. Convention results, including misses, go into a static
 * cache shared by all instances under a lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Obtato.Seikyu.Presentation.UIComponents
{
    /// <summary>
    /// ビューモデルを表示する画面部品を選ぶ。リソースにそのビューモデルの型の DataTemplate があればそれを、
    /// 無ければ名前の決まり (「○○ViewModel」に対して「○○View」) で画面部品の型を探して使う。
    /// 帳票編集のように名前で読み込むアセンブリのビューモデルも、そのアセンブリの中から探す。
    /// </summary>
    public class ViewLocator : DataTemplateSelector
    {
        private const string VIEWMODEL_SUFFIX = "ViewModel";
        private static readonly Dictionary<Type, DataTemplate> _cache = new Dictionary<Type, DataTemplate>();

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item == null)
            {
                return null;
            }

            var element = container as FrameworkElement;
            // The loop stops before object, and if no level matches, the base selector decides.
            for (var type = item.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                if (element != null)
                {
                    // Resource lookups are not cached, because their result depends on the
                    // container's resources.
                    var resource = element.TryFindResource(new DataTemplateKey(type)) as DataTemplate;
                    if (resource != null)
                    {
                        return resource;
                    }
                }

                var template = FindTemplate(type);
                if (template != null)
                {
                    return template;
                }
            }
            return base.SelectTemplate(item, container);
        }

        private static DataTemplate FindTemplate(Type viewModelType)
        {
            lock (_cache)
            {
                DataTemplate template;
                if (_cache.TryGetValue(viewModelType, out template))
                {
                    return template;
                }

                template = null;
                var name = viewModelType.Name;
                if (name.EndsWith(VIEWMODEL_SUFFIX, StringComparison.Ordinal))
                {
                    // Cutting off "Model" keeps the "View" part, so OptionViewModel becomes
                    // OptionView.
                    var viewName = name.Substring(0, name.Length - "Model".Length);
                    // Distinct keeps one assembly from being scanned twice. The first type with
                    // the exact simple name wins, whatever its namespace, and windows are
                    // excluded.
                    var viewType = new[] { viewModelType.Assembly, typeof(ViewLocator).Assembly }
                        .Distinct()
                        .SelectMany(GetTypes)
                        .FirstOrDefault(t => t.Name == viewName && typeof(FrameworkElement).IsAssignableFrom(t) && !typeof(Window).IsAssignableFrom(t));
                    if (viewType != null)
                    {
                        template = new DataTemplate(viewModelType) { VisualTree = new FrameworkElementFactory(viewType) };
                        // Sealing makes the template read-only, so one cached instance can be
                        // reused.
                        template.Seal();
                    }
                }

                // Null is cached too, so a type without a matching view is searched only once.
                _cache[viewModelType] = template;
                return template;
            }
        }

        private static IEnumerable<Type> GetTypes(System.Reflection.Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (System.Reflection.ReflectionTypeLoadException ex)
            {
                // When some types fail to load, the ones that did load are still searched.
                return ex.Types.Where(t => t != null);
            }
        }
    }
}
