/*
 * Code-behind for the restore window. It points the enterprise-name label's access target at the
 * input that matches the selected restore mode, and it gives keyboard focus to the reference
 * button when the window loads.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using System.Windows.Resources;
using Obtato.Common.Core;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;
using Obtato.Seikyu.Model;

namespace Obtato.Seikyu.Presentation.DataManagement
{
    /// <summary>
    /// RestoreDataView.xaml の相互作用ロジック
    /// </summary>
    [CoverageExclusive("Viewクラスのため")]
    [SuppressMessage("Microsoft.Maintainability", "CA1506")]
    public partial class RestoreDataView : Window
    {
        public RestoreDataView()
        {
            InitializeComponent();
            // Both radio buttons share one handler, so the target is recomputed whenever either
            // one becomes checked.
            this.radioNewMode.Checked += new RoutedEventHandler(radio_Checked);
            this.radioOverwrite.Checked += new RoutedEventHandler(radio_Checked);
        }

        private void radio_Checked(object sender, RoutedEventArgs e)
        {
            // IsChecked is nullable, so the comparison with true treats null as unchecked and
            // selects the combo box.
            this.lblEnterpriseName.Target = this.radioNewMode.IsChecked == true ? (UIElement)this.textEnterpriseName : this.comboEnterpriseName;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Keyboard.Focus(this.btnRef);
        }
    }
}
