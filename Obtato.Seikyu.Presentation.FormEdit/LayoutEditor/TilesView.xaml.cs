/*
 * Code-behind for a WPF user control that only loads its XAML-defined content and adds no
 * behaviour of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Obtato.Common.Core;

namespace Obtato.Seikyu.Presentation.FormEdit.LayoutEditor
{
    /// <summary>
    /// TilesView.xaml の相互作用ロジック
    /// </summary>
    [CoverageExclusive("Viewクラスのため")]
    public partial class TilesView : UserControl
    {
        public TilesView()
        {
            InitializeComponent();
        }
    }
}
