/*
 * A page-change area view model that adds no members to FormEditChildViewModel.
 */
namespace Obtato.Seikyu.Presentation.FormEdit.DataEditor
{
    public class DataEditorChangePageAreaViewModel : FormEditChildViewModel
    {
    }
}
