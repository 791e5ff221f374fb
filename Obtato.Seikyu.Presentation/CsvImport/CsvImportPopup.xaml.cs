/*
 * Code-behind for a window and four user controls whose constructors only call
 * InitializeComponent. That call loads the paired XAML, so layout, bindings and behavior are
 * defined in the markup. Each class carries CoverageExclusive, which marks it as a view class.
 */
using System.Windows;
using System.Windows.Controls;
using Obtato.Common.Core;

namespace Obtato.Seikyu.Presentation.CsvImport
{
    [CoverageExclusive("Viewクラスのため")]
    public partial class CsvImportPopupView : Window
    {
        public CsvImportPopupView()
        {
            // InitializeComponent builds the element tree declared in the XAML. It must run before
            // any named element of the window is used.
            InitializeComponent();
        }
    }

    [CoverageExclusive("Viewクラスのため")]
    public partial class CsvImportPopupPage1View : UserControl
    {
        public CsvImportPopupPage1View()
        {
            // Loads this page's markup. No handlers or state are added here.
            InitializeComponent();
        }
    }
    [CoverageExclusive("Viewクラスのため")]
    public partial class CsvImportPopupPage2View : UserControl
    {
        public CsvImportPopupPage2View()
        {
            InitializeComponent();
        }
    }
    [CoverageExclusive("Viewクラスのため")]
    public partial class CsvImportPopupPage4View : UserControl
    {
        public CsvImportPopupPage4View()
        {
            InitializeComponent();
        }
    }
    [CoverageExclusive("Viewクラスのため")]
    public partial class CsvImportPopupPage5View : UserControl
    {
        public CsvImportPopupPage5View()
        {
            InitializeComponent();
        }
    }
}
