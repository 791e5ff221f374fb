/*
 * Code-behind for a WPF window whose content is declared in its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obtato.Seikyu.Presentation.FormEdit
{
    /// <summary>
    /// ImageDisplayView.xaml の相互作用ロジック
    /// </summary>
    [Obtato.Common.Core.CoverageExclusive("Viewクラスのため")]
    public partial class ImageDisplayView : Window
    {
		public ImageDisplayView()
		{
			// Builds the XAML-declared content; named elements are unavailable until this runs.
			InitializeComponent();
		}
	}
}
