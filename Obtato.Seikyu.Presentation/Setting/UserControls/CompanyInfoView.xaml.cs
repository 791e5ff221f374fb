/*
 * User control code-behind with no handlers or state; all it does is load the markup defined in
 * the paired XAML.
 */
using Obtato.Common.Core;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Obtato.Seikyu.Presentation.Setting.UserControls
{
    /// <summary>
    /// CompanyInfoView.xaml の相互作用ロジック
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "フレームワークで生成されたコードです")]
    [CoverageExclusive("Viewクラスのため")]
    public partial class CompanyInfoView : System.Windows.Controls.UserControl
    {
        public CompanyInfoView()
        {
            // Required for the XAML-declared elements to exist.
            InitializeComponent();
        }
    }
}
