using System.Windows.Controls;

namespace Obtato.CommonApp.Print.OutputDevice
{
    /// <summary>
    /// 印刷する 1 ページの領域。中身を置いた画面上でレイアウトされたこの要素の見た目が、そのまま用紙に印刷される。
    /// 用紙上の大きさはこの要素の大きさ (ActualWidth × ActualHeight) になる。
    /// </summary>
    public class PrintPage : Border
    {
    }
}
