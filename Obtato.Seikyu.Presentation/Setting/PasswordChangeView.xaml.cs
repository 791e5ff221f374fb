/*
 * Top-level WPF window, not a user control, so callers open it directly; its code-behind only
 * loads the XAML.
 */
using Obtato.Common.Core;
using System.Windows;
using System.Windows.Controls;


namespace Obtato.Seikyu.Presentation.Setting
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "WPFで手軽に様々な機能を実装すると自然とこうなってしまいます")]
    [CoverageExclusive("Viewクラスのため")]
    public partial class PasswordChangeView : System.Windows.Window
    {
        public PasswordChangeView()
        {
            // Loads the window's XAML content.
            InitializeComponent();
        }
    }
}
