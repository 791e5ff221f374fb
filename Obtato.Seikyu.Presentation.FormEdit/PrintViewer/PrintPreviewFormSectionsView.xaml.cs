/*
 * Code-behind for a print preview user control: constructing it builds the elements from its XAML
 * through InitializeComponent, and it defines no other behavior.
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
     /// PrintPreviewFormSectionView.xaml の相互作用ロジック
     /// </summary>
     [CoverageExclusive("Viewクラスのため")]
     public partial class PrintPreviewFormSectionsView : UserControl
     {
          public PrintPreviewFormSectionsView()
          {
               InitializeComponent();
          }
     }
}
