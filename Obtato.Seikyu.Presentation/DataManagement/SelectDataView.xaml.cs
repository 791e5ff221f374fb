/*
 * Window code-behind that only loads its XAML layout.
 */
using System.Windows;
using Obtato.Common.Core;

namespace Obtato.Seikyu.Presentation.DataManagement
{
    /// <summary>
    /// SelectDataView.xaml の相互作用ロジック
    /// </summary>
    [CoverageExclusive("Viewクラスのため")]
    public partial class SelectDataView : Window
    {
        public SelectDataView()
        {
            InitializeComponent();
        }
    }
}
