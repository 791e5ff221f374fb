/*
 * Code-behind for the section tab view; the constructor loads the XAML and no other logic is added
 * here.
 */
using System.Windows;
using System.Windows.Controls;
using Obtato.Seikyu.PresentationCore;
using Obtato.Seikyu.Presentation.FormEdit.UIComponents;
using Obtato.Common.Core;

namespace Obtato.Seikyu.Presentation.FormEdit.LayoutEditor
{
    /// <summary>
    /// レイアウトエディタのセクションタブのView
    /// </summary>
    [CoverageExclusive("Viewクラスのため")]
    public partial class FormSectionsView : UserControl
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FormSectionsView()
        {
            // Named elements from the XAML are set only after this call.
            InitializeComponent();
        }
    }
}
