/*
 * Code-behind for a WPF user control that adds no behavior; its constructor just loads the
 * matching XAML.
 */
using Obtato.Common.Core;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Obtato.Seikyu.Presentation.FormTemplate
{
    /// <summary>
    /// FormTemplateListView.xaml の相互作用ロジック
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "フレームワークで生成されたコードです")]
    [CoverageExclusive("Viewクラスのため")]
    public partial class FormTemplateListView : System.Windows.Controls.UserControl
    {
        public FormTemplateListView()
        {
            // Must run before any named element in the markup is touched.
            InitializeComponent();
        }
    }
}
