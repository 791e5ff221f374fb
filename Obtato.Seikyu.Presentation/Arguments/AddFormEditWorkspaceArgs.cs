/*
 * Carries a form identifier, an optional creation date, an optional form number and a menu flag;
 * the constructor sets all four once, and the private setters keep them fixed afterwards.
 */
using System;

namespace Obtato.Seikyu.Presentation.Arguments
{

    internal class AddFormEditWorkspaceArgs
    {
        internal Guid FormId { get; private set; }
        internal DateTime? DateCreated { get; private set; }
        internal int? FormNo { get; private set; }
        internal bool OpenMenu { get; private set; }

        internal AddFormEditWorkspaceArgs(Guid formId, DateTime? dateCreated, int? formNo, bool openMenu)
        {
            FormId = formId;
            DateCreated = dateCreated;
            FormNo = formNo;
            OpenMenu = openMenu;
        }
    }
}
