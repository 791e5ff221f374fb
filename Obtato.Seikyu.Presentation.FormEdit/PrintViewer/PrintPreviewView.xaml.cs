/*
 * Minimal WPF user control code-behind: the constructor calls InitializeComponent to load the
 * paired XAML, and the class adds no fields, handlers or other members.
 */
using System.Windows;
using System.Windows.Controls;
using Unity;
using Obtato.Common.Core;
using Obtato.Common.Utility;
using Obtato.Seikyu.BizLogic.DI;

namespace Obtato.Seikyu.Presentation.FormEdit.PrintViewer
{
     /// <summary>
     /// PrintPreviewView.xaml の相互作用ロジック
     /// </summary>
     [CoverageExclusive("Viewクラスのため")]
     public partial class PrintPreviewView : UserControl
     {
          public PrintPreviewView()
          {
               InitializeComponent();
          }

     }
}
