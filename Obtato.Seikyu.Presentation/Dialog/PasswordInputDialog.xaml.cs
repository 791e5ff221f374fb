/*
 * Code-behind for a password input dialog window whose constructor only loads its XAML through
 * InitializeComponent and defines no handlers.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using Obtato.Common.Core;


namespace Obtato.Seikyu.Presentation.Dialog
{
    [CoverageExclusive("Viewクラスのため")]
    public partial class PasswordInputDialog : Window
    {
        public PasswordInputDialog()
        {
            InitializeComponent();
        }
    }
}
