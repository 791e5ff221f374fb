/*
 * Code-behind for a WPF user control; the class is partial so the XAML build step can supply
 * InitializeComponent.
 */
using Obtato.Common.Core;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Obtato.Seikyu.Presentation.Menu.SupportAndService;

namespace Obtato.Seikyu.Presentation.Menu.SupportAndService
{
    /// <summary>
    /// SupportAndServiceView.xaml の相互作用ロジック
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "フレームワークで生成されたコードです")]
    [CoverageExclusive("Viewクラスのため")]
    public partial class SupportAndServiceView : System.Windows.Controls.UserControl
    {
        public SupportAndServiceView()
        {
            // Creates the child elements declared in XAML; omitting this call yields a blank
            // control.
            InitializeComponent();
        }
    }
}
