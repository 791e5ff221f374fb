/*
 * Code-behind for a WPF user control; its constructor only calls InitializeComponent to build the
 * elements defined in markup.
 */
using System.Windows.Controls;
using Obtato.Common.Core;
using Obtato.Common.Utility;

namespace Obtato.Seikyu.Presentation.FormEdit.PrintViewer
{
	/// <summary>
	/// PrintTopSubAreaView.xaml の相互作用ロジック
	/// </summary>
     [CoverageExclusive("Viewクラスのため")]
     public partial class PrintTopSubAreaView : UserControl
	{
		public PrintTopSubAreaView()
		{
			this.InitializeComponent();
		}
	}
}
