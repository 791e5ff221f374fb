/*
 * WPF user control whose code-behind holds nothing but the constructor; layout and content are
 * declared in the paired XAML file.
 */
using Obtato.Common.Core;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Obtato.Seikyu.Presentation.Menu.CommandMenu;

namespace Obtato.Seikyu.Presentation.Menu.CommandMenu
{
    /// <summary>
    /// CommandMenuView.xaml の相互作用ロジック
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "フレームワークで生成されたコードです")]
    [CoverageExclusive("Viewクラスのため")]
    public partial class CommandMenuView : System.Windows.Controls.UserControl
    {
        public CommandMenuView()
        {
            // Generated method that parses the compiled XAML and wires up named fields.
            InitializeComponent();
        }
    }
}
