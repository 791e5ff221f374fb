/*
 * Code-behind for a WPF user control whose constructor only loads its XAML layout.
 */
using System.Windows.Controls;
namespace Obtato.Seikyu.Presentation.FormEdit
{
    public partial class FormEditView : UserControl
    {
        public FormEditView()
        {
            InitializeComponent();
        }
    }
}
