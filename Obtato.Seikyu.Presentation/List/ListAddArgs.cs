namespace Obtato.Seikyu.Presentation.List
{
    using Obtato.Seikyu.Presentation.ViewModels;

	/// <summary>
	/// 追加・複製処理のイベント引数
	/// </summary>
	/// <typeparam name="T">詳細ビューモデルの型</typeparam>
	internal class ListAddArgs<T> where T : WorkspaceViewModelBase
	{
		/// <summary>
		/// 複製元のビューモデル
		/// </summary>
		internal T Source
		{
			get;
			private set;
		}

		/// <summary>
		/// 複製・追加対象のビューモデル
		/// </summary>
		internal T DuplicateViewModel
		{
			get;
			private set;
		}


		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="source">複製元のビューモデル</param>
		internal ListAddArgs(T source)
		{
			// DuplicateViewModel stays null until SetDulicateViewModel is called.
			this.Source = source;
		}

		/// <summary>
		/// 新規作成ビューモデルの設定
		/// </summary>
		/// <param name="vm">複製・追加対象のビューモデル</param>
		internal void SetDulicateViewModel(T vm)
		{
			this.DuplicateViewModel = vm;
		}

	}
}
