/*
 * Forwards the second page's two buttons to the owning import popup. Cancel runs the parent's
 * CloseWindowCommand. Next first clears the parent's two checkbox flags, then runs its
 * NextButtonCommand. Both handlers cast Parent to CsvImportPopupViewModel, so Parent must hold
 * that type before either command executes.
 */
using Obtato.Seikyu.Presentation.ViewModels;
using Obtato.Seikyu.PresentationCore.Commands;

namespace Obtato.Seikyu.Presentation.CsvImport
{
	/// <summary>
	/// CSVデータ読込用Popup2ページ目のViewModelロジック
	/// </summary>
	public class CsvImportPopupPage2ViewModel : ChildViewModelBase
	{
		#region プロパティ

		/// <summary>
		/// キャンセルボタンのコマンド
		/// </summary>
		public SimpleCommand<object, object> CancelButtonCommand { get; set; }

		/// <summary>
		/// 次ページへボタンのコマンド
		/// </summary>
		public SimpleCommand<object, object> NextPageCommand { get; set; }
		#endregion

		#region コンストラクタ

		/// <summary>
		/// Parent is not set here, so the owner must assign it after construction and before any
		/// button is pressed.
		/// </summary>
		public CsvImportPopupPage2ViewModel()
		{
			// キャンセルボタンコマンドのバインド
			this.CancelButtonCommand = new SimpleCommand<object,object>(OnCancel);

			// 次ページへコマンドの初期化
			this.NextPageCommand = new SimpleCommand<object,object>(OnNextPage);
		}

		#endregion

		#region メソッド

        //キャンセルボタン
        private void OnCancel(object sender)
        {
            ((CsvImportPopupViewModel)this.Parent).CloseWindowCommand.Execute(sender);
        }

        //次ページへボタンが押されたときのイベント
        //ページ遷移前に、親が持っているチェックボックスをすべてfalseに変えておく
        private void OnNextPage(object sender)
        {
            ((CsvImportPopupViewModel)this.Parent).IsDefaultProductCsvChecked = false;
            ((CsvImportPopupViewModel)this.Parent).IsProductUnitUpdateChecked = false;
            ((CsvImportPopupViewModel)this.Parent).NextButtonCommand.Execute(sender);
        }

        #endregion
    }
}
