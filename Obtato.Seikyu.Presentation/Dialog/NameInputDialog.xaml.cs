/*
 * Shows a name input window whose data context is a NameInputViewModel resolved from the shared
 * Unity container before the XAML is loaded.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;

using Unity;
using Obtato.Common.Core;
using Obtato.Seikyu.BizLogic.DI;

namespace Obtato.Seikyu.Presentation.Dialog
{
	/// <summary>
	/// 名前入力ダイアログ
	/// </summary>
[CoverageExclusive("Viewクラスのため")]
	public partial class NameInputDialog : Window
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public NameInputDialog()
		{
			this.DataContext = UnitySingleton.Instance.Container.Resolve<NameInputViewModel>();
			InitializeComponent();
		}
	}
}
