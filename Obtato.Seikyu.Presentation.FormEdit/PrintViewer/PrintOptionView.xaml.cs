/*
 * Code-behind for a WPF user control whose constructor only loads its XAML markup; it holds no
 * state or logic of its own.
 */
using System.Windows.Controls;
using Obtato.Common.Core;
using Obtato.Common.Utility;

namespace Obtato.Seikyu.Presentation.FormEdit.PrintViewer
{
     /// <summary>
     /// PrintOptionView.xaml の相互作用ロジック
     /// </summary>
     [CoverageExclusive("Viewクラスのため")]
     public partial class PrintOptionView : UserControl
     {
          public PrintOptionView()
          {
               InitializeComponent();
          }
     }
}
