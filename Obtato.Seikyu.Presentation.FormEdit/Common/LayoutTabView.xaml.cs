/*
 * WPF user control code-behind whose only behaviour is loading its XAML-defined layout when
 * constructed.
 */
namespace Obtato.Seikyu.Presentation.FormEdit.Common
{
    /// <summary>
    /// LayoutTabView.xaml の相互作用ロジック
    /// </summary>
    [global::Obtato.Common.Core.CoverageExclusive("Viewクラスのため")]
    public sealed partial class LayoutTabView : global::System.Windows.Controls.UserControl
    {
        public LayoutTabView()
        {
            // Builds the elements declared in the XAML; without this call the control shows
            // nothing.
            this.InitializeComponent();
        }
    }
}
