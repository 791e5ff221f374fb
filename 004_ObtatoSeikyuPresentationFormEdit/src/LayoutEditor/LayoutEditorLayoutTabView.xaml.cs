using System.Windows;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using Obtato.Seikyu.PresentationCore;
using Obtato.Seikyu.Presentation.FormEdit.UIComponents;
using Unity;
using Obtato.Common.Core;

namespace Obtato.Seikyu.Presentation.FormEdit.LayoutEditor
{
    /// <summary>
    /// レイアウトエディタのレイアウトタブのview
    /// </summary>
    [CoverageExclusive("Viewクラスのため")]
    public partial class LayoutEditorLayoutTabView : UserControl
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LayoutEditorLayoutTabView()
        {
            // Builds the layout tab from its XAML, including any Infragistics controls it
            // declares; code that reads named elements must follow this call, since before it they
            // are null.
            InitializeComponent();
        }
    }
}
