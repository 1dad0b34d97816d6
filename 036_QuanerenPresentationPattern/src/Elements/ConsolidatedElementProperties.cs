/*
 * Builds one view model for editing the properties of several selected layout entities at once.
 * The constructor does all the work. It narrows the plotting tools to those whose process type
 * every selected entity supports, and it picks the shared tool when all entities map to one. When
 * any entity is continuous, it creates notch, anchor and seam sub-models whose headers and
 * expansion state come from static helpers. Afterwards most members are fixed snapshots; only the
 * three expansion flags raise change notifications, and Cleanup forwards to the geometry, seam and
 * attribute sub-models before the base.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Extensions;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Pattern.Elements.Shared;
using Quaneren.Presentation.Pattern.Properties;
using GalaSoft.MvvmLight.Command;

namespace Quaneren.Presentation.Pattern.Elements
{
    /// <summary>
    /// View model for the consolidated layout element properties.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class ConsolidatedElementProperties : ObservableObject, IServiceProvider, IContextWithBindImage, IViewScrollable, IContentFocusable
    {
        /// <summary>
        /// Tool that every entity's layer maps to, or null when the layers map to different tools;
        /// set once in the constructor.
        /// </summary>
        private readonly Tool _selectedPlottingTool;

        /// <summary>
        /// Created lazily on the first read of KeyDownCommand and reused afterwards.
        /// </summary>
        private RelayCommand<KeyEventArgs> _keyDownCommand;
        /// <summary>
        /// Backing fields for the expansion flags, seeded from the header helpers in the
        /// constructor.
        /// </summary>
        private bool _notchesPropertiesExpanded;
        private bool _anchorsPropertiesExpanded;
        private bool _seamPropertiesExpanded;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConsolidatedElementProperties" /> class.
        /// </summary>
        /// <param name="editor">The pattern editor.</param>
        /// <param name="entities">The collection of element associated with these properties.</param>
        public ConsolidatedElementProperties(IPatternEditor editor, List<Entity> entities)
        {
            Editor = editor ?? throw new ArgumentNullException("editor");
            // AsReadOnly wraps the caller's list rather than copying it, so later changes to that
            // list show through Entities.
            Entities = entities?.AsReadOnly() ?? throw new ArgumentNullException("entities");

            // Here the hard coded limitation exist that consolidated layout properties can only be edited if exactly one type of plotting tool
            // is applicable for the currently selected layout elements.
            var processTypes = ProcessTypeUtilities.AllProcessTypes.Except(new[] { ProcessType.Mark }).ToList();
            // Pairs each entity's supported process types with every candidate type and keeps the
            // candidates that entity lacks. For example, if entity A supports {P, Q} and B
            // supports {P}, B yields Q, so only P survives the removal below.
            var applicableProcessTypes = entities.Select(entity => ProcessTypeUtilities.GetProcessTypesByEntityType(entity.GetType()).ToList())
                .SelectMany(types => processTypes.ToList(), (types, type) => new { types, type })
                .Where(a => !a.types.Contains(a.type))
                .Select(a => a.type)
                .Distinct();
            // Removing every type that some entity lacks leaves the types shared by all entities;
            // with an empty selection nothing is removed.
            foreach (var type in applicableProcessTypes)
            {
                processTypes.Remove(type);
            }

            // Only tools whose process type survived are offered, sorted by name, with Mark tools
            // excluded.
            AvailablePlottingTools = editor.EditingSource.SettingsSource.ToolCollection
                .Where(t => processTypes.Contains(t.ProcessType) && t.ProcessType != ProcessType.Mark)
                .OrderBy(t => t.Name).ToList()
                .AsReadOnly();

            // Looks up each entity's tool by its layer; Distinct collapses the results, so a count
            // of one means the whole selection uses the same tool.
            var entityTools = entities.Select(e => Editor.EditingSource.ToolMap[e.Layer])
                .Distinct()
                .ToList();
            _selectedPlottingTool = entityTools.Count == 1 ? entityTools[0] : null;

            var entityContinuousEntities = entities
                .OfType<ContinuousEntity>()
                .ToList();
            // Without continuous entities the notch, anchor and seam sub-models and headers stay
            // null and their sections are hidden.
            if (!entityContinuousEntities.Any())
            {
                NotchesPropertiesVisibility = Visibility.Collapsed;
                AnchorsPropertiesVisibility = Visibility.Collapsed;
                SeamPropertiesVisibility = Visibility.Collapsed;
            }
            else
            {
                // Item1 is the header text; Item2 says whether the section has content and drives
                // both its expansion and its visibility.
                var notchesPropertiesHeader = GetNotchesPropertiesHeader(entityContinuousEntities);
                NotchesProperties = new ConsolidatedNotchesProperties(editor, entityContinuousEntities);
                NotchesPropertiesHeader = notchesPropertiesHeader.Item1;
                NotchesPropertiesExpanded = notchesPropertiesHeader.Item2;
                NotchesPropertiesVisibility = notchesPropertiesHeader.Item2 ? Visibility.Visible : Visibility.Collapsed;

                var anchorsPropertiesHeader = GetAnchorsPropertiesHeader(entityContinuousEntities);
                AnchorsProperties = new ConsolidatedAnchorsProperties(editor, entityContinuousEntities);
                AnchorsPropertiesHeader = anchorsPropertiesHeader.Item1;
                AnchorsPropertiesExpanded = anchorsPropertiesHeader.Item2;
                AnchorsPropertiesVisibility = anchorsPropertiesHeader.Item2 ? Visibility.Visible : Visibility.Collapsed;

                var seamPropertiesHeader = GetSeamPropertiesHeader(entityContinuousEntities);
                SeamProperties = new ConsolidatedSeamProperties(editor, entityContinuousEntities);
                SeamPropertiesHeader = seamPropertiesHeader.Item1;
                SeamPropertiesExpanded = seamPropertiesHeader.Item2;
                // Unlike notches and anchors, the seam section is shown even when no entity has a
                // seam, with the "none" header and collapsed.
                SeamPropertiesVisibility = Visibility.Visible;
            }

            // Attribute properties are built for every selected entity, continuous or not.
            Attributes = new ConsolidatedAttributeProperties(editor, entities);
        }

        /// <summary>
        /// Returns the header and expanded for the notches property list.
        /// </summary>
        /// <param name="entities">The list of currently active layout entities.</param>
        /// <returns>The tuple of the notch header and whether the notches property list should be expanded.</returns>
        private static (string, bool) GetNotchesPropertiesHeader(List<ContinuousEntity> entities)
        {
            // If no entity has notches, the section gets an empty header and is hidden.
            if (entities.Where(e => e.HasNotches()).ToList().Count == 0)
            {
                return (string.Empty, false);
            }
            // Counts Notch dynamic entities across the selection; two entities with 2 and 3
            // notches give 5, formatted into the resource text.
            var notchCount = entities.Sum(e => e.DynamicEntities.Count(de => de is Quaneren.Core.Entities.Notches.Notch));
            var notchesPropertiesHeader = string.Format(Resources.NotchesWithCount, notchCount);
            return (notchesPropertiesHeader, true);
        }

        /// <summary>
        /// Returns the anchor count (zero if not set) for the specified entity.
        /// </summary>
        /// <param name="entity">The entity for which to return the anchor count.</param>
        /// <returns>The anchor count.</returns>
        private static int GetAnchorCount(ContinuousEntity entity)
        {
            // Only the first Anchor among the dynamic entities is read; its Count is taken as the
            // entity's anchor count.
            var anchor = entity.DynamicEntities.FirstOrDefault(e => e is Quaneren.Core.Entities.Anchors.Anchor) as Quaneren.Core.Entities.Anchors.Anchor;
            if (anchor == null)
            {
                return 0;
            }
            return anchor.Count;
        }

        /// <summary>
        /// Returns the header and expanded for the anchors property list.
        /// </summary>
        /// <param name="entities">The list of currently active layout entities.</param>
        /// <returns>The tuple of the anchor header and whether the anchor property list should be expanded.</returns>
        private static (string, bool) GetAnchorsPropertiesHeader(List<ContinuousEntity> entities)
        {
            if (entities.Where(e => e.HasAnchors()).ToList().Count == 0)
            {
                return (string.Empty, false);
            }
            // Sums the per-entity counts, so entities without an Anchor add 0; for example, 4 + 0
            // + 2 gives 6.
            var anchorCount = entities.Sum(GetAnchorCount);
            var anchorsPropertiesHeader = string.Format(Resources.AnchorsWithCount, anchorCount);
            return (anchorsPropertiesHeader, true);
        }

        /// <summary>
        /// Seams match when they share a layer id and both styles and their widths differ by less
        /// than 0.001, so widths 1.0 and 1.0005 count as equal.
        /// </summary>
        private static bool CompareSeams(Seam seam1, Seam seam2)
        {
            return seam1.Layer.Id == seam2.Layer.Id
                && Math.Abs(seam1.Width - seam2.Width) < 0.001
                && seam1.StartStyle == seam2.StartStyle
                && seam1.EndStyle == seam2.EndStyle;
        }

        /// <summary>
        /// Returns the header and expanded for the edit seam property list.
        /// </summary>
        /// <param name="entities">The list of currently active layout entities.</param>
        /// <returns>The tuple of the edit seam header and whether the seam property list should be expanded.</returns>
        private (string, bool) GetSeamPropertiesHeader(List<ContinuousEntity> entities)
        {
            // Only entities that report a seam take part in the comparison.
            var seamContinuousEntities = entities
                .Where(e => e.HasSeam).ToList();
            if (seamContinuousEntities.Count == 0)
            {
                return (Resources.SeamNone, false);
            }
            var seams = seamContinuousEntities.Select(e => e.Seam).ToList();
            // When some entities have a seam and others do not, the header is "mixed" but the
            // section still expands.
            if (seams.Count != entities.Count)
            {
                return (Resources.SeamMixed, true);
            }
            var firstSeam = seams[0];
            // Each seam is compared with the first one only, so a single seam always produces the
            // plain seam header.
            if (seams.Skip(1).Any(s => !CompareSeams(firstSeam, s)))
            {
                return (Resources.SeamMixed, true);
            }
            return (Resources.Seam, true);
        }

        /// <summary>
        /// Cleans up the command object and any other resources used.
        /// </summary>
        public override void Cleanup()
        {
            // Sub-models may be null, as Geometry is in this class, hence the null-conditional
            // calls.
            Geometry?.Cleanup();
            SeamProperties?.Cleanup();
            Attributes?.Cleanup();
            base.Cleanup();
        }

        #region IServiceProvider

        /// <summary>
        /// Returns null for every requested service type.
        /// </summary>
        public object GetService(Type serviceType)
        {
            return null;
        }

        #endregion

        #region IContext

        public virtual string Header => Resources.ElementProperties;

        public IPatternEditor Editor { get; }

        public ReadOnlyCollection<Entity> Entities { get; }

        public ReadOnlyCollection<Tool> AvailablePlottingTools { get; }

        public Tool SelectedPlottingTool
        {
            get => _selectedPlottingTool;
            set
            {
                // Resolves the chosen tool to its reference in the tool collection and asks the
                // editing source to assign it. The getter keeps returning the value computed at
                // construction, and no change notification is raised here.
                var toolReference = Editor.EditingSource.SettingsSource.ToolCollection.GetToolReference(value);
                Editor.EditingSource.AssignPlottingTool(toolReference);
            }
        }

        #endregion

        #region IContextWithBindImage

        public virtual string ImageName => "Editor";

        public virtual int ImageWidth => 32;

        public virtual int ImageHeight => 32;

        #endregion

        #region IContentFocusable

        /// <summary>
        /// Focus goes to Geometry, which is null in this class, so nothing happens unless a
        /// subclass supplies a geometry.
        /// </summary>
        public virtual void Focus()
        {
            Geometry?.Focus();
        }

        public void Focus(object state)
        {
            Geometry?.Focus(state);
        }

        public event EventHandler FocusRequested;

        #endregion

        #region Commands

        /// <summary>
        /// Only Escape is handled: focus returns to the editor view if there is one, then the whole
        /// selection is cleared. Other keys are ignored.
        /// </summary>
        private void KeyDown(KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Escape:
                    Editor.View?.Focus();
                    Editor.DeselectAllEntities();
                    break;
            }
        }

        /// <summary>
        /// The command passes the bound key event arguments straight to KeyDown.
        /// </summary>
        public RelayCommand<KeyEventArgs> KeyDownCommand => _keyDownCommand ?? (_keyDownCommand = new RelayCommand<KeyEventArgs>(KeyDown));

        #endregion

        public virtual bool IsEnabled => true;

        public bool IsScrollingEnabled => true;

        /// <summary>
        /// Gets the geometry of the selected element.
        /// </summary>
        public virtual ConsolidatedElementGeometry Geometry => null;

        #region Notches Properties

        public ConsolidatedNotchesProperties NotchesProperties { get; }

        public string NotchesPropertiesHeader { get; }

        /// <summary>
        /// Set raises property-changed only when the value actually changes, so the UI can toggle
        /// the section.
        /// </summary>
        public bool NotchesPropertiesExpanded
        {
            get => _notchesPropertiesExpanded;
            set => Set(() => NotchesPropertiesExpanded, ref _notchesPropertiesExpanded, value);
        }

        /// <summary>
        /// Fixed at construction; it does not follow later changes to the notches.
        /// </summary>
        public Visibility NotchesPropertiesVisibility { get; }

        #endregion

        #region Anchors Properties

        public ConsolidatedAnchorsProperties AnchorsProperties { get; }

        public string AnchorsPropertiesHeader { get; }

        public bool AnchorsPropertiesExpanded
        {
            get => _anchorsPropertiesExpanded;
            set => Set(() => AnchorsPropertiesExpanded, ref _anchorsPropertiesExpanded, value);
        }

        /// <summary>
        /// Hidden when no continuous entity has anchors, as decided in the constructor.
        /// </summary>
        public Visibility AnchorsPropertiesVisibility { get; }

        #endregion

        #region Edit Seam

        public ConsolidatedSeamProperties SeamProperties { get; }

        public string SeamPropertiesHeader { get; }

        public bool SeamPropertiesExpanded
        {
            get => _seamPropertiesExpanded;
            set => Set(() => SeamPropertiesExpanded, ref _seamPropertiesExpanded, value);
        }

        /// <summary>
        /// Collapsed only when the selection holds no continuous entity.
        /// </summary>
        public Visibility SeamPropertiesVisibility { get; }

        #endregion

        #region Attributes

        /// <summary>
        /// Never null after construction, unlike the notch, anchor and seam sub-models.
        /// </summary>
        public ConsolidatedAttributeProperties Attributes { get; }

        #endregion
    }
}
