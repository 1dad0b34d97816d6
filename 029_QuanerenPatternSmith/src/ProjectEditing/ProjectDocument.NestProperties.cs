/*
 * Exposes nest and material settings to bound views: copy and edge spacing as text, the current
 * material template and width, and commands that navigate, add, delete and rename nests and that
 * rotate or flip copies and patterns. Each spacing getter chooses its source in a fixed order:
 * zero while printed graphics are editable or print-shot automation is running, then the hide-shot
 * defaults in app settings for hide materials, then the stored text, then the current nest's
 * material. Commands are built lazily on first read and hand their work to editor features fetched
 * with GetFeature. After materials are replaced or a nest is deleted, property and CanExecute
 * notifications are raised so views read the new state again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using ActiproSoftware.Windows.Controls.Animations;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Core.Slicer;
using Quaneren.Nesting;
using Quaneren.PatternSmith.Plotting;
using Quaneren.Plotting;
using Quaneren.PrintedGraphics;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Documents;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.PatternSmith.Properties;
using Quaneren.Presentation.Nesting;
using Quaneren.Presentation.Nesting.Features;
using Quaneren.Presentation.Project.Features;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.PatternSmith.ProjectEditing
{
	public sealed partial class ProjectDocument : ProjectDocumentBase, INestDataQuerySource, IProjectFileSource, IProjectMaterialSource,
		IPatternOperationContainer
	{
		public string IntercopySpacing
		{
			get
			{
				// Zero wins over every other source, so text stored through the setter stays
				// hidden until neither condition holds.
				if (CanEditPrintedGraphics || _printshotAutomationManager != null)
				{
					return "0";
				}

				if (Project.CurrentMaterialTemplate.IsHideMaterial)
				{
					return AppSettings.Default.HideShotSettings.DefaultInterCopySpacing.ToString(CultureInfo.InvariantCulture);
				}

				// Blank or whitespace text falls back to the copy spacing of the current nest's
				// material.
				return string.IsNullOrWhiteSpace(_interCopySpacing)
					? Project.CurrentNest.Material.CopySpacing.ToString()
					: _interCopySpacing;
			}

			set 
			{ 
				SetIntercopySpacing(value);
				// For hide materials the typed value also becomes the stored hide-shot default;
				// text that does not parse leaves that default unchanged.
				if (Project.CurrentMaterialTemplate.IsHideMaterial && DoubleExtensions.TryParse(value, NumberFormatInfo.InvariantInfo, out var spacing))
				{
					AppSettings.Default.HideShotSettings.DefaultInterCopySpacing = spacing;
				}
			}
		}

		public bool IsIntercopySpacingEnabled
			=> CanChangeNestProperties && !CanEditPrintedGraphics;

		/// <summary>
		/// Parses the getter's text with the invariant culture and enforces a floor of 0.002, so
		/// "0" (the printed-graphics case) gives 0.002 and "0.5" gives 0.5; text that is not a
		/// number makes double.Parse throw.
		/// </summary>
		public NonnegativeDouble GetCopySpacing()
			=> new NonnegativeDouble(Math.Max(double.Parse(IntercopySpacing, NumberStyles.Any, CultureInfo.InvariantCulture),
				0.002), 0.00001);

		private void SetIntercopySpacing(string value)
		{
			// For hide materials the stored text is the current hide-shot default, whatever was
			// passed in; elsewhere blank input is replaced by the material's copy spacing.
			var spacingValue = Project.CurrentMaterialTemplate.IsHideMaterial
				? AppSettings.Default.HideShotSettings.DefaultInterCopySpacing.ToString(CultureInfo.InvariantCulture)
				: string.IsNullOrWhiteSpace(value) ? Project.CurrentNest.Material.CopySpacing.ToString() : value;
			// Set stores the field and raises IntercopySpacing's change notification, so every
			// material reset that goes through here refreshes the bound field.
			Set(() => IntercopySpacing, ref _interCopySpacing, spacingValue);
		}

		public string EdgeSpacing
		{
			get
			{
				if (CanEditPrintedGraphics || _printshotAutomationManager != null)
				{
					return "0";
				}

				if (Project.CurrentMaterialTemplate.IsHideMaterial)
				{
					return AppSettings.Default.HideShotSettings.DefaultEdgeSpacing.ToString(CultureInfo.InvariantCulture);
				}

				return string.IsNullOrWhiteSpace(_edgeSpacing)
					? Project.CurrentNest.Material.EdgeSpacing.ToString()
					: _edgeSpacing;
			}

			set
			{
				SetEdgeSpacing(value);
				if (Project.CurrentMaterialTemplate.IsHideMaterial && DoubleExtensions.TryParse(value, NumberFormatInfo.InvariantInfo, out var spacing))
				{
					AppSettings.Default.HideShotSettings.DefaultEdgeSpacing = spacing;
				}
			}
		}

		public bool IsEdgeSpacingEnabled
			=> CanChangeNestProperties && !CanEditPrintedGraphics;

		/// <summary>
		/// Unlike copy spacing there is no minimum, so "0" yields 0; with automation running the
		/// text is never parsed.
		/// </summary>
		public NonnegativeDouble GetEdgeSpacing()
			=> _printshotAutomationManager != null
				? new NonnegativeDouble(0.0, 0.00001)
				: new NonnegativeDouble(double.Parse(EdgeSpacing, NumberStyles.Any, CultureInfo.InvariantCulture), 0.00001);

		/// <summary>
		/// Chooses the stored edge text by the same rules as SetIntercopySpacing, using the
		/// hide-shot edge default or the material's edge spacing.
		/// </summary>
		private void SetEdgeSpacing(string value)
		{
			var spacingVal = Project.CurrentMaterialTemplate.IsHideMaterial
			? AppSettings.Default.HideShotSettings.DefaultEdgeSpacing.ToString(CultureInfo.InvariantCulture)
			: string.IsNullOrWhiteSpace(value) ? Project.CurrentNest.Material.EdgeSpacing.ToString() : value;
			Set(() => EdgeSpacing, ref _edgeSpacing, spacingVal);
		}

		private void ResetCopyRotation()
		{
			// Acts only on the real selection, while the flip commands also accept virtual
			// selections.
			NestEditor.GetFeature<RotateCopies>().ResetRotation(NestEditor.CurrentCopies.Selected);
		}

		public AlignmentLayer CurrentAlignmentLayer => NestEditor.AlignmentManager.CurrentAlignmentLayer;

		/// <summary>
		/// Requires at least one selected copy, and SelectedCopiesCanRotate must hold as well.
		/// </summary>
		private bool CanResetCopyRotation() 
			=> CanChangeCopyProperties && NestEditor.CurrentCopies.Selected.Any() && SelectedCopiesCanRotate;

		public RelayCommand ResetCopyRotationCommand =>
			_resetCopyRotationCommand ??
				(_resetCopyRotationCommand = new RelayCommand(ResetCopyRotation, CanResetCopyRotation));

		/// <summary>
		/// The command parameter is text in degrees; text that is not numeric is ignored, and "90"
		/// is turned into π/2 radians before the relative RotateBy call.
		/// </summary>
		private void RotateCopies(string degrees)
		{
			if (!degrees.IsDouble())
			{
				return;
			}

			NestEditor.GetFeature<RotateCopies>().RotateBy(NestEditor.CurrentCopies.Selected, CallabexMath.ToRadians(degrees.AsDouble()));
		}

		/// <summary>
		/// The same string parameter is checked by RotationManager against the current selection
		/// and alignment manager before the command is enabled.
		/// </summary>
		private bool CanRotateCopiesBy(string delta) =>
			CanChangeCopyProperties && RotationManager.CanRotateCopiesBy(NestEditor.CurrentCopies.Selected.ToList(), NestEditor.AlignmentManager, delta);

		private bool CanRotateCopiesTo(string angle) =>
			CanChangeCopyProperties && RotationManager.CanRotateCopiesTo(NestEditor.CurrentCopies.Selected.ToList(), NestEditor.AlignmentManager, angle);

		public RelayCommand<string> RotateCopiesCommand
			=> _rotateCopiesCommand ?? (_rotateCopiesCommand = new RelayCommand<string>(RotateCopies, CanRotateCopiesBy));

		/// <summary>
		/// Checks again because Execute can be called without a prior CanExecute; acts on real or
		/// virtual selected copies.
		/// </summary>
		private void FlipSelectedCopies(Axis axis)
		{
			if (!CanFlipSelectedCopies(axis))
			{
				return;
			}

			NestEditor.GetFeature<FlipCopies>().Flip(NestEditor.CurrentCopies.GetRealOrVirtualSelected(), axis);
		}

		private bool CanFlipSelectedCopies(Axis axis) =>
			CanChangeCopyProperties && NestEditor.CurrentCopies.GetRealOrVirtualSelected().Any();

		public RelayCommand<Axis> FlipSelectedCopiesCommand =>
			_flipSelectedCopiesCommand ??
			(_flipSelectedCopiesCommand = new RelayCommand<Axis>(FlipSelectedCopies, CanFlipSelectedCopies));

		public RelayCommand ResetCopyFlipCommand =>
			_resetCopyFlipCommand ?? (_resetCopyFlipCommand = new RelayCommand(ResetCopyFlip, CanResetCopyFlip));

		private void ResetCopyFlip()
		{
			if (!CanResetCopyFlip())
			{
				return;
			}

			NestEditor.GetFeature<FlipCopies>().ResetFlip(NestEditor.CurrentCopies.GetRealOrVirtualSelected());
		}

		/// <summary>
		/// Enabled only when some selected copy carries a flip other than Axis.None.
		/// </summary>
		private bool CanResetCopyFlip()
			=> CanChangeCopyProperties && SelectedCopies.Any(c => c.Flip != Axis.None);

		private void FlipSelectedPatterns(Axis axis)
		{
			if (!CanFlipSelectedPatterns(axis))
			{
				return;
			}

			// Pattern flips go through the project editor, while copy flips go through the nest
			// editor.
			ProjectEditor.GetFeature<FlipPatterns>().Flip(SelectedPatterns, axis);
		}

		private bool CanFlipSelectedPatterns(Axis axis) =>
			CanEditPatterns && SelectedPatterns.Any();

		public RelayCommand<Axis> FlipSelectedPatternsCommand =>
			_flipSelectedPatternsCommand ??
			(_flipSelectedPatternsCommand = new RelayCommand<Axis>(FlipSelectedPatterns, CanFlipSelectedPatterns));

		public event EventHandler MaterialsUpdated;

		/// <summary>
		/// Called after the project's materials change; a current template missing from the
		/// collection is replaced by the first one, which throws if the collection is empty.
		/// </summary>
		public void OnMaterialReplaced(PresentationProject project)
		{
			if (project.CurrentMaterialTemplate != null && !project.Materials.Templates.Contains(project.CurrentMaterialTemplate))
			{
				project.CurrentMaterialTemplate = project.Materials.Templates.First();
			}

			ProjectEditor?.RebuildCanvas();
			NestEditor?.RebuildCanvas();

			// Spacing reverts to the values of the project's current template, so text typed
			// earlier is discarded.
			SetIntercopySpacing(Project.CurrentMaterialTemplate.CopySpacing.ToString());
			SetEdgeSpacing(Project.CurrentMaterialTemplate.EdgeSpacing.ToString());
			// Dropping the cache makes the next read of MaterialTemplates copy the new template
			// collection.
			_materialTemplates = null;
			RaisePropertyChanged(() => MaterialTemplates);
			RaisePropertyChanged(() => Nests);
			RaisePropertyChanged(() => NestItems);
			RaisePropertyChanged(() => CurrentNestName);
			RaisePropertyChanged(() => CurrentNestNumber);
			RaisePropertyChanged(() => CurrentNestArea);
			RaisePropertyChanged(() => CurrentNestAreaLabel);
			RaisePropertyChanged(() => CurrentMaterialWidth);
			RaisePropertyChanged(() => CurrentNestingLength);
			RaisePropertyChanged(() => TargetBiteSize);
			RaisePropertyChanged(() => NextNestVisibility);
			RaisePropertyChanged(() => PreviousNestVisibility);
			RaisePropertyChanged(() => NavigateNestsVisibility);
			RaiseCurrentMaterialTemplatePropertyChangedFromCollectionChanged();
			NextNestCommand.RaiseCanExecuteChanged();
			PreviousNestCommand.RaiseCanExecuteChanged();
			DeleteNestCommand.RaiseCanExecuteChanged();
			DeleteEmptyNestsCommand.RaiseCanExecuteChanged();
			DeleteAllNestsCommand.RaiseCanExecuteChanged();

			// Raised last so handlers see rebuilt canvases and refreshed properties.
			MaterialsUpdated?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Passing null through the setter hides the template and notifies; clearing the flag and
		/// notifying again makes bound selectors see null and then the real template, so they
		/// reselect even when the reference is unchanged.
		/// </summary>
		private void RaiseCurrentMaterialTemplatePropertyChangedFromCollectionChanged()
		{
			CurrentMaterialTemplate = null;
			_hideCurrentMaterialTemplate = false;
			RaisePropertyChanged(() => CurrentMaterialTemplate);
		}

		/// <summary>
		/// A copy taken on first read, not a live view; it follows changes to
		/// Project.Materials.Templates only once OnMaterialReplaced clears it.
		/// </summary>
		public ObservableCollection<MaterialTemplate> MaterialTemplates
			=> _materialTemplates ?? (_materialTemplates = new ObservableCollection<MaterialTemplate>(Project.Materials.Templates));

		/// <summary>
		/// Spacing takes the new template's values, replacing any text the user typed.
		/// </summary>
		internal void RaisePropertiesOnMaterialTemplateChanged(MaterialTemplate newTemplate)
		{
			RaisePropertyChanged(() => CurrentMaterialTemplate);
			RaisePropertyChanged(() => CurrentMaterialWidth);
			SetIntercopySpacing(newTemplate.CopySpacing.ToString());
			SetEdgeSpacing(newTemplate.EdgeSpacing.ToString());
		}

		public MaterialTemplate CurrentMaterialTemplate
		{
			get
			{
				var isHidden = _hideCurrentMaterialTemplate;
				// Returns null while the hide flag is set, even though the project still has a
				// template.
				return isHidden ? null : Project.CurrentMaterialTemplate;
			}
			set
			{
				// Null never reaches the project; it only hides the value shown in bindings.
				if (value == null)
				{
					_hideCurrentMaterialTemplate = true;
					RaisePropertyChanged(() => CurrentMaterialTemplate);
					return;
				}

				if (!IsNestEditorAvailable())
				{
					// Notifying without changing anything lets the bound control go back to the
					// template that is still current.
					RaisePropertyChanged(() => CurrentMaterialTemplate);
					UniformMessageBox.ShowInformation(Resources.NestEditorBusyWarning);
					return;
				}

				MaterialManager.SetCurrentMaterialTemplate(value);
			}
		}

		internal void RaisePropertiesOnMaterialTemplateReplaced()
		{
			RaiseCurrentMaterialTemplatePropertyChangedFromCollectionChanged();
			RaisePropertyChanged(() => CurrentMaterialWidth);
			SetIntercopySpacing(Project.CurrentMaterialTemplate.CopySpacing.ToString());
			SetEdgeSpacing(Project.CurrentMaterialTemplate.EdgeSpacing.ToString());
		}

		public double GetCurrentMaterialWidth()
		{
			// For a hide material with a perimeter, the width is the height of the perimeter's
			// bounds; a roll template gives its pattern width; anything else gives NaN.
			return Project.CurrentMaterialTemplate.IsHideMaterial && Project.CurrentNest.HidePerimeter != null
				? Project.CurrentNest.HidePerimeter.GetBounds().Height
				: Project.CurrentMaterialTemplate is RollTemplate roll
					? roll.Pattern.Width
					: double.NaN;
		}

		public void SetCurrentMaterialWidth(double width)
		{
			// double.Epsilon makes this an exact-equality test; a NaN current width never matches,
			// so the change is always passed on.
			if (Math.Abs(width - GetCurrentMaterialWidth()) <= double.Epsilon)
			{
				return;
			}

			MaterialManager.SetCurrentMaterialWidth(width);
		}

		public double CurrentMaterialWidth
		{
			get => GetCurrentMaterialWidth();
			// Values below 0.01 are raised to it, so -5 becomes 0.01.
			set => SetCurrentMaterialWidth(Math.Max(value, 0.01));
		}

		private void PreviousNest()
			=> NestEditor.PreviousNest();

		private bool CanPreviousNest()
		{
			if (!IsNestEditorAvailable())
			{
				return false;
			}

			// Nest numbers count from 1, so the first nest has no previous one.
			return Project.CurrentNestNumber > 1;
		}

		public RelayCommand PreviousNestCommand
			=> _previousNestCommand ?? (_previousNestCommand = new RelayCommand(PreviousNest, CanPreviousNest));

		/// <summary>
		/// Tries up to 100 generated names and returns the first that no nest on the current
		/// template uses; after that it falls back to the plain default text.
		/// </summary>
		private static string GetDefaultNestName(PresentationProject project)
		{
			var generator = new IndexedNameGenerator($"{Presentation.Core.Properties.Resources.Default} {{0}}", 2);

			for (var i = 0; i < 100; i++)
			{
				var name = generator.GetNextName();
				if (project.GetNests(project.CurrentMaterialTemplate).All(n => n.Name != name))
				{
					return name;
				}
			}

			return Resources.Default;
		}
		private void NextNest()
		{
			// Moving past the last nest creates a new empty nest instead of navigating.
			if (Project.IsLastNestOnCurrentMaterial)
			{
				NestEditor.AddEmptyNest(GetDefaultNestName(Project));
			}
			else
			{
				NestEditor.NextNest();
			}
		}

		private bool CanNextNest()
		{
			if (!IsNestEditorAvailable())
			{
				return false;
			}

			// Shares NextNest's rule: moving forward from the last nest means adding one.
			var nests = Project.CurrentMaterialNests;
			var i = nests.IndexOf(Project.CurrentNest);
			if (i == nests.Count - 1)
			{
				// Hide materials never get an extra nest from this command.
				if (Project.CurrentMaterialTemplate.IsHideMaterial)
				{
					return false;
				}

				// A new nest is offered only when the last one has copies or flaws, so empty nests
				// cannot pile up.
				return
					nests[i].Copies.Any() ||
					nests[i].Material.Flaws.Any();
			}

			// A current nest missing from the list gives -1, which disables the command.
			return i >= 0 && i < nests.Count - 1;
		}

		public RelayCommand NextNestCommand
			=> _nextNestCommand ?? (_nextNestCommand = new RelayCommand(NextNest, CanNextNest));

		public RelayCommand DeleteAllNestsCommand
			=> _deleteAllNestsCommand ?? (_deleteAllNestsCommand = new RelayCommand(DeleteAllNests, CanDeleteAllNests));

		private void DeleteAllNests()
			=> NestEditor.GetFeature<RemoveNests>().RemoveAllNestsOnCurrentMaterial();

		/// <summary>
		/// At least one nest must remain on the current material, so a single nest cannot be
		/// deleted.
		/// </summary>
		private bool CanDeleteAllNests()
			=> CanNestPatterns && ProjectDefinition.Project.CurrentMaterialNests.Count > 1;

		public RelayCommand DeleteEmptyNestsCommand
			=> _deleteEmptyNestsCommand ?? (_deleteEmptyNestsCommand = new RelayCommand(DeleteEmptyNests, CanDeleteEmptyNests));

		/// <summary>
		/// Needs one nest with no copies and more than one nest on the current material.
		/// </summary>
		private bool CanDeleteEmptyNests()
			=> CanNestPatterns
			   && ProjectDefinition.Project.CurrentMaterialNests.FirstOrDefault(n => n.Copies.Count == 0) != null
			   && HasMoreThanOneCurrentMaterialNest();

		private void DeleteEmptyNests()
		{
			NestEditor.GetFeature<RemoveNests>().RemoveAllEmptyNestsOnCurrentMaterial();
		}

		public RelayCommand<Nest> SetSelectedNestCommand =>
			_setSelectedNestCommand ?? (_setSelectedNestCommand = new RelayCommand<Nest>(SetSelectedNest, false));

		private void SetSelectedNest(Nest nest)
		{
			SelectedNest = nest;
		}

		public RelayCommand DeleteCurrentNestCommand
			=> _deleteCurrentNestCommand ?? (_deleteCurrentNestCommand = new RelayCommand(DeleteCurrentNest, CanDeleteCurrentNest));

		private void DeleteCurrentNest()
		{
			DeleteNest(ProjectDefinition.Project.CurrentNest);
		}

		private bool CanDeleteCurrentNest() =>
			CanExecuteDeleteNest(ProjectDefinition.Project.CurrentNest);

		public RelayCommand<Nest> DeleteNestCommand
			=> _deleteNestCommand ?? (_deleteNestCommand = new RelayCommand<Nest>(DeleteNest, CanExecuteDeleteNest));

		private void DeleteNest(Nest nest)
		{
			// A refused removal skips all notifications.
			if (!NestEditor.GetFeature<RemoveNests>().RemoveNest(nest))
			{
				return;
			}

			// Only nest-related state is refreshed, because materials and spacing stay the same.
			RaisePropertyChanged(() => Nests);
			RaisePropertyChanged(() => NestItems);
			RaisePropertyChanged(() => CurrentNestName);
			RaisePropertyChanged(() => CurrentNestNumber);
			RaisePropertyChanged(() => CurrentNestArea);
			RaisePropertyChanged(() => CurrentNestAreaLabel);
			RaisePropertyChanged(() => NextNestVisibility);
			RaisePropertyChanged(() => PreviousNestVisibility);
			RaisePropertyChanged(() => NavigateNestsVisibility);
			NextNestCommand.RaiseCanExecuteChanged();
			PreviousNestCommand.RaiseCanExecuteChanged();
			DeleteNestCommand.RaiseCanExecuteChanged();
			DeleteEmptyNestsCommand.RaiseCanExecuteChanged();
			DeleteAllNestsCommand.RaiseCanExecuteChanged();
		}

		private bool HasMoreThanOneCurrentMaterialNest()
		{
			return ProjectDefinition.Project.CurrentMaterialNests.Count > 1;
		}

		/// <summary>
		/// The nest argument is ignored; the answer is the same for every nest.
		/// </summary>
		private bool CanExecuteDeleteNest(Nest nest)
		{
			if (!CanNestPatterns)
			{
				return false;
			}

			if (!HasMoreThanOneCurrentMaterialNest())
			{
				return false;
			}

			return true;
		}

		public string CurrentNestName
		{
			get => Project.CurrentNest.Name;
			// Renaming goes through the RenameNest feature rather than setting Name directly.
			set => NestEditor.GetFeature<RenameNest>().Rename(Project.CurrentNest, value);
		}

		public int CurrentNestNumber
		{
			get => Project.CurrentNestNumber;
			set
			{
				// Only CurrentNestNumber is announced here; other current-nest properties are not
				// refreshed by this setter.
				Project.CurrentNestNumber = value;
				RaisePropertyChanged(() => CurrentNestNumber);
			}
		}

		public double CurrentNestArea
		{
			get
			{
				// A nest with a hide perimeter reports the hide's own area; otherwise the area is
				// the rectangle, e.g. 10 × 2 = 20.
				if (Project.CurrentNest.HidePerimeter != null)
				{
					return Project.CurrentNest.GetHideArea();
				}

				return Project.CurrentNest.Length * Project.CurrentNest.Width;
			}
		}

		public string CurrentNestAreaLabel
			=> Project.CurrentNest.HidePerimeter != null
				? Resources.HideArea
				: Resources.NestArea;

		/// <summary>
		/// GetEfficiency's fraction is shown as a percentage, so 0.85 becomes 85.
		/// </summary>
		public double CurrentNestEfficiency => Project.CurrentNest.GetEfficiency() * 100.0;
		public int CurrentNestPlies => Project.CurrentNest.Ply;
		public double CurrentNestedLength => Project.CurrentNest.GetNestedLength();
		public double CurrentNestedWidth => Project.CurrentNest.GetNestedWidth();
		/// <summary>
		/// The area of the nested extent's bounding rectangle, not the area of the placed copies.
		/// </summary>
		public double CurrentNestedArea => CurrentNestedLength * CurrentNestedWidth;
		public double TotalNestedLength => Project.CurrentMaterialNests.Sum(n => n.GetNestedLength());
		/// <summary>
		/// Each nest's length and width are multiplied before summing, so this differs from
		/// TotalNestedLength times any single width.
		/// </summary>
		public double TotalNestedArea => Project.CurrentMaterialNests.Sum(n => n.GetNestedLength() * n.GetNestedWidth());
		public IEnumerable<Nest> Nests => Project.CurrentMaterialNests;
	}
}
