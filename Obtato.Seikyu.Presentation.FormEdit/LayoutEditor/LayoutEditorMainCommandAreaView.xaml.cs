/*
 * Sealed code-behind for the editor's command area that only loads its XAML; unlike the other
 * views here, it cannot be subclassed.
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
    /// レイアウトエディタのコマンドエリア
    /// </summary>
    [CoverageExclusive("Viewクラスのため")]
    public sealed partial class LayoutEditorMainCommandAreaView : UserControl
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LayoutEditorMainCommandAreaView()
        {
            // Loads the markup-defined content.
            InitializeComponent();
        }
    }
}
