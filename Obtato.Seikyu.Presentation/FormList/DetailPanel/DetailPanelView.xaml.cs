/*
 * Code-behind for a detail panel user control whose constructor only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using Obtato.Common.Core;

namespace Obtato.Seikyu.Presentation.FormList.DetailPanel
{
    /// <summary>
    /// DetailPanelView.xaml の相互作用ロジック
    /// </summary>
    [CoverageExclusive("Viewクラスのため")]
    public partial class DetailPanelView : UserControl
    {
        #region Constructors

        public DetailPanelView()
            : base()
        {
            // Instantiates the elements declared in the markup once the base constructor has run.
            this.InitializeComponent();
        }
        #endregion

    }
}
