/*
 * Code-behind for the control container view of the layout editor; it only loads its markup, so
 * layout and bindings live in the XAML.
 */
using System.Windows;
using System.Windows.Controls;
using Obtato.Seikyu.PresentationCore;
using Obtato.Seikyu.Presentation.FormEdit.UIComponents;
using Obtato.Common.Core;

namespace Obtato.Seikyu.Presentation.FormEdit.LayoutEditor
{
    /// <summary>
    /// レイアウトエディタのコントロールコンテナ用画面のView
    /// </summary>
    [CoverageExclusive("Viewクラスのため")]
    public partial class ControlContainerView : UserControl
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ControlContainerView()
        {
            // Builds the element tree declared in the XAML.
            InitializeComponent();
        }
    }
}
