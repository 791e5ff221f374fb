/*
 * Code-behind for a menu user control; it only loads its XAML layout in the constructor and adds
 * no behaviour of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Obtato.Seikyu.Presentation.Menu
{
    /// <summary>
    /// NaviControl.xaml の相互作用ロジック
    /// </summary>
    public partial class NaviControl : UserControl
    {
        public NaviControl()
        {
            InitializeComponent();
        }
    }
}
