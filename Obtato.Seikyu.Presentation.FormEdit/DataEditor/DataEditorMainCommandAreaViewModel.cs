/*
 * A main command area view model for the data editor that declares no members beyond
 * FormEditChildViewModel.
 */
using Unity;
using Obtato.Seikyu.Presentation.FormEdit.Common;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.PresentationCore.Commands;

namespace Obtato.Seikyu.Presentation.FormEdit.DataEditor
{
    public class DataEditorMainCommandAreaViewModel : FormEditChildViewModel
    {
    }
}
