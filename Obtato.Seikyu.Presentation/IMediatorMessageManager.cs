/*
 * Declares the operations a mediator manager offers: restoring the screen, reading the modal and
 * safe-mode states, opening an invoice edit workspace and restoring enterprise data.
 */
using System;
using Obtato.Seikyu.Presentation.Arguments;

namespace Obtato.Seikyu.Presentation
{
    public interface IMediatorMessageManager
    {
        void RestoreScreen();

        bool GetModalState();

        bool GetSafeMode();

        void AddFormEditWorkspace(Guid formId, DateTime? formDate, int? formNo);

        void RestoreEnterpriseData(InitializeWithDataArgs args);
    }
}
