/*
 * User control code-behind whose load handler moves keyboard focus to the selected tab item of the
 * nearest enclosing TabControlEx.
 */
using System.Windows.Controls;
using Obtato.Common.Core;
using Obtato.Common.Utility;
using System.Windows;
using Obtato.Seikyu.PresentationCore.Controls;
using Obtato.Seikyu.BizLogic.Media;

namespace Obtato.Seikyu.Presentation.FormEdit.PrintViewer
{
     /// <summary>
     /// PrintTabView.xaml の相互作用ロジック
     /// </summary>
     [CoverageExclusive("Viewクラスのため")]
     public partial class PrintTabView : UserControl
     {
          public PrintTabView()
          {
               InitializeComponent();
          }

          private void UserControl_Loaded(object sender, RoutedEventArgs e)
          {
               // Looks through this control's parents for the nearest TabControlEx; the next line
               // relies on one being found and having a selected tab item.
               TabControlEx control = DependencyObjectHelper.GetParentObject<TabControlEx>(this);
               control.GetSelectedTabItem().Focus(); 
          }
     }
}
