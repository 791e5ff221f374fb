namespace Obtato.Seikyu.Presentation.Dialog
{
    /// <summary>
    /// ファイルを開く・保存するダイアログ。
    /// </summary>
    public interface IFileDialogManager
    {
        /// <summary>最初に表示するフォルダ。</summary>
        string InitialDirectory { get; set; }

        /// <summary>ファイル名。ダイアログで選ばれたファイルのパスが入る。</summary>
        string FileName { get; set; }

        /// <summary>ファイルの種類の絞り込み。</summary>
        string Filter { get; set; }

        /// <summary>ファイルを開くダイアログを表示する。</summary>
        bool? ShowDialog();

        /// <summary>ファイルを保存するダイアログを表示する。</summary>
        bool? ShowSaveDialog();
    }
}
