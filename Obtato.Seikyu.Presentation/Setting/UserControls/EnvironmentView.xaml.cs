/*
 * WPF user control whose code-behind only runs the generated XAML loader in its constructor.
 */
using Obtato.Common.Core;
using System.Windows;
using System.Windows.Controls;


namespace Obtato.Seikyu.Presentation.Setting.UserControls
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "WPFで手軽に様々な機能を実装すると自然とこうなってしまいます")]
    [CoverageExclusive("Viewクラスのため")]
    public partial class EnvironmentView : System.Windows.Controls.UserControl
    {
        public EnvironmentView()
        {
            // Without this call none of the markup is instantiated.
            InitializeComponent();
        }
    }
}
