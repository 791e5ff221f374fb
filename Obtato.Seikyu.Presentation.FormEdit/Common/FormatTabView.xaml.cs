/*
 * Code-behind for a XAML view that does nothing beyond building its declared markup.
 */
using Obtato.Common.Core;

namespace Obtato.Seikyu.Presentation.FormEdit.Common
{
    [CoverageExclusive("Viewクラスのため")]
    public sealed partial class FormatTabView
    {
        public FormatTabView()
        {
            InitializeComponent();
        }

    }
}
