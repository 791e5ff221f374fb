/*
 * Code-behind for the page area change view, holding no logic beyond loading the markup that
 * defines its content.
 */
using System.Windows;
using System.Windows.Controls;
using Unity;
using Obtato.Seikyu.PresentationCore;
using Obtato.Seikyu.Model;
using Obtato.Common.Core;

namespace Obtato.Seikyu.Presentation.FormEdit.LayoutEditor
{
    /// <summary>
    /// ページ領域変更のView
    /// </summary>
    [CoverageExclusive("Viewクラスのため")]
    public partial class LayoutEditorChangePageAreaView : UserControl
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LayoutEditorChangePageAreaView()
        {
            // Loads the XAML markup; nothing else is initialized here.
            InitializeComponent();
        }
    }
}
