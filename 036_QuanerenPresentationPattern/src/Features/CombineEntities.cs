/*
 * Merges groups of selected continuous entities into single entities as one undoable replacement.
 * CanExecute needs the editor idle and at least two supported entities selected. Execute repeats
 * that check, lets CombineEntitiesIterator split the selection into groups and asks
 * CombineEntitiesTool to combine each group. It then hands every successful group and its result
 * to ReplaceEntities together with a CombineEntitiesReport. A settings flag decides whether a
 * result message is shown afterwards.
 */
using System;
using System.Linq;
using Quaneren.Presentation.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Tools;
using Quaneren.Presentation.Pattern.Tools;
using Quaneren.Presentation.Pattern.Tools.Actions;
using Quaneren.Presentation.Pattern.Tools.Replacing;
using Quaneren.Presentation.Pattern.Properties;
using System.Collections.Generic;

namespace Quaneren.Presentation.Pattern.Features
{
    public class CombineEntities : Feature
    {
        public CombineEntities(IEditor editor)
            : base(editor)
        { }

        public override event EventHandler CanExecuteChanged;

        /// <summary>
        /// Raises CanExecuteChanged only when the result differs from the state cached on the
        /// previous call, so repeated polling with an unchanged selection stays silent.
        /// </summary>
        public override bool CanExecute()
        {
            int interactiveEntityCount = Editor.EntityVisuals.SelectedInteractive.Count(CombineEntitiesTool.IsSupportedEntityType);
            var canExecute = IsIdle && interactiveEntityCount >= 2;
            if (canExecute != LastCanExecuteState)
            {
                LastCanExecuteState = canExecute;
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
            return canExecute;
        }

        public override object Execute()
        {
            if (!CanExecute())
            {
                return null;
            }
            CombineEntitiesIterator iterator = new CombineEntitiesIterator(
                           EntityVisuals.SelectedInteractive.OfType<ContinuousEntity>().
                           Where(CombineEntitiesTool.IsSupportedEntityType),
                           false);
            var entityGroup = iterator.GetNext();
            var combinedEntities = new List<Entity>();
            var originalEntities = new List<Entity>();
            while (entityGroup != null)
            {
                // A group of one has nothing to merge with, so it is left untouched.
                if (entityGroup.Count == 1)
                {
                    entityGroup = iterator.GetNext();
                    continue;
                }
                Entity combinedEntity = CombineEntitiesTool.Combine(entityGroup, ConvertToSplineToolSettings.MaximumTolerance);
                // Combine can return null for a group it cannot merge at the maximum tolerance;
                // that group's entities stay in the pattern unchanged.
                if (combinedEntity == null)
                {
                    entityGroup = iterator.GetNext();
                    continue;
                }
                // Originals and results are collected many-to-one: combining groups of 3 and 2
                // adds five originals but only two combined entities, and the message reports
                // five.
                originalEntities.AddRange(entityGroup);
                combinedEntities.Add(combinedEntity);
                entityGroup = iterator.GetNext();
            }
            CombineEntitiesSettings settings = EditingSource.SettingsSource.PatternEditorSettings.GetSettings<CombineEntitiesSettings>();
            if (combinedEntities.Count > 0)
            {
                ReplaceEntities(originalEntities.AsReadOnly(), combinedEntities.AsReadOnly(), new CombineEntitiesReport(originalEntities, combinedEntities));
                if (settings.ShowResultsDialog)
                {
                    UniformMessageBox.ShowInformation(Editor.EditingSource.EditorWindow, string.Format(Resources.CombinedElements, originalEntities.Count), out bool dontShow);
                    // Ticking the message box's option clears the setting, so the dialog is not
                    // shown on later runs.
                    settings.ShowResultsDialog = !dontShow;
                }
            }
            else if (settings.ShowResultsDialog)
            {
                UniformMessageBox.ShowInformation(Editor.EditingSource.EditorWindow, Resources.NoElementsCombined, out bool dontShow);
                settings.ShowResultsDialog = !dontShow;
            }
            return null;
        }
    }
}
