namespace Obtato.Seikyu.Presentation.Menu
{
	using System;
	using System.Collections.Generic;
	using Obtato.Common.Core;
	using Obtato.CommonApp.Navi;
	using Obtato.CommonApp.Navi.Controls;
	using System.Windows.Threading;
	using Obtato.Seikyu.BizLogic;
	using Obtato.Seikyu.PresentationCore.Dialog;
	using System.Windows.Controls;
	using System.Windows.Media;
	using Obtato.Seikyu.Presentation.Menu.SupportAndService;
	using Obtato.Seikyu.Presentation.Properties;
	using System.Windows;

	/// <summary>
	/// MenuView.xaml に対する相互作用ロジック
	/// </summary>
	[CoverageExclusive("Viewクラスのため")]
	public partial class MenuView
	{
		public MenuView()
		{
			InitializeComponent();
			Loaded += MenuView_Loaded;
            // Subscribed before the menu is set up, so early selection events are not missed.
            BaseNavi.SendSelectCategoryEventHandle_Parent += new BaseNaviControl.SendSelectCategoryEventHandler(ChangeCategory);
            // The colour is opaque, with RGB 233, 84, 107.
            BaseNavi.SetCatgoryMenu(null, new SolidColorBrush(Color.FromArgb(255, 233, 84, 107)));

            BaseNavi.InitGuideContents(new IntPtr(0), 3, Properties.Resources.URL_SupportTop, "");
		}

		private void MenuView_Loaded(object sender, RoutedEventArgs e)
		{
			PerformanceLogger.EndTime("起動");
		}

        private void ChangeCategory(object sender, SendSelectCategoryEventArgs e)
        {
            // Items are taken in display order, so position i matches the category number sent by
            // the navigation control.
            var vm = BaseNavi.NavigationItems as IEnumerable<UserControl>;
			int i = 0;
			foreach (NaviControl model in vm)
			{
				// The selected category is shown fully opaque and all others at half opacity; a
				// number outside the range dims every item.
				if (e.categoryNo == i)
					model.ControlBorder.Opacity = 1;
				else
					model.ControlBorder.Opacity = 0.5;

				i++;
			}
        }
	}
}
