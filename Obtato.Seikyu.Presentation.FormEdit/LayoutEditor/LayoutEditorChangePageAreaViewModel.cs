namespace Obtato.Seikyu.Presentation.FormEdit.LayoutEditor
{
    /// <summary>
    /// レイアウトエディタのページ切り替え領域 (1ページ目と2ページ目以降)。
    /// 独自のメンバーは持たず、画面は Founder.MainAreaViewModel (LayoutViewModel) のコマンドを使う。
    /// </summary>
    public class LayoutEditorChangePageAreaViewModel : FormEditChildViewModel
    {
    }
}
