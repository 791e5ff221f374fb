/*
 * Code-behind for the layout editor's main area; apart from loading its markup in the constructor
 * it defines no members, so its behavior sits in the XAML and its bindings.
 */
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
    /// レイアウトエディタのメインエリアのView
    /// </summary>
    [CoverageExclusive("Viewクラスのため")]
    public partial class LayoutEditorMainAreaView : UserControl
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LayoutEditorMainAreaView()
        {
            // Creates the elements declared in the XAML.
            InitializeComponent();
        }
    }
}
