/*
 * WPF user control whose look comes entirely from its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obtato.Seikyu.Presentation.FormEdit.Common
{
    /// <summary>
    /// LoadingControl.xaml の相互作用ロジック
    /// </summary>
	public partial class LoadingControl : UserControl
	{

        public LoadingControl()
        {
            // Builds the control from its XAML; without this it stays empty.
            this.InitializeComponent();
        }

    }
}
