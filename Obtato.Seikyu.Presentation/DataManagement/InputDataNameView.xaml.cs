/*
 * Code-behind for the window where an enterprise data name is entered. Its constructor only loads
 * the XAML-defined content through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using Obtato.CommonApp.Navi;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.Presentation.Dialog;

namespace Obtato.Seikyu.Presentation.DataManagement
{
    /// <summary>
    /// 企業データ名称入力画面
    /// </summary>
    [Obtato.Common.Core.CoverageExclusiveAttribute("Viewクラスのため")]
    public partial class InputDataNameView : Window
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public InputDataNameView()
        {
            InitializeComponent();
        }
    }
}
