/*
 * View model that presents a selection of entities through combined attribute values and applies
 * each edit to the whole selection: exclusion from the perimeter, perimeter membership, plot
 * priority and fiducial status. Getters merge the per-entity values, giving true or false when all
 * entities agree and null when they differ. Setters build replacement entities with With or
 * FiducialLayer, then pass the source list, the target list and a report to the editor's
 * ReplaceEntities. The perimeter and plot-priority logic reads the editor's EntityGroupResult and
 * returns null or does nothing when that result is absent. Focus requests go out as events for the
 * view to handle.
 */
namespace Quaneren.Presentation.Pattern.Elements.Shared
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using Quaneren.Core;
    using Quaneren.Core.Entities;
    using Quaneren.Presentation.Core;
    using Quaneren.Presentation.Core.Actions;
    using Quaneren.Presentation.Core.Editors;
    using Quaneren.Presentation.Core.UndoRedo;

    [Obfuscation(Exclude = true)]
    public class ConsolidatedAttributeProperties : ObservableObject, IContentFocusable
    {
        public ConsolidatedAttributeProperties(IPatternEditor editor, List<Entity> entities)
        {
            this.Editor = editor ?? throw new ArgumentNullException(nameof(editor));
            this.Entities = entities?.AsReadOnly() ?? throw new ArgumentNullException(nameof(entities));
        }

        public IPatternEditor Editor { get; }

        public ReadOnlyCollection<Entity> Entities { get; }

        public event EventHandler FocusRequested;
        /// <summary>
        /// This raises FocusRequested with no target and does nothing when no handler is attached.
        /// </summary>
        public void Focus()
        {
            this.FocusRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The state object travels to handlers inside FocusTargetEventArgs.
        /// </summary>
        public void Focus(object state)
        {
            this.FocusRequested?.Invoke(this, new FocusTargetEventArgs(state));
        }

        #region ExclodeFromPerimeter

        /// <summary>
        /// The row is visible when at least one selected entity is a ContinuousEntity.
        /// </summary>
        public Visibility ExcludeFromPerimeterVisibility => this.GetVisibility(this.Entities.Any(e => e is ContinuousEntity));

        private void SetExcludeFromPerimeter(bool? excludeFromPerimeter)
        {
            // When the current combined value is null (a mixed selection), any edit sets every
            // entity to true. Otherwise the incoming value is used, with null read as false.
            bool value = this.ExcludeFromPerimeter != null ? excludeFromPerimeter ?? false : true;
            // Only continuous entities can carry the flag. A selection with none of them makes the
            // setter return without calling the editor.
            var sourceEntities = this.Entities.Where(e => e is ContinuousEntity).ToList().AsReadOnly();
            if (sourceEntities.Count == 0)
            {
                return;
            }
            var targetEntities = sourceEntities.Select(e => (Entity)((ContinuousEntity)e).With(excludeFromPerimeter: value)).ToList().AsReadOnly();
            if (targetEntities.Count == 0)
            {
                return;
            }
            this.Editor.ReplaceEntities(sourceEntities, targetEntities, new ExcludeEntitiesFromPerimeterReport(targetEntities, value), false, true);
        }

        public bool? ExcludeFromPerimeter
        {
            // Only the continuous entities in the selection are combined here.
            get => ConsolidationHelper.GetBoolean(this.Entities.OfType<ContinuousEntity>().ToList(), e => e.ExcludeFromPerimeter);
            set => this.SetExcludeFromPerimeter(value);
        }
        #endregion

        #region Perimeter

        /// <summary>
        /// Returns true when every entity is continuous and in the perimeter, false when none is,
        /// and null when they are mixed or there is no group result. A non-continuous entity counts
        /// as outside the perimeter. An empty selection returns true, because All holds on an empty
        /// sequence.
        /// </summary>
        public bool? IsPerimeterEntities
        {
            get
            {
                if (this.Editor.EntityGroupResult == null)
                {
                    return null;
                }

                if (this.Entities.All(e => e is ContinuousEntity c && this.Editor.EntityGroupResult.Perimeter.Contains(c)))
                {
                    return true;
                }

                if (!this.Entities.Any(e => e is ContinuousEntity c && this.Editor.EntityGroupResult.Perimeter.Contains(c)))
                {
                    return false;
                }

                return null;
            }
        }

        public Visibility PartOfPerimeterVisibility
        {
            get
            {
                // The row collapses only when no selected entity is in the perimeter. The null
                // case (a mixed selection or no group result) and the true case both stay visible.
                if (IsPerimeterEntities != null)
                {
                    if (this.IsPerimeterEntities == false)
                    {
                        return Visibility.Collapsed;
                    }
                }

                return Visibility.Visible;
            }
        }

        #endregion

        #region PlotPriority

        public Visibility PlotPriorityVisibility
        {
            // Plot priority is shown only when a group result exists and none of the selected
            // entities lies on the perimeter.
            get => this.GetVisibility(this.IsPerimeterEntities == false);
        }

        /// <summary>
        /// Text that does not parse as an integer is ignored, and so is any edit while there is no
        /// group result.
        /// </summary>
        private void ChangePlotPriorityNumber(string value)
        {
            if (!int.TryParse(value, out var newValue))
            {
                return;
            }

            if (this.Editor.EntityGroupResult == null)
            {
                return;
            }

            // Values below -1 clamp to -1. For example, "-5" gives -1.
            var order = Math.Max(newValue, -1);
            // The no-change check runs before 0 is mapped to -1. So typing "0" when every order is
            // already 0 does nothing, while typing "0" over other orders stores -1.
            if (this.Entities.All(e => e.Order == order))
            {
                return;
            }

            if (order == 0)
            {
                order = -1;
            }

            var sourceEntities = new List<Entity>();
            var targetEntities = new List<Entity>();
            foreach (var entity in this.Entities)
            {
                // Perimeter entities are skipped and keep their order. Only the changed entities
                // go into the lists and the report.
                if (!this.Editor.EntityGroupResult.Perimeter.Contains(entity))
                {
                    sourceEntities.Add(entity);
                    targetEntities.Add(entity.With(order: order));
                }
            }

            // If every selected entity is on the perimeter, nothing is replaced.
            if (!targetEntities.Any())
            {
                return;
            }

            this.Editor.ReplaceEntities(sourceEntities.AsReadOnly(), targetEntities.AsReadOnly(), new Features.Plotting.PlotPriorityChangeReport(sourceEntities, targetEntities, order), false, true);
        }

        public bool? IsPlotPriorityEnabled
        {
            get
            {
                // Priority counts as enabled only for orders greater than 0. An empty selection
                // returns true.
                if (this.Entities.All(e => e.Order > 0))
                {
                    return true;
                }

                if (!this.Entities.Any(e => e.Order > 0))
                {
                    return false;
                }

                return null;
            }
            set
            {
                // A mixed selection is switched on. Otherwise null is read as false. On sends "1"
                // and off sends "-1", so switching on also resets orders such as {2, 5} to 1 on
                // non-perimeter entities.
                var newValue = this.IsPlotPriorityEnabled != null ? value ?? false : true;
                this.ChangePlotPriorityNumber(newValue ? "1" : "-1");
            }
        }
        /// <summary>
        /// The number field can be edited when every entity has priority enabled or when the
        /// selection is mixed.
        /// </summary>
        public bool IsPlotPriorityNumberEnabled => this.IsPlotPriorityEnabled ?? true;

        public string PlotPriorityNumber
        {
            get
            {
                var result = ConsolidationHelper.GetInteger(this.Entities, e => e.Order);
                // Orders -1 and 0 show as blank, in line with the -1 that ChangePlotPriorityNumber
                // stores when given 0. An empty result from the helper also shows as blank.
                return result == string.Empty || result == "-1" || result == "0" ? string.Empty : result;
            }
            set => this.ChangePlotPriorityNumber(value);
        }
        #endregion

        #region Fiducial

        /// <summary>
        /// The selector is shown when at least one entity passes EntityCanBeFiducial.
        /// </summary>
        public Visibility FiducialVisibility => this.GetVisibility(this.Entities.Any(FiducialLayer.EntityCanBeFiducial));

        /// <summary>
        /// Entities that fail EntityCanBeFiducial are left out of both lists, so they stay
        /// unchanged. The report type follows the requested state.
        /// </summary>
        private void SetFiducial(bool isFiducial)
        {
            var sourceEntities = new List<Entity>();
            var targetEntities = new List<Entity>();
            foreach (var entity in this.Entities)
            {
                if (FiducialLayer.EntityCanBeFiducial(entity))
                {
                    sourceEntities.Add(entity);
                    targetEntities.Add(FiducialLayer.SetEntityAsFiducial(entity, isFiducial, false));
                }
            }

            if (!targetEntities.Any())
            {
                return;
            }

            var operationReport = !isFiducial
                ? (OperationReport)new Features.ClearEntityAsFiducialReport(sourceEntities, targetEntities)
                : new Features.SetEntityAsFiducialReport(sourceEntities, targetEntities, false);

            this.Editor.ReplaceEntities(sourceEntities.AsReadOnly(), targetEntities.AsReadOnly(), operationReport, false, true);
        }

        /// <summary>
        /// The combo source holds two options, No and then Yes.
        /// </summary>
        public IEnumerable<FiducialOption> FiducialOptions
        {
            get
            {
                yield return FiducialOption.No;
                yield return FiducialOption.Yes;
            }
        }

        public FiducialOption? SelectedFiducialOption
        {
            get
            {
                var helper = new FiducialOptionHelper(this.Entities);
                return helper.Option;
            }
            set
            {
                // A null selection, such as a cleared combo box, leaves the entities unchanged.
                if (value == null)
                {
                    return;
                }

                switch (value.Value)
                {
                    case FiducialOption.No:
                        this.SetFiducial(false);
                        break;
                    case FiducialOption.Yes:
                        this.SetFiducial(true);
                        break;
                    default:
                        // Any enum value other than No or Yes throws.
                        throw new ArgumentOutOfRangeException(nameof(value), value, null);
                }
            }
        }

        #endregion
    }
}
