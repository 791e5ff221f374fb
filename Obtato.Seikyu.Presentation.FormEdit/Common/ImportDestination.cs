/*
 * Describes where an import goes: the default constructor targets a new layout, using NewImportID
 * and a new-import label, while the other copies an existing template's ID and names it for
 * overwrite.
 */
using System;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Model.Helpers;

namespace Obtato.Seikyu.Presentation.FormEdit.Common
{
    public class ImportDestination
    {
        /// <summary>
        /// The empty Guid marks a new import, so compare LayoutID against this value.
        /// </summary>
        public static readonly Guid NewImportID = Guid.Empty;

        public string DestinationText { get; private set; }
        public Guid LayoutID { get; private set; }

        public ImportDestination()
        {
            LayoutID = NewImportID;
            DestinationText = "新規に取り込む";
        }

        public ImportDestination(LayoutTemplateInfo info)
        {
            LayoutID = info.ID;
            DestinationText = info.LayoutName + "に上書き";
        }
    }
}
