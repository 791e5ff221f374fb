/*
 * Declares one callback that receives an optional form id, date and number together with data
 * arguments.
 */
using System;
using Obtato.Seikyu.Presentation.Arguments;

namespace Obtato.Seikyu.Presentation
{
    public interface ISignalActionManager
    {
        void OnSignal(Guid? formId, DateTime? formDate, int? formNo, InitializeWithDataArgs args);
    }
}
