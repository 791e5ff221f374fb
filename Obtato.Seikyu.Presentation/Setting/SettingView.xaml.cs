/*
 * WPF window whose code-behind only loads its XAML; it opens as its own window rather than inside
 * another view.
 */
using Obtato.Common.Core;
using System.Windows;
using System.Windows.Controls;

namespace Obtato.Seikyu.Presentation.Setting
{
    /// <summary>
    /// SettingView.xaml の相互作用ロジック
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "フレームワークで生成されたコードです")]
    [CoverageExclusive("Viewクラスのため")]
    public partial class SettingView : System.Windows.Window
    {
        public SettingView()
        {
            // Builds the window's visual tree.
            InitializeComponent();
        }
    }
}
