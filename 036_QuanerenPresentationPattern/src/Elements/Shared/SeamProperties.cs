using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Actions;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Features;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Data;

namespace Quaneren.Presentation.Pattern.Elements.Shared
{
	/// <summary>
	/// Represents properties of a continuous entity seam, to be used by a seam properties view.
	/// </summary>
	[Obfuscation(Exclude = true)]
	public class SeamProperties : ObservableObject, IContentFocusable
	{
		private double _width;
		private bool _isPresetPopupOpen;
		private ICollectionView _availableTools;
		private Tool _selectedTool;

		/// <summary>
		/// Initializes a new instance of the <see cref="SeamProperties"/> class.
		/// </summary>
		/// <param name="editor">An <see cref="IPatternEditor"/> editing the owner entity.</param>
		/// <param name="entity">A <see cref="ContinuousEntity"/> owner entity.</param>
		/// <exception cref="ArgumentNullException"><paramref name="editor"/> is <c>null</c>. -or- <paramref name="entity"/> is <c>null</c>.</exception>
		public SeamProperties(IPatternEditor editor, Entity entity)
		{
			// Null checks run before the settings subscription, so a null editor throws before any
			// handler is attached; Cleanup must run to detach it.
			Editor = editor ?? throw new ArgumentNullException(nameof(editor));
			editor.EditingSource.SettingsSource.LengthUnitsChanged += SettingsSource_LengthUnitsChanged;
			// A non-null entity that is not a ContinuousEntity also throws ArgumentNullException,
			// because the failed cast yields null.
			Entity = entity as ContinuousEntity ?? throw new ArgumentNullException(nameof(entity));
			_width = Entity.Seam.Width;
			// Without a tool map the selected tool stays null; a seam layer missing from the map
			// falls back to the tool of the map's reference layer.
			if (Editor.EditingSource.ToolMap != null)
				_selectedTool = Editor.EditingSource.ToolMap.TryGetValue(Entity.Seam.Layer, out Tool tool) ? tool : Editor.EditingSource.ToolMap[Editor.EditingSource.ToolMap.ReferenceLayer];
			// Each preset is copied with this entity's layer and calls ApplyPreset, so choosing
			// one edits this seam rather than the shared preset list.
			SeamPresets = Editor.EditingSource.SeamPresets.Select(p => new SeamPreset(p.Name, p.Width, Editor.EditingSource.ToolMap, Entity.Layer, Editor.EditingSource.SettingsSource, null, ApplyPreset) { SelectedTool = p.SelectedTool }).ToList().AsReadOnly();
		}
		private void SettingsSource_LengthUnitsChanged(object sender, EventArgs e)
		{
			// RaisePropertyChanged with no name raises for the caller name, so bindings to the
			// handler's name are refreshed after a unit change.
			RaisePropertyChanged();
		}
		/// <inheritdoc/>
		public override void Cleanup()
		{
			Editor.EditingSource.SettingsSource.LengthUnitsChanged -= SettingsSource_LengthUnitsChanged;
		}

		/// <summary>
		/// Gets the <see cref="IPatternEditor"/> that is editing the named entity.
		/// </summary>
		/// <value>The <see cref="IPatternEditor"/> that is editing the named entity.</value>
		public IPatternEditor Editor { get; }
		/// <summary>
		/// Gets the <see cref="IPresentationSettingsSource"/> that contains settings for the named entity.
		/// </summary>
		/// <value>The <see cref="IPresentationSettingsSource"/> that contains settings for the named entity.</value>
		public IPresentationSettingsSource SettingsSource => Editor.EditingSource.SettingsSource;
		/// <summary>
		/// Gets the <see cref="ContinuousEntity"/> that is being edited.
		/// </summary>
		/// <value>The <see cref="ContinuousEntity"/> that is being edited.</value>
		public ContinuousEntity Entity { get; private set; }
		/// <summary>
		/// Gets a <see cref="Core.LengthConverter"/>.
		/// </summary>
		/// <value>A <see cref="Core.LengthConverter"/>.</value>
		public LengthConverter LengthConverter => Editor.EditingSource.SettingsSource.LengthConverter;
		/// <summary>
		/// Gets the number of length units in acceptance of floating-point error.
		/// </summary>
		/// <value>The number of length units in acceptance of floating-point error.</value>
		/// <seealso cref="SettingsSource.NativeLengthUnitsTolerance"/>
		public double LengthUnitsTolerance => Editor.EditingSource.SettingsSource.NativeLengthUnitsTolerance;

		/// <inheritdoc/>
		public event EventHandler FocusRequested;

		/// <inheritdoc/>
		public void Focus()
		{
			FocusRequested?.Invoke(this, EventArgs.Empty);
		}

		/// <inheritdoc/>
		public void Focus(object state)
		{
			FocusRequested?.Invoke(this, new FocusTargetEventArgs(state));
		}

		/// <summary>
		/// Changes the seam attributes to match the properties of the entity argument.
		/// </summary>
		/// <param name="entity">The <see cref="ContinuousEntity"/> with seam attributes to retrieve.</param>
		public void Refresh(Entity entity)
		{
			// The cast throws InvalidCastException for a non-continuous entity, unlike the
			// constructor's null check.
			Entity = (ContinuousEntity)entity;
			// Set writes the field directly, so refreshing does not call ChangeWidth and adds no
			// undo step.
			Set(() => Width, ref _width, Entity.Seam.Width);
			RaisePropertyChanged(() => StartStyle);
			RaisePropertyChanged(() => EndStyle);
			if (Editor.EditingSource.ToolMap != null)
				Set(() => SelectedTool, ref _selectedTool, Editor.EditingSource.ToolMap.TryGetValue(Entity.Seam.Layer, out Tool tool) ? tool : Editor.EditingSource.ToolMap[Editor.EditingSource.ToolMap.ReferenceLayer]);
		}

		/// <summary>
		/// Gets the two possible seam styles of the specified continuous entity within the context of its group.
		/// </summary>
		/// <param name="editor">The <see cref="IPatternEditor"/> that owns <paramref name="entity"/>.</param>
		/// <param name="entity">The <see cref="ContinuousEntity"/> with the seam appearances to retrieve.</param>
		/// <returns>The styles of the seam of <paramref name="entity"/> within the typical context of its group.</returns>
		public static (SeamStyle Start, SeamStyle End) GetSeamStyles(IPatternEditor editor, ContinuousEntity entity)
		{
			// With no group result both styles are the SeamStyle defaults, not the editor's
			// configured style.
			if (editor.EntityGroupResult == null)
				return (default(SeamStyle), default(SeamStyle));
			SeamStyle startStyle = editor.EditingSource.SettingsSource.PatternEditorSettings.SeamStyle;
			SeamStyle endStyle = startStyle;
			// Only the first path that holds the entity counts; a perimeter match below overrides
			// it.
			foreach (var g in editor.EntityGroupResult.PathsResult)
			{
				if (!g.Contains(entity))
					continue;
				var sibling = g.FirstOrDefault(e => e.HasSeam);
				if (sibling == null) break;
				startStyle = sibling.Seam.StartStyle;
				endStyle = sibling.Seam.EndStyle;
				break;
			}
			if (editor.EntityGroupResult.Perimeter.Contains(entity))
			{
				var sibling = editor.EntityGroupResult.Perimeter.FirstOrDefault(e => e.HasSeam);
				if (sibling != null)
				{
					startStyle = sibling.Seam.StartStyle;
					endStyle = sibling.Seam.EndStyle;
				}
			}
			return (startStyle, endStyle);
		}

		private void ChangeWidth(double width, Layer layer = null)
		{
			var styles = GetSeamStyles(Editor, Entity);
			// An existing seam keeps its layer and styles unless a layer is given; a new seam
			// takes the styles of a seamed sibling.
			var newSeam = Entity.HasSeam
				? Entity.Seam.WithWidth(width)
				: new Seam(layer ?? Entity.Layer, width, styles.Start, styles.End);
			if (Entity.HasSeam && layer != null)
				newSeam = newSeam.WithLayer(layer);
			// An entity gaining its first seam is moved onto the reference layer; one that already
			// has a seam keeps its layer.
			var entity = Entity.With(
				Entity.HasSeam ? Entity.Layer : Editor.EditingSource.ReferenceLayer,
				newSeam);
			var report = new ChangeSeamWidthReport(entity, width);
			// Each width change is one ReplaceEntity call carrying its own report, giving one undo
			// step per change.
			Editor.ReplaceEntity(Entity, entity, report, true);
		}

		/// <summary>
		/// Gets the width of the seam.
		/// </summary>
		/// <value>The width of the seam in length units.</value>
		public double Width
		{
			get
			{
				return _width;
			}
			set
			{
				// Negative values and changes smaller than the tolerance are rejected; with a
				// tolerance of 0.001, going from 0.25 to 0.2505 does nothing.
				if (value < 0 || Math.Abs(_width - value) < LengthUnitsTolerance) //Must be positive
				{
					// Raising the event without storing makes the bound control show the stored
					// width again.
					RaisePropertyChanged(() => Width); //Resets an invalid input.
					return;
				}
				Set(() => Width, ref _width, value);
				ChangeWidth(_width);
			}
		}

		/// <summary>
		/// Gets the presets for editing the width of the seam.
		/// </summary>
		/// <value>The presets for editing the width of the seam.</value>
		public ReadOnlyCollection<SeamPreset> SeamPresets { get; }

		private void ApplyPreset(SeamPreset preset)
		{
			// A preset with no tool leaves the layer null, so ChangeWidth keeps the current seam
			// layer.
			var layer = preset.SelectedTool != null ? Editor.EditingSource.ToolMap.GetLayer(preset.SelectedTool) : null;
			// The popup is closed before the entity is replaced, so it shuts even when the width
			// is unchanged.
			IsPresetPopupOpen = false;
			ChangeWidth(preset.Width, layer);
		}

		/// <summary>
		/// Gets or sets a value whether the preset popup is open.
		/// </summary>
		/// <value><c>true</c> if the preset popup is open; otherwise, <c>false</c>.</value>
		public bool IsPresetPopupOpen
		{
			get
			{
				return _isPresetPopupOpen;
			}
			set
			{
				Set(() => IsPresetPopupOpen, ref _isPresetPopupOpen, value);
			}
		}

		/// <summary>
		/// Gets the display style of the seam's start.
		/// </summary>
		/// <value>The <see cref="SeamStyle"/> of the seam's start.</value>
		public SeamStyle StartStyle => Entity.Seam.StartStyle;

		/// <summary>
		/// Gets the display style of the seam's end.
		/// </summary>
		/// <value>The <see cref="SeamStyle"/> of the seam's end.</value>
		public SeamStyle EndStyle => Entity.Seam.EndStyle;

		private ICollectionView GetAvailableToolsView()
		{
			// A fresh CollectionViewSource keeps this filter from changing the default view of the
			// shared tool collection.
			var cvs = new CollectionViewSource() { Source = Editor.EditingSource.SettingsSource.ToolCollection };
			var view = cvs.View;
			view.Filter = (i) =>
			{
				Tool tool = (Tool)i;
				return ProcessTypeUtilities.SeamProcessTypes.Contains(tool.ProcessType); //Only seam plotting tools are valid.
			};
			return view;
		}

		/// <summary>
		/// Gets a view of the plotting tools that can plot seams.
		/// </summary>
		/// <value>A view of the plotting tools that can plot seams.</value>
		public ICollectionView AvailableTools => _availableTools ?? (_availableTools = GetAvailableToolsView());

		private void ChangeTool(Layer layer)
		{
			var e = Entity;
			Seam seam;
			if (Entity.HasSeam)
				seam = Entity.Seam.WithLayer(layer);
			else
				seam = new Seam(layer, 0.25, default(SeamStyle), default(SeamStyle));
			// As in ChangeWidth, a first seam puts the entity on the reference layer.
			Layer layer2 = Entity.HasSeam ? Entity.Layer : Editor.EditingSource.ReferenceLayer;
			e = e.With(layer2, seam);
			var report = new ChangeSeamPlottingToolReport(e, _selectedTool);
			Editor.ReplaceEntity(Entity, e, report, true);
		}
		/// <summary>
		/// Gets or sets the selected value of the plotting tool.
		/// </summary>
		/// <value>The value of the selected plotting tool.</value>
		public Tool SelectedTool
		{
			get
			{
				return _selectedTool;
			}
			set
			{
				// References is called on the current tool only when one has been set.
				if (_selectedTool != null && _selectedTool.References(value)) return;
				Set(() => SelectedTool, ref _selectedTool, value);
				if (_selectedTool == null || Editor.EditingSource.ToolMap == null) return;
				// A tool not in the map gives a null layer; the selection and the layer fall back to
				// the reference layer and its tool.
				var layer = Editor.EditingSource.ToolMap.GetLayer(_selectedTool);
				if (layer == null)
				{
					layer = Editor.EditingSource.ToolMap.ReferenceLayer;
					Set(() => SelectedTool, ref _selectedTool, Editor.EditingSource.ToolMap[Editor.EditingSource.ToolMap.ReferenceLayer]);
				}
				ChangeTool(layer);
			}
		}
		private void ConvertToElements()
		{
			Editor.GetFeature<ConvertSeamToEntities>().Execute();
		}
		/// <summary>
		/// Conversion and removal act through editor features, so both are enabled only while the
		/// seam exists.
		/// </summary>
		private bool CanConvertToElements() => Entity.HasSeam;
		private RelayCommand _convertToElementsCommand;
		/// <summary>
		/// Gets a command that converts the current entity seam to entities.
		/// </summary>
		/// <value>A command that converts the current entity seam to entities.</value>
		public RelayCommand ConvertToElementsCommand => _convertToElementsCommand ?? (_convertToElementsCommand = new RelayCommand(ConvertToElements, CanConvertToElements));

		private void Remove()
		{
			Editor.GetFeature<RemoveSeamFromEntities>().Execute();
		}
		private bool CanRemove() => Entity.HasSeam;
		private RelayCommand _removeCommand;
		/// <summary>
		/// Gets a command that removes the current entity seam.
		/// </summary>
		/// <value>A command that removes the current entity seam.</value>
		public RelayCommand RemoveCommand => _removeCommand ?? (_removeCommand = new RelayCommand(Remove, CanRemove));
	}
}
