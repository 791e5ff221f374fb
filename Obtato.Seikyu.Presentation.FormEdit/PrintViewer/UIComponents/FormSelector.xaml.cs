/*
 * Two Checked handlers send a detail or total choice to the service of the FormSelectorViewModel
 * set as DataContext, and that service then changes the layout.
 */
using System.Windows;
using System.Windows.Controls;
using Obtato.Common.Core;
using Obtato.Common.Utility;

namespace Obtato.Seikyu.Presentation.FormEdit.PrintViewer.UIComponents
{
	/// <summary>
	/// FormSelector.xaml の相互作用ロジック
	/// </summary>
     [CoverageExclusive("Viewクラスのため")]
     public partial class FormSelector : UserControl
	{
		public FormSelector()
		{
			InitializeComponent();
		}

          #region イベントハンドラ
          /// <summary>
          /// Does nothing if DataContext is not a FormSelectorViewModel or
          /// Service.UpdateNestinglFlg is true; otherwise it passes isTotal to ChangeLayout.
          /// </summary>
          private void notifyAction(bool isTotal)
          {
               var vm = this.DataContext as FormSelectorViewModel;
               if (vm != null && vm.Service.UpdateNestinglFlg == false)
               {
                    vm.Service.ChangeLayout(isTotal);
               }
          }

          private void ButtonSelectDetail_Checked(object sender, RoutedEventArgs e)
          {
               // The detail button maps to false.
               notifyAction(false);
          }

          private void ButtonSelectTotal_Checked(object sender, RoutedEventArgs e)
          {
               // The total button maps to true.
               notifyAction(true);
          }
		#endregion

	}
}
