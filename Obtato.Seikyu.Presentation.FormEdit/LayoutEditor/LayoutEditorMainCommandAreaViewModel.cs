namespace Obtato.Seikyu.Presentation.FormEdit.LayoutEditor
{
    /// <summary>
    /// レイアウトエディタのコマンドエリア (保存、キャンセル、削除、重なり順、プロパティ、グリッド)。
    /// 独自のメンバーは持たず、画面は Founder.MainAreaViewModel (LayoutViewModel) のコマンドを使う。
    /// </summary>
    public class LayoutEditorMainCommandAreaViewModel : FormEditChildViewModel
    {
    }
}
