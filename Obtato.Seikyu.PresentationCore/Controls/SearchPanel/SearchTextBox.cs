using System.Windows.Controls;

namespace Obtato.Seikyu.PresentationCore.Controls.SearchPanel
{
    /// <summary>
    /// 検索語を入力するテキストボックス。
    /// </summary>
    public class SearchTextBox : TextBox
    {
    }
}
