/*
 * A sub-command panel view model for the data editor that adds no members to
 * FormEditChildViewModel.
 */
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.FormEdit.Common;
using Obtato.Seikyu.PresentationCore.Commands;

namespace Obtato.Seikyu.Presentation.FormEdit.DataEditor
{
    public class DataEditorSubCommandPanelViewModel : FormEditChildViewModel
    {
    }
}
