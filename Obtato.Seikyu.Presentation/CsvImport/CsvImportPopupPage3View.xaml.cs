/*
 * Builds the control from its markup and, once it has loaded, switches off both the vertical and
 * horizontal scroll bars of the scroll owner reached through the CSVデータ一覧 element's ScrollInfo.
 */
using System.Windows;
using System.Windows.Controls;
using Obtato.Common.Core;

namespace Obtato.Seikyu.Presentation.CsvImport
{
    /// <summary>
    /// CsvImportPopupPage3View.xaml の相互作用ロジック
    /// </summary>
    [CoverageExclusive("Viewクラスのため")]
    public partial class CsvImportPopupPage3View : UserControl
    {
        public CsvImportPopupPage3View()
        {
            InitializeComponent();
            // The scroll bars are changed in the Loaded handler rather than here, because the
            // handler reaches the element's scroll owner through ScrollInfo.ScrollOwner only at
            // that later point.
            this.Loaded += CsvImportPopupPage3View_Loaded;
        }

        /// <summary>
        /// モード変更後、自動でスクロールしてしまい、スクロールバーが表示されるので、
        /// 再描画を行い、スクロールバーを非表示にする。(WindowsOS環境依存？)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CsvImportPopupPage3View_Loaded(object sender, RoutedEventArgs e)
        {
            //垂直スクロールバーを非表示にする。
            this.CSVデータ一覧.ScrollInfo.ScrollOwner.VerticalScrollBarVisibility =
                            ScrollBarVisibility.Disabled;

            //水平スクロールバーを非表示にする。
            this.CSVデータ一覧.ScrollInfo.ScrollOwner.HorizontalScrollBarVisibility =
                            ScrollBarVisibility.Disabled;

        }
    }
}
