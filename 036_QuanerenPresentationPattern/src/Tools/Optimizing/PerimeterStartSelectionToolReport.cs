/*
 * Describes one start-element edit for the undo/redo history. The action value chooses the title,
 * description and image, and Details identifies the old and new entities.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.UndoRedo;

namespace Quaneren.Presentation.Pattern.Tools.Optimizing
{
    public class PerimeterStartSelectionToolReport : OperationReport
    {
        #region CreateEntities

        public PerimeterStartSelectionToolReport(PerimeterStartSelectionToolReportAction action, IEnumerable<Entity> oldEntities, IEnumerable<Entity> newEntities) :
            base(null, null)
        {
            // Only Changed and Cleared are handled; any other action value throws
            // ArgumentOutOfRangeException before Details is built.
            switch (action)
            {
                case PerimeterStartSelectionToolReportAction.Changed:
                    this.Title       = Properties.Resources.ChangeStartElementUndoTitle;
                    this.Description = Properties.Resources.ChangeStartElementUndoDescription;
                    this.ImageName   = "PerimeterStart";
                    break;
                case PerimeterStartSelectionToolReportAction.Cleared:
                    this.Title       = Properties.Resources.ClearStartElementUndoTitle;
                    this.Description = Properties.Resources.ClearStartElementUndoDescription;
                    this.ImageName   = "Delete";
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(action), action, null);
            }

            // Old and new entities are listed together under an empty heading.
            this.Details = EntityReportHelpers.BuildEntityIdentificationList(string.Empty, oldEntities, newEntities);
        }

        #endregion

        #region Overrides of OperationReport

        /// <summary>
        /// Get-only overrides, set once in the constructor and fixed afterwards.
        /// </summary>
        public override string Title       { get; }
        public override string Description { get; }
        public override string ImageName   { get; }
        public override string Details     { get; }

        #endregion
    }
}
