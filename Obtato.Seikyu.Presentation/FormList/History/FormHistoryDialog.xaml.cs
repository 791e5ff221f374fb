using System.Windows.Interop;

namespace Obtato.Seikyu.Presentation.FormList.History
{
    using Obtato.Common.Core;
    using System.Windows;

    /// <summary>
    /// FormHistoryDialog.xaml の相互作用ロジック
    /// </summary>
    [CoverageExclusive("Viewクラスのため")]
    public partial class FormHistoryDialog : Window
    {
        /// <summary>
        /// Offset passed to GetWindowLong and SetWindowLong to select the window style word.
        /// </summary>
        private const int GWL_STYLE = (-16);

        /// <summary>
        /// Initializes a new instance of the <see cref="FormHistoryDialog" /> class.
        /// </summary>
        public FormHistoryDialog()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// SourceInitializedイベントのハンドラ
        /// </summary>
        /// <param name="e">The E.</param>
        protected override void OnSourceInitialized(System.EventArgs e)
        {
            // The native handle only exists from this point on, so the style can't be changed in
            // the constructor.
            base.OnSourceInitialized(e);
            var hwnd = new WindowInteropHelper(this).Handle;
            var style = (WindowStyleFlag) NativeMethods.GetWindowLong(hwnd, GWL_STYLE);
            // Only the minimize flag is cleared; every other style bit read back from the window
            // is written back unchanged.
            style &= ~WindowStyleFlag.MinimizeBox;
            NativeMethods.SetWindowLong(hwnd, GWL_STYLE, style);
        }
    }
}
