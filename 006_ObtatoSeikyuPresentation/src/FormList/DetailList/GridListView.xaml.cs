using System.Windows;
using System.Windows.Controls;
using Obtato.Seikyu.Presentation.PresentationCommon;
using Obtato.Seikyu.Presentation.DataTemplatePresenter;
using Obtato.Seikyu.PresentationCore.Controls;
using Obtato.Common.Core;
using Obtato.Seikyu.Presentation.ViewIF;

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
            // Loads the XAML grid layout; this class adds no behaviour beyond what the XAML
            // declares.
            this.InitializeComponent();
        }
    }
}
