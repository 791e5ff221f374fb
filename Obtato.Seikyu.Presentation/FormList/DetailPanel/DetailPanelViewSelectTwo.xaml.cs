/*
 * Code-behind for a detail panel variant user control that only loads its XAML and adds no
 * handlers.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Obtato.Common.Core;


namespace Obtato.Seikyu.Presentation.FormList.DetailPanel
{
    /// <summary>
    /// DetailPanelViewSelectTwo.xaml の相互作用ロジック
    /// </summary>
    [CoverageExclusive("Viewクラスのため")]
    public partial class DetailPanelViewSelectTwo : UserControl
    {
        public DetailPanelViewSelectTwo()
            : base()
        {
            // Creates the elements declared in the markup so the panel is usable after
            // construction.
            this.InitializeComponent();
        }
    }
}
