/*
 * Pairs a record's Guid with the text that a candidate popup list shows for it.
 */
using System;

namespace Obtato.Seikyu.Presentation.FormEdit.Common
{
    public class CandidatePopupItem
    {
        public Guid Id { get; private set; }

        public string ItemText { get; private set; }

        public CandidatePopupItem(Guid id, string text)
        {
            Id = id;
            ItemText = text;
        }
    }
}
