/*
 * Shows a file selection window bound to a FileSelectViewModel from the shared Unity container.
 * Each time checkBox1 becomes checked, it asks the DBS service to check its login setting.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;

using Unity;
using Obtato.Common.Core;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;

namespace Obtato.Seikyu.Presentation.Dialog
{
    /// <summary>
    /// ファイル選択ダイアログ
    /// </summary>
[CoverageExclusive("Viewクラスのため")]
	public partial class FileSelectDialog : Window
	{

        public FileSelectDialog()
		{
			this.DataContext = UnitySingleton.Instance.Container.
		                                        Resolve<FileSelectViewModel>();
			InitializeComponent();
		    // checkBox1 exists only after InitializeComponent, so the handler has to be attached
		    // after that call.
		    this.checkBox1.Checked += IsUsingDBS_Checked;
		}

        // DBSを使用するチェックボックスをクリックして、DBS使用設定判定を行う。
        // カスタマイズを途中で解除する場合の不都合な動きを回避するための処理です。
        void IsUsingDBS_Checked(object sender, RoutedEventArgs e)
        {
            // Checked fires only when the box turns on, not when it is cleared, so this check runs
            // only when DBS use is being enabled.
            IDBSService dbsService = UnitySingleton.Instance.Container.Resolve<IDBSService>();
            dbsService.CheckLoginSetting();
        }

    }
}
