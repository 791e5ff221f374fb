/*
 * WPF user control code-behind; everything it shows is defined in its XAML, and the class only
 * loads that markup when constructed.
 */
using Obtato.Common.Core;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Obtato.Seikyu.Presentation.FavoriteSearch;

namespace Obtato.Seikyu.Presentation.FavoriteSearch
{
    /// <summary>
    /// FavoriteSearchListView.xaml の相互作用ロジック
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "フレームワークで生成されたコードです")]
    [CoverageExclusive("Viewクラスのため")]
    public partial class FavoriteSearchListView : System.Windows.Controls.UserControl
    {
        public FavoriteSearchListView()
        {
            // Builds the XAML element tree; skipping it leaves the control empty.
            InitializeComponent();
        }
    }
}
