using System.ComponentModel;
using Unity;
using Obtato.Common.Core;
using Obtato.Seikyu.BizLogic;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.Presentation.ViewModels;

namespace Obtato.Seikyu.Presentation.MainWindow
{
    /// <summary>
    /// Viewクラスのため
    /// </summary>
    [CoverageExclusive("Viewクラスのため")]
    public partial class MainWindow
    {
        /// <summary>
        /// The DataContext is set before InitializeComponent so bindings resolve against the view
        /// model when the XAML loads.
        /// </summary>
        public MainWindow()
        {
            // ビューモデルを設定
            DataContext = UnitySingleton.Instance.Container.Resolve<MainWindowViewModel>();
            // Viewのコンポーネントを初期化
            InitializeComponent();
        }

        /// <summary>
        /// ウィンドウCloseイベント処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            var viewModel = DataContext as MainWindowViewModel;
            if (viewModel != null)
            {
                // RestoreBounds holds the normal-state size and position, so a maximized or
                // minimized window still saves usable values.
                viewModel.WindowWidth = RestoreBounds.Width;
                viewModel.WindowHeight = RestoreBounds.Height;
                viewModel.WindowTopPosition = RestoreBounds.Top;
                viewModel.WindowLeftPosition = RestoreBounds.Left;
            }
        }
    }
}
