namespace Obtato.Seikyu.Presentation.FormEdit.LayoutEditor
{
    /// <summary>
    /// レイアウトエディタの補助パネル (線、背景、文字のテーマ色)。
    /// 独自のメンバーは持たず、画面は Founder.MainAreaViewModel (LayoutViewModel) のテーマ色を使う。
    /// </summary>
    public class LayoutEditorSubCommandPanelViewModel : FormEditChildViewModel
    {
    }
}
