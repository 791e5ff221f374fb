namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    using System.Windows.Forms;

    /// <summary>
    /// 帳票レイアウトファイルの選択と保存先のダイアログ
    /// </summary>
    public interface IExchangeLayoutDialogHandler
    {
        /// <summary>
        /// 選ばれたファイル名
        /// </summary>
        string FileName { get; }

        /// <summary>
        /// 参照用ダイアログ表示
        /// </summary>
        DialogResult ShowReferDialog(string fileName, string exchangePath);

        /// <summary>
        /// 保存用ダイアログ表示
        /// </summary>
        DialogResult ShowSaveDialog(string fileName, string exchangePath);
    }
}
