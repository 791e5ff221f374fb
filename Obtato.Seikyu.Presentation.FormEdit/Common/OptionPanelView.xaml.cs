/*
 * WPF user control whose content is all declared in XAML, with no code logic.
 */
using System.Windows.Controls;
using Obtato.Common.Core;

namespace Obtato.Seikyu.Presentation.FormEdit.Common
{
    /// <summary>
    /// OptionPanelView.xaml の相互作用ロジック
    /// </summary>
    [CoverageExclusive("Viewクラスのため")]
	public sealed partial class OptionPanelView : UserControl
	{

        public OptionPanelView()
        {
            // Creates the XAML-declared elements; named elements stay null until this runs.
            this.InitializeComponent();
        }

    }
}
