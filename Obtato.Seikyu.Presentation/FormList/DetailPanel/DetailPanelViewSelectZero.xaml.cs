/*
 * Code-behind for a detail panel variant user control whose constructor only loads its XAML. It
 * holds no state of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Obtato.Common.Core;


namespace Obtato.Seikyu.Presentation.FormList.DetailPanel
{
    /// <summary>
    /// DetailPanelViewSelectZero.xaml の相互作用ロジック
    /// </summary>
    [CoverageExclusive("Viewクラスのため")]
    public partial class DetailPanelViewSelectZero : UserControl
    {
        #region Constructors

        public DetailPanelViewSelectZero()
            : base()
        {
            // Runs after the base UserControl constructor and builds the element tree from the
            // markup.
            this.InitializeComponent();
        }
        #endregion

    }
}
