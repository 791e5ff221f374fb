/*
 * Code-behind for the layout editor's sub command panel; its constructor loads the XAML, and it
 * adds no handlers or state of its own.
 */
using System.Windows;
using System.Windows.Controls;
using Obtato.Seikyu.PresentationCore;
using Obtato.Seikyu.Presentation.FormEdit.UIComponents;
using Unity;
using Obtato.Common.Core;

namespace Obtato.Seikyu.Presentation.FormEdit.LayoutEditor
{
    /// <summary>
    /// レイアウトエディタの補助ユーザコントロールパネルのView
    /// </summary>
    [CoverageExclusive("Viewクラスのため")]
    public partial class LayoutEditorSubCommandPanelView : UserControl
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LayoutEditorSubCommandPanelView()
        {
            // Builds the element tree declared in the XAML.
            InitializeComponent();
        }
    }
}
