/*
 * Wraps IDialogService to show the open and save file dialogs for layout files, with a fixed
 * title, default extension and filters. Each Show method passes a path or file name by ref to the
 * service, keeps the value that comes back in FileName and returns the dialog result, so callers
 * read FileName after the call.
 */
namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
	using System.Diagnostics.CodeAnalysis;
	using System.Windows.Forms;
	using Unity;
	using Obtato.Seikyu.Presentation.Dialog;

	public class ExchangeLayoutDialogHandler : IExchangeLayoutDialogHandler
	{
		/// <summary>
		/// ダイアログのタイトルキー
		/// </summary>
		private const string TITLE = "帳票レイアウトファイルの選択";
		/// <summary>
		/// ファイル保存のデフォルト拡張子
		/// </summary>
		private const string DEFAULT_EXTENSION = ".YLT4";
		/// <summary>
		/// ダイアログフィルター：ファイル保存用
		/// </summary>
		private const string DIALOG_FILTER_SAVE = "帳票レイアウトファイル(*.YLT4)|*.YLT4";
		/// <summary>
		/// ダイアログフィルター：ファイル参照用
		/// </summary>
		private const string DIALOG_FILTER_REFER = "帳票レイアウトファイル(*.YLT4)|*.YLT4|帳票レイアウトファイル(*.YLT3)|*.YLT3|帳票レイアウトファイル(*.YLT2)|*.YLT2|帳票レイアウトファイル(*.YLT1)|*.YLT1";

		/// <summary>
		/// ダイアログサービス
		/// </summary>
		[Dependency]
		public IDialogService DialogService
		{
			// Filled by Unity property injection because of [Dependency], so the handler must be
			// resolved through the container for this to be set before either Show method runs.
			get;
			set;
		}

		/// <summary>
		/// ファイル名
		/// </summary>
		public string FileName
		{
			get;
			private set;
		}

		/// <summary>
		/// 参照用ダイアログ表示
		/// </summary>
		/// <param name="fileName"></param>
		/// <param name="exchangePath"></param>
		/// <returns></returns>
		[SuppressMessage("Microsoft.Design", "CA1021:VoidのOutパラメータを追加してください。", Justification = "どうしても出力してほしい値がある場合は追加する[田中]")]
		public DialogResult ShowReferDialog(string fileName, string exchangePath)
		{
			// The open dialog offers four layout file extensions through the pipe-separated
			// filter, while the save dialog offers only the first of them.
			var dialogResult =  this.DialogService.ShowReferDialog(fileName, TITLE, DEFAULT_EXTENSION, DIALOG_FILTER_REFER, ref exchangePath);

			// FileName takes the returned path whatever the dialog result, so after a cancel it
			// holds whatever the service left in the argument.
			this.FileName = exchangePath;

			return dialogResult;
		}

		/// <summary>
		/// 保存用ダイアログ表示
		/// </summary>
		/// <param name="fileName">ファイル名</param>
		/// <param name="exchangePath">格納パス</param>
		/// <returns></returns>
		[SuppressMessage("Microsoft.Design", "CA1021:VoidのOutパラメータを追加してください。", Justification = "どうしても出力してほしい値がある場合は追加する[田中]")]
		public DialogResult ShowSaveDialog(string fileName, string exchangePath)
		{
			// Here the file name is the ref argument; exchangePath is passed by value, so only the
			// file name can come back changed.
			var dialogResult =  this.DialogService.ShowSaveDialog(TITLE, DEFAULT_EXTENSION, DIALOG_FILTER_SAVE, exchangePath, ref fileName);

			this.FileName = fileName;

			return dialogResult;
		}
	}
}
