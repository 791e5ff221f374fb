/*
 * Code-behind for the WarnTaxRateTypeDialog window; its only logic is the constructor, which loads
 * the content defined in XAML.
 */
using System.Windows;
using Obtato.Common.Core;

namespace Obtato.Seikyu.Presentation.Dialog
{
    /// <summary>
    /// WarnTaxRateTypeDialog.xaml の相互作用ロジック
    /// </summary>
    [CoverageExclusive("Viewクラスのため")]
    public partial class WarnTaxRateTypeDialog : Window
    {
        public WarnTaxRateTypeDialog()
        {
            InitializeComponent();
        }
    }
}
