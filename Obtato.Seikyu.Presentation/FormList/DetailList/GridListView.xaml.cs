/*
 * Code-behind for a grid-style list user control that does nothing beyond loading its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using Obtato.Seikyu.PresentationCore.Controls;
using Obtato.Common.Core;

namespace Obtato.Seikyu.Presentation.FormList.DetailList
{
    /// <summary>
    /// GridListView.xaml の相互作用ロジック
    /// </summary>
    [CoverageExclusive("Viewクラスのため")]
    public partial class GridListView : UserControl
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public GridListView()
            : base()
        {
            // InitializeComponent creates the named elements from the markup; touching them before
            // this call would find them null.
            this.InitializeComponent();
        }
    }
}
