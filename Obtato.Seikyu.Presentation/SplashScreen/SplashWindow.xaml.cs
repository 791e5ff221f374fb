/*
 * Startup splash window whose title text comes from the application-name resource.
 */
using System.Windows;

namespace Obtato.Seikyu.Presentation.SplashScreen
{
    /// <summary>
    /// 起動中に表示するスプラッシュ画面。メイン画面の読み込みが済むと MainWindowViewModel が閉じる。
    /// </summary>
    public partial class SplashWindow : Window
    {
        public SplashWindow()
        {
            InitializeComponent();
            // ApplicationNameText exists only after InitializeComponent has run.
            this.ApplicationNameText.Text = Properties.Resources.ApplicationName;
        }
    }
}
