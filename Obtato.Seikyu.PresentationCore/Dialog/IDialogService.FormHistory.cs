using System;
using Obtato.Seikyu.Model;

namespace Obtato.Seikyu.Presentation.Dialog
{
    public partial interface IDialogService
    {
        /// <summary>帳票の履歴画面を表示し、選ばれた過去の帳票を返す。選ばれなければ null。</summary>
        FormBase ShowFormHistoryDialog(Guid id);
    }
}
