/*
 * WPF user control code-behind whose constructor loads its XAML through InitializeComponent; no
 * other logic is defined here.
 */
using System.Windows.Controls;
using Obtato.Common.Core;
using Obtato.Common.Utility;

namespace Obtato.Seikyu.Presentation.FormEdit.PrintViewer.UIComponents
{
	/// <summary>
	/// LayoutName.xaml の相互作用ロジック
	/// </summary>
     [CoverageExclusive("Viewクラスのため")]
     public partial class LayoutName : UserControl
	{
		public LayoutName()
		{
			this.InitializeComponent();
		}
	}
}
