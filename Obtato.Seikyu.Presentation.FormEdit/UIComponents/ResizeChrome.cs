/*
 * A Control with no behaviour of its own: its static constructor makes it use the default style
 * keyed to its own type.
 */
using System.Windows;
using System.Windows.Controls;
using Obtato.Common.Core;

namespace Obtato.Seikyu.Presentation.FormEdit.UIComponents
{
    [CoverageExclusive("Viewクラスのため")]
    public class ResizeChrome : Control
    {
        static ResizeChrome()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ResizeChrome), 
                new FrameworkPropertyMetadata(typeof(ResizeChrome)));
        }

        public ResizeChrome() { }
    }
}
