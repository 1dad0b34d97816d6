/*
 * Toggles fiducial status on the selected entities. If every real or virtual selected interactive
 * entity is already fiducial, the work is handed to the ClearEntityAsFiducial feature. Otherwise
 * the eligible entities that are not yet fiducial are converted through FiducialLayer and swapped
 * in by ReplaceEntities. SetEntityAsFiducialReport supplies the title, description, image name and
 * details text for that replacement.
 */
using Quaneren.Core;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quaneren.Presentation.Pattern.Features
{
    public class SetEntityAsFiducial : Feature
    {
        public SetEntityAsFiducial(IEditor editor) : base(editor)
        {
        }

        /// <summary>
        /// Keeps only selected entities that FiducialLayer accepts as fiducial candidates;
        /// CanExecute and Execute both depend on this filter.
        /// </summary>
        public IEnumerable<Quaneren.Core.Entities.Entity> GetEntities()
        {
            return EntityVisuals.GetRealOrVirtualSelectedInteractive()
                .Where(FiducialLayer.EntityCanBeFiducial);
        }

        public override bool CanExecute()
        {
            // An empty or wholly ineligible selection gives false.
            bool canExecute = IsIdle && GetEntities().Any();

            // The event is raised only when the result differs from the stored one, so repeated
            // polling raises nothing.
            if (canExecute != LastCanExecuteState)
            {
                LastCanExecuteState = canExecute;
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }

            return canExecute;
        }

        public override event EventHandler CanExecuteChanged;

        public override object Execute()
        {
            if (!CanExecute()) return null;

            // The check runs on the unfiltered selection; CanExecute has already ruled out an
            // empty one, where All would be true.
            if (EntityVisuals.GetRealOrVirtualSelectedInteractive().All(e => FiducialLayer.EntityIsFiducial(e, out var _)))
            {
                // Convert the fiducial entity back to standard entities
                GetFeature<ClearEntityAsFiducial>()?.Execute();
                return null;
            }

            // Entities that are already fiducial are skipped, so a mixed selection converts only
            // the others.
            List<Quaneren.Core.Entities.Entity> oldEntities = GetEntities().Where(e => !FiducialLayer.EntityIsFiducial(e, out var _)).ToList();
            List<Quaneren.Core.Entities.Entity> newEntities = oldEntities.Select(e => FiducialLayer.SetEntityAsFiducial(e, true, false)).ToList();

            // This is reached when every eligible entity is already fiducial but some ineligible
            // entity is not.
            if (newEntities.Count == 0) return null;

            ReplaceEntities(oldEntities.AsReadOnly(), newEntities.AsReadOnly(),
                new SetEntityAsFiducialReport(oldEntities, newEntities), false, true);

            return null;
        }
    }

    public class SetEntityAsFiducialReport : OperationReport
    {
        public override string Title { get; }

        public override string Description { get; }

        public override string ImageName { get; }

        public override string Details { get; }

        /// <summary>
        /// Execute above leaves isMaster false, so it always gets the plain fiducial wording.
        /// </summary>
        public SetEntityAsFiducialReport(IEnumerable<Quaneren.Core.Entities.Entity> oldEntities, IEnumerable<Quaneren.Core.Entities.Entity> newEntities, bool isMaster = false)
            : base(null, null)
        {
            if (isMaster)
            {
                Title = Resources.MasterFiducialElementUndoTitle;
                Description = Resources.FiducialMasterElementUndoDescription;
                ImageName = "FiducialMaster";
            }
            else
            {
                Title = Resources.FiducialElementUndoTitle;
                Description = Resources.FiducialElementUndoDescription;
                ImageName = "Fiducial";
            }

            Details = EntityReportHelpers.BuildEntityIdentificationList(
                $"{nameof(isMaster)}: {isMaster}\\n" +
                $"The following entities were replaced:",
                oldEntities,
                newEntities,
                null,
                null);
        }
    }
}
