/*
 * Describes a text and barcode modification as an undo/redo operation report. The title,
 * description and image are fixed. The details list the given patterns under an "Old Patterns"
 * heading.
 */
using System.Collections.Generic;
using Quaneren.Core;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Project.Properties;

namespace Quaneren.Presentation.Project.Features.ModifyText
{
    public class ModifyTextEntitiesReport : OperationReport
    {
        #region Constructors

        public ModifyTextEntitiesReport (IEnumerable<Pattern> patterns)
        {
            // Details is a string built once, here, so it reflects the patterns as they are when
            // the report is created.
            Details = ReportHelpers.BuildPatternIdentificationList("Old Patterns", patterns);
        }

        #endregion

        #region Public Properties

        public override string Title => Resources.ModifyTextsAndBarcodes;
        public override string Description => Resources.ChangedTextElements;
        public override string ImageName => "ModifyTextBarcode";
        public override string Details { get; }

        #endregion
    }
}
