/*
 * View model for several continuous entities (outlines) edited together as one seam, exposing a
 * shared width, plotting tool, start and end style, presets and two seam commands. The getters
 * combine values across Entities and fall back to null or Resources.None when the outlines
 * disagree. The setters build one replacement entity per outline and pass the old list, the new
 * list and an operation report to Editor.ReplaceEntities. The constructor subscribes to the
 * settings source's length-unit event and Cleanup unsubscribes, so Cleanup must run when the
 * object is discarded.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Actions;
using Quaneren.Presentation.Core.Controls;
using Quaneren.Presentation.Core.Converters;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Features;
using Quaneren.Presentation.Pattern.Properties;
using GalaSoft.MvvmLight.CommandWpf;

#endregion

namespace Quaneren.Presentation.Pattern.Elements.Shared
{
    [Obfuscation(Exclude = true)]
    public class ConsolidatedSeamProperties : ObservableObject, IContentFocusable
    {
        #region Fields

        private bool _isPresetPopupOpen;
        private RelayCommand _convertToElementsCommand;
        private RelayCommand _removeCommand;

        #endregion

        #region Constructors

        /// <summary>
        /// Both arguments are required, and entities must also be non-empty: building the presets
        /// calls Entities.First() and the style getters read Entities[0], and both throw on an
        /// empty list.
        /// </summary>
        public ConsolidatedSeamProperties(IPatternEditor editor, List<ContinuousEntity> entities)
        {
            Editor = editor ?? throw new ArgumentNullException(nameof(editor));
            // Removed again in Cleanup; while subscribed, the settings source keeps this object
            // reachable.
            Editor.EditingSource.SettingsSource.LengthUnitsChanged += SettingsSource_LengthUnitsChanged;

            // AsReadOnly wraps the caller's list without copying it, so Entities reflects later
            // changes to that list.
            var items = entities?.AsReadOnly();

            if (items == null)
            {
                throw new ArgumentNullException(nameof(entities));
            }

            Entities = items;

            // Each editing-source preset is rebuilt as a SeamPreset on the first outline's layer,
            // with no active-preset callback and ApplyPreset as its apply action, and it keeps the
            // source preset's selected tool.
            SeamPresets = Editor.EditingSource.SeamPresets
                .Select(p => new SeamPreset(
                    p.Name,
                    p.Width,
                    Editor.EditingSource.ToolMap,
                    Entities.First().Layer,
                    Editor.EditingSource.SettingsSource,
                    changeActivePresetAction: null,
                    applyAction: ApplyPreset)
                {
                    SelectedTool = p.SelectedTool
                })
                .ToList()
                .AsReadOnly();

            // Only tools whose process type is in SeamProcessTypes are offered; ToList takes a
            // snapshot, so later ToolCollection changes are not seen.
            AvailableTools = Editor.EditingSource.SettingsSource
                .ToolCollection
                .Where(
                    t => ProcessTypeUtilities.SeamProcessTypes.Any(pt => pt == t.ProcessType)
                )
                .ToList()
                .AsReadOnly();
        }

        #endregion

        #region Event Handlers

        private void SettingsSource_LengthUnitsChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Detaches the unit-change handler that the constructor attached.
        /// </summary>
        public override void Cleanup()
        {
            Editor.EditingSource.SettingsSource.LengthUnitsChanged -= SettingsSource_LengthUnitsChanged;
        }

        #endregion

        #region Properties

        #region IEditorNotification implementation

        public IPatternEditor Editor { get; }

        #endregion

        #region IPresentationSettingsSource Members

        public IPresentationSettingsSource SettingsSource => Editor.EditingSource.SettingsSource;

        #endregion

        #region IContentFocusable

        public event EventHandler FocusRequested;

        public void Focus()
        {
            FocusRequested?.Invoke(this, EventArgs.Empty);
        }

        public void Focus(object state)
        {
            FocusRequested?.Invoke(this, new FocusTargetEventArgs(state));
        }

        #endregion

        #region Multi Entity Properties

        public ReadOnlyCollection<ContinuousEntity> Entities { get; }

        public LengthConverter LengthConverter => Editor.EditingSource.SettingsSource.LengthConverter;

        #region Seam Properties

        #region Width Property

        /// <summary>
        /// Parses with the invariant culture; text that does not parse is dropped without any
        /// notification.
        /// </summary>
        private void SetWidth(string width)
        {
            if (!DoubleExtensions.TryParse(width, NumberFormatInfo.InvariantInfo, out var newWidth))
            {
                return;
            }

            // The two parsed values are compared before unit conversion: with Width "1.000", the
            // input "1.0004" differs by 0.0004, so the binding is only refreshed and no edit is
            // made.
            if (DoubleExtensions.TryParse(Width, NumberFormatInfo.InvariantInfo, out var currentWidth)
                && Math.Abs(currentWidth - newWidth) < 0.001)
            {
                this.RaisePropertyChanged(() => Width);
                return;
            }

            // From here on newWidth is in native units, so the negativity test and the stored seam
            // both use native values.
            newWidth = LengthUnitsConverter.CurrentConverter.ToNative(newWidth);

            // A negative width refreshes the binding back to the current value; zero is accepted.
            if (newWidth < 0)
            {
                this.RaisePropertyChanged(() => Width);
                return;
            }

            var newEntities = new List<Entity>();

            foreach (var entity in Entities)
            {
                // An outline without a seam gets a new one on its own layer, with styles from
                // SeamProperties.GetSeamStyles; an existing seam keeps its layer and styles and
                // changes only its width.
                var (startStyle, endStyle) = SeamProperties.GetSeamStyles(Editor, entity);

                var seam = entity.HasSeam
                    ? entity.Seam.WithWidth(newWidth)
                    : new Seam(entity.Layer, newWidth, startStyle, endStyle);

                newEntities.Add(entity.With(Editor.EditingSource.ReferenceLayer, seam));
            }

            // All outlines are replaced in a single ReplaceEntities call, with a report that
            // carries the old entities, the new entities and the native width.
            Editor.ReplaceEntities(
                Entities.Cast<Entity>().ToList().AsReadOnly(),
                newEntities.AsReadOnly(),
                new ChangeSeamWidthReport(Entities, newEntities, newWidth));
        }

        public string Width
        {
            // The getter supplies only a selector that reads Seam.Width;
            // ConsolidationHelper.GetLength turns it into the text shown for all Entities.
            get => ConsolidationHelper.GetLength(Entities, entity => entity.Seam.Width);
            set => SetWidth(value);
        }

        #endregion

        #region SeamPresets

        public ReadOnlyCollection<SeamPreset> SeamPresets { get; }

        /// <summary>
        /// Closes the popup, then formats the width with the invariant culture so that SetWidth's
        /// invariant parse reads it back: 0.5 becomes "0.5", never "0,5". From there it passes the
        /// same tolerance, conversion and sign checks as typed input.
        /// </summary>
        private void ApplyPreset(SeamPreset preset)
        {
            IsPresetPopupOpen = false;
            SetWidth(preset.Width.ToString(CultureInfo.InvariantCulture));
        }

        #endregion

        #region IsPresetPopupOpen

        public bool IsPresetPopupOpen
        {
            get => _isPresetPopupOpen;
            set => Set(() => IsPresetPopupOpen, ref _isPresetPopupOpen, value);
        }

        #endregion

        #region SelectedTool Property

        public ReadOnlyCollection<Tool> AvailableTools { get; }

        /// <summary>
        /// Returns null unless every outline has a seam. The second test only changes the result
        /// for an empty list, where both counts are zero and All returns true.
        /// </summary>
        private Tool GetTool()
        {
            if (Entities.Count(e => e.HasSeam) != Entities.Count ||
                Entities.All(e => !e.HasSeam))
            {
                return null;
            }

            // Layers missing from ToolMap map to null. Two seams whose layers map to the same tool
            // leave one distinct entry, and that tool is returned; two different tools, or one
            // mapped and one unmapped layer, leave two entries and give null.
            var tools = Entities
                .Select(e => Editor.EditingSource.ToolMap.TryGetValue(e.Seam.Layer, out var tool) ? tool : null)
                .Distinct()
                .ToList();

            return tools.Count != 1 || tools[0] == null ? null : tools[0];
        }

        /// <summary>
        /// A null tool, or a tool that ToolMap cannot map to a layer, leaves the outlines
        /// unchanged; existing seams move to the tool's layer and keep their width and styles.
        /// </summary>
        private void SetTool(Tool tool)
        {
            if (tool is null)
            {
                return;
            }

            var layer = Editor.EditingSource.ToolMap.GetLayer(tool);

            if (layer == null)
            {
                return;
            }

            var newEntities = new List<Entity>();

            foreach (var entity in Entities)
            {
                // Outlines without a seam get one with width 0.25 in native units and Extend at
                // both ends.
                var seam =
                    entity.HasSeam
                        ? entity.Seam.WithLayer(layer)
                        : new Seam(layer, 0.25, SeamStyle.Extend, SeamStyle.Extend);

                newEntities.Add(entity.With(Editor.EditingSource.ReferenceLayer, seam));
            }

            Editor.ReplaceEntities(
                Entities.Cast<Entity>().ToList().AsReadOnly(),
                newEntities.AsReadOnly(),
                new ChangeSeamPlottingToolReport(Entities, newEntities, tool));
        }

        public Tool SelectedTool
        {
            get => GetTool();
            set => SetTool(value);
        }

        #endregion

        #region SelectedStartSytle Property

        /// <summary>
        /// Shows the start style's enum description only when all outlines share it; a mix of
        /// styles or any outline without a seam shows Resources.None.
        /// </summary>
        public string SelectedStartStyle
        {
            get
            {
                // The first outline must have a seam before Entities[0].Seam is read; the rest must
                // each have a seam with the same style.
                if (Entities[0].HasSeam &&
                    Entities.Skip(1).All(e => e.HasSeam && e.Seam.StartStyle == Entities[0].Seam.StartStyle))
                {
                    return EnumDescriptionConverter.GetEnumDescription(Entities[0].Seam.StartStyle);
                }

                return Resources.None;
            }
        }

        #endregion

        #region SelectedEndStyle Property

        public string SelectedEndStyle
        {
            get
            {
                // Same rule as SelectedStartStyle, applied to EndStyle.
                if (Entities[0].HasSeam &&
                    Entities.Skip(1).All(e => e.HasSeam && e.Seam.EndStyle == Entities[0].Seam.EndStyle))
                {
                    return EnumDescriptionConverter.GetEnumDescription(Entities[0].Seam.EndStyle);
                }

                return Resources.None;
            }
        }

        #endregion

        #region ConvertToElementsCommand

        private void ConvertToElements()
        {
            Editor.GetFeature<ConvertSeamToEntities>().Execute();
        }

        /// <summary>
        /// Both commands are enabled while at least one outline has a seam, and each delegates its
        /// work to an editor feature fetched through GetFeature.
        /// </summary>
        private bool CanConvertToElements()
        {
            return Entities.Any(e => e.HasSeam);
        }

        public RelayCommand ConvertToElementsCommand =>
            _convertToElementsCommand ??
            (_convertToElementsCommand = new RelayCommand(ConvertToElements, CanConvertToElements));

        #endregion

        #region RemoveSeamCommand

        private void Remove()
        {
            Editor.GetFeature<RemoveSeamFromEntities>().Execute();
        }

        private bool CanRemove()
        {
            return Entities.Any(e => e.HasSeam);
        }

        public RelayCommand RemoveCommand =>
            _removeCommand ?? (_removeCommand = new RelayCommand(Remove, CanRemove));

        #endregion

        #endregion

        #endregion

        #endregion
    }
}
