/*
 * Backing class for a WPF user control with no logic beyond its constructor, which calls
 * InitializeComponent to create the elements declared in its markup.
 */
using System.Windows;
using System.Windows.Controls;
using Obtato.Common.Core;
using Obtato.Common.Utility;
using Obtato.Seikyu.BizLogic.DI;

namespace Obtato.Seikyu.Presentation.FormEdit.PrintViewer
{
     /// <summary>
     /// PrintPreviewFormTileView.xaml の相互作用ロジック
     /// </summary>
     [CoverageExclusive("Viewクラスのため")]
     public partial class PrintPreviewFormTileView : UserControl
     {
          public PrintPreviewFormTileView()
          {

               InitializeComponent();
          }
     }
}
