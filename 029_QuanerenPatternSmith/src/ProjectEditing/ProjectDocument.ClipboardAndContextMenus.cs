/*
 * Routes edit, new-pattern, cut, copy, paste, remove and view-properties-or-explorer requests to
 * either the pattern list editor or the nest editor, and exposes the Visibility values that
 * context menu items bind to. Each command pairs an executor with a can-execute check that takes
 * an EditorViewSource: ActiveView picks the editor by the runtime type of ActiveView, while
 * ProjectEditor and NestEditor name the target editor directly. The commands are built on first
 * read and cached in backing fields. The Visibility getters recompute from the current selection
 * on every read, so the UI only sees a change after a property-changed notification for that
 * property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Threading;
using Unity;
using Quaneren.Core;
using Quaneren.Core.Imaging;
using Quaneren.Core.IO;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Clipboard;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Documents;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Nesting;
using Quaneren.Presentation.Nesting.Actions;
using Quaneren.Presentation.Pattern;
using Quaneren.Presentation.Project;
using Quaneren.Presentation.Project.Actions;
using Quaneren.PatternSmith.Composition;
using Quaneren.PatternSmith.PatternEditing;
using Quaneren.PatternSmith.Properties;
using Tools = Quaneren.Common.UI.Tools;
using System.Runtime.CompilerServices;

namespace Quaneren.PatternSmith.ProjectEditing
{
		public sealed partial class ProjectDocument : ProjectDocumentBase, INestDataQuerySource, IProjectFileSource, IProjectMaterialSource, IPatternOperationContainer
	{
		/// <summary>
		/// Opens the editor window for the one selected pattern, or for the source pattern of the
		/// one selected nest copy. The guard ensures exactly one real or virtual selection, so the
		/// First calls below cannot throw on an empty sequence.
		/// </summary>
		private void EditPattern(EditorViewSource source)
		{
			if (!CanEditSelectedPattern(source))
			{
				return;
			}

			EditorWindowManager editorWindowManager = ApplicationContainer.Default.Resolve<EditorWindowManager>();

			switch (source)
			{
				case EditorViewSource.ActiveView:
					// The guard already required ActiveView to be a ProjectEditor or a NestEditor,
					// so the else branch always means the nest editor.
					Core.Pattern activeViewPattern = ActiveView is ProjectEditor ? ProjectEditor.Patterns.GetRealOrVirtualSelected().First() : NestEditor.CurrentCopies.GetRealOrVirtualSelected().First().Source;
					editorWindowManager.ShowWindow(Project.Patterns, activeViewPattern, null, null, false);
					break;
				case EditorViewSource.ProjectEditor:
					editorWindowManager.ShowWindow(Project.Patterns, ProjectEditor.Patterns.GetRealOrVirtualSelected().First(), null, null, false);
					break;
				case EditorViewSource.NestEditor:
					editorWindowManager.ShowWindow(Project.Patterns, NestEditor.CurrentCopies.GetRealOrVirtualSelected().First().Source, null, null, false);
					break;
				default:
					// Values outside the three named sources are treated the same as ActiveView,
					// matching the default branch in CanEditSelectedPattern.
					Core.Pattern pattern = ActiveView is ProjectEditor ? ProjectEditor.Patterns.GetRealOrVirtualSelected().First() : NestEditor.CurrentCopies.GetRealOrVirtualSelected().First().Source;
					editorWindowManager.ShowWindow(Project.Patterns, pattern, null, null, false);
					break;
			}
		}

		/// <summary>
		/// Requires CanEditPatterns and a selection of exactly one item. For example, two selected
		/// patterns give a count of 2, which disables the command and hides the bound menu items.
		/// </summary>
		private bool CanEditSelectedPattern(EditorViewSource source)
		{
			if (!CanEditPatterns)
			{
				return false;
			}

			switch (source)
			{
				case EditorViewSource.ActiveView:
					// If ActiveView is some other view type, both operands are false and editing
					// is refused.
					return (ActiveView is ProjectEditor && ProjectEditor.Patterns.GetRealOrVirtualSelected().Count == 1) ||
						   (ActiveView is NestEditor && NestEditor.CurrentCopies.GetRealOrVirtualSelected().Count == 1);

				case EditorViewSource.ProjectEditor:
					return ProjectEditor.Patterns.GetRealOrVirtualSelected().Count == 1;

				case EditorViewSource.NestEditor:
					return NestEditor.CurrentCopies.GetRealOrVirtualSelected().Count == 1;

				default:
					return (ActiveView is ProjectEditor && ProjectEditor.Patterns.GetRealOrVirtualSelected().Count == 1) ||
						   (ActiveView is NestEditor && NestEditor.CurrentCopies.GetRealOrVirtualSelected().Count == 1);
			}
		}

		public RelayCommand<EditorViewSource> EditPatternCommand
		{
			get
			{
				// CanExecute passes the command parameter to CanEditSelectedPattern, so a menu
				// item bound with a given source is enabled only for that source's selection.
				return _editPatternCommand ??= new RelayCommand<EditorViewSource>(EditPattern, CanEditSelectedPattern);
			}
		}

		/// <summary>
		/// These three getters share CanEditSelectedPattern, so an item is shown exactly when the
		/// command would run for that source.
		/// </summary>
		public Visibility EditPatternActiveViewVisibility
		{
			get { return this.GetVisibility(CanEditSelectedPattern(EditorViewSource.ActiveView)); }
		}

		public Visibility EditPatternFromProjectEditorVisibility
		{
			get { return this.GetVisibility(CanEditSelectedPattern(EditorViewSource.ProjectEditor)); }
		}

		public Visibility EditPatternFromNestEditorVisibility
		{
			get { return this.GetVisibility(CanEditSelectedPattern(EditorViewSource.NestEditor)); }
		}

		private void NewPattern()
		{
			var editorWindowManager = ApplicationContainer.Default.Resolve<EditorWindowManager>();

			// Unlike EditPattern, this passes null in place of a pattern.
			editorWindowManager.ShowWindow(Project.Patterns, null, null, null, false);
		}

		public RelayCommand NewPatternCommand
		{
			get
			{
				return _newPatternCommand ??= new RelayCommand(NewPattern, CanNewPattern);
			}
		}

		private bool CanNewPattern()
		{
			return CanEditPatterns;
		}

		/// <summary>
		/// The parent modify menu is shown when at least one of its four sub-items is visible, and
		/// hidden when all of them are.
		/// </summary>
		public Visibility ModifyPatternContextMenuVisibility
		{
			get { return this.GetVisibility(ModifyFillColorsVisibility == Visibility.Visible ||
											ModifyNotchesVisibility == Visibility.Visible ||
											ModifyTextAndBarcodesVisibility == Visibility.Visible ||
											ModifyRegisterMarksVisibility == Visibility.Visible); }
		}

		public Visibility AnySelectedPatternVisibility
		{
			get { return this.GetVisibility(SelectedPatterns.Any()); }
		}

		public Visibility AnySelectedCopyVisibility
		{
			get { return this.GetVisibility(SelectedCopies.Any()); }
		}

		public Visibility AnyUnselectedPatternVisibility
		{
			// Patterns is enumerated as key/value entries, and the selection flag is read from
			// each Value.
			get { return this.GetVisibility(ProjectEditor.Patterns.Any(p => !p.Value.IsSelected)); }
		}

		public Visibility AnyUnselectedCopyVisibility
		{
			get { return this.GetVisibility(NestEditor.CurrentCopies.Any(p => !p.Value.IsSelected)); }
		}

		public Visibility AnyPatternsVisibility
		{
			get { return this.GetVisibility(ProjectEditor.Patterns.Any()); }
		}
		
		public Visibility AnyCopiesVisibility
		{
			get { return this.GetVisibility(NestEditor.CurrentCopies.Any()); }
		}

		/// <summary>
		/// Needs both a pattern selection and at least one pattern group in the project. With zero
		/// groups, the menu stays hidden even while patterns are selected.
		/// </summary>
		public Visibility PlacementGroupContextMenuVisibility
		{
			get { return this.GetVisibility(SelectedPatterns.Any() && (ProjectDefinition.Project.PatternGroups.Any())); }
		}

		/// <summary>
		/// Only the ActiveView source is checked. The clipboard menu appears if any of cut, copy or
		/// paste would be enabled there.
		/// </summary>
		public Visibility ClipboardContextMenuVisibility
		{
			get { return this.GetVisibility(CanCut(EditorViewSource.ActiveView) || CanCopy(EditorViewSource.ActiveView) || CanPaste(EditorViewSource.ActiveView)); }
		}

		public Visibility PreviousNestVisibility
		{
			get { return this.GetVisibility(CanPreviousNest()); }
		}

		public Visibility NextNestVisibility
		{
			get { return this.GetVisibility(CanNextNest()); }
		}

		public Visibility NavigateNestsVisibility
		{
			get { return this.GetVisibility(CanPreviousNest() || CanNextNest()); }
		}

		public Visibility CenterVerticallyVisibility
		{
			get { return this.GetVisibility(CanCenterSelectedCopy()); }
		}

		/// <summary>
		/// The separator is shown whenever either the copy items or the center-vertically item can
		/// appear, so it never shows alone.
		/// </summary>
		public Visibility CopyLayoutSeparatorVisibility
		{
			get { return this.GetVisibility(SelectedCopies.Any() || CanCenterSelectedCopy()); }
		}

		/// <summary>
		/// Re-checks CanCut before dispatching, so a direct call in a disallowed state does
		/// nothing. An ActiveView of any other type matches neither inner case and nothing runs.
		/// </summary>
		private void Cut(EditorViewSource source)
		{
			if (!CanCut(source))
			{
				return;
			}

			switch (source)
			{
				case EditorViewSource.ActiveView:
					switch (ActiveView)
					{
						case ProjectEditor _:
							ProjectEditor.Run<CutPatterns>(null);
							break;
						case NestEditor _:
							NestEditor.Run<CutCopies>(null);
							break;
					}
					break;

				case EditorViewSource.ProjectEditor:
					ProjectEditor.Run<CutPatterns>(null);
					break;

				case EditorViewSource.NestEditor:
					NestEditor.Run<CutCopies>(null);
					break;
			}
		}

		/// <summary>
		/// Cutting removes items, so patterns need CanRemovePatterns and copies need
		/// CanNestPatterns, plus a non-empty selection. An ActiveView of another type falls out of
		/// the switch and returns false.
		/// </summary>
		private bool CanCut(EditorViewSource source)
		{
			switch (source)
			{
				case EditorViewSource.ActiveView:
					switch (ActiveView)
					{
						case ProjectEditor _:
							return CanRemovePatterns && SelectedPatterns.Any();
						case NestEditor _:
							return CanNestPatterns && SelectedCopies.Any();
					}

					break;

				case EditorViewSource.ProjectEditor:
					return CanRemovePatterns && SelectedPatterns.Any();

				case EditorViewSource.NestEditor:
					return CanNestPatterns && SelectedCopies.Any();
			}

			return false;
		}

		public RelayCommand<EditorViewSource> CutCommand
		{
			get
			{
				return _cutCommand ??= new RelayCommand<EditorViewSource>(Cut, CanCut);
			}
		}

		private void Copy(EditorViewSource source)
		{
			if (!CanCopy(source))
			{
				return;
			}

			switch (source)
			{
				case EditorViewSource.ActiveView:
					switch (ActiveView)
					{
						case ProjectEditor _:
							ProjectEditor.Run<CopyPatterns>(null);
							break;
						case NestEditor _:
							NestEditor.Run<CopyCopies>(null);
							break;
					}
					break;

				case EditorViewSource.ProjectEditor:
					ProjectEditor.Run<CopyPatterns>(null);
					break;

				case EditorViewSource.NestEditor:
					NestEditor.Run<CopyCopies>(null);
					break;
			}
		}

		/// <summary>
		/// Copying only needs a non-empty selection in the matching editor. No permission flag is
		/// checked.
		/// </summary>
		private bool CanCopy(EditorViewSource source)
		{
			switch (source)
			{
				case EditorViewSource.ActiveView:
					switch (ActiveView)
					{
						case ProjectEditor _:
							return SelectedPatterns.Any();
						case NestEditor _:
							return SelectedCopies.Any();
					}

					break;

				case EditorViewSource.ProjectEditor:
					return SelectedPatterns.Any();

				case EditorViewSource.NestEditor:
					return SelectedCopies.Any();
			}

			return false;
		}

		public RelayCommand<EditorViewSource> CopyCommand
		{
			get
			{
				return _copyCommand ??= new RelayCommand<EditorViewSource>(Copy, CanCopy);
			}
		}

		private void Paste(EditorViewSource source)
		{
			if (!CanPaste(source))
			{
				return;
			}

			switch (source)
			{
				case EditorViewSource.ActiveView:
					switch (ActiveView)
					{
						case ProjectEditor _:
							ProjectEditor.Run<PastePatterns>(null);
							break;
						case NestEditor _:
							NestEditor.Run<PasteCopies>(null);
							break;
					}
					break;

				case EditorViewSource.ProjectEditor:
					ProjectEditor.Run<PastePatterns>(null);
					break;

				case EditorViewSource.NestEditor:
					NestEditor.Run<PasteCopies>(null);
					break;
			}
		}

		/// <summary>
		/// Besides the permission flag, the clipboard must hold the format published by the
		/// matching copy action. For example, copied pattern data does not enable paste in the nest
		/// editor, which looks for CopyCopies.ClipboardFormat.
		/// </summary>
		private bool CanPaste(EditorViewSource source)
		{
			switch (source)
			{
				case EditorViewSource.ActiveView:
					switch (ActiveView)
					{
						case ProjectEditor _:
							return CanAddPatterns && ClipboardEx.ContainsData(CopyPatterns.ClipboardFormat);
						case NestEditor _:
							return CanNestPatterns && ClipboardEx.ContainsData(CopyCopies.ClipboardFormat);
					}

					break;

				case EditorViewSource.ProjectEditor:
					return CanAddPatterns && ClipboardEx.ContainsData(CopyPatterns.ClipboardFormat);

				case EditorViewSource.NestEditor:
					return CanNestPatterns && ClipboardEx.ContainsData(CopyCopies.ClipboardFormat);
			}

			return false;
		}

		public RelayCommand<EditorViewSource> PasteCommand
		{
			get
			{
				return _pasteCommand ??= new RelayCommand<EditorViewSource>(Paste, CanPaste);
			}
		}

		/// <summary>
		/// Unlike Cut, Copy and Paste, this method does not call its own can-execute check.
		/// CanRemoveSelected is applied only through the command's CanExecute.
		/// </summary>
		private void RemoveSelected(EditorViewSource source)
		{
			switch (source)
			{
				case EditorViewSource.ActiveView:
					switch (ActiveView)
					{
						case ProjectEditor _:
							ProjectEditor.Run<RemovePatterns>(null);
							break;
						case NestEditor _:
							NestEditor.Run<RemoveCopies>(null);
							break;
					}
					break;
				case EditorViewSource.ProjectEditor:
					ProjectEditor.Run<RemovePatterns>(null);
					break;
				case EditorViewSource.NestEditor:
					NestEditor.Run<RemoveCopies>(null);
					break;
			}
		}

		/// <summary>
		/// Uses the same conditions as CanCut, so remove and cut are enabled together.
		/// </summary>
		private bool CanRemoveSelected(EditorViewSource source)
		{
			switch (source)
			{
				case EditorViewSource.ActiveView:
					switch (ActiveView)
					{
						case ProjectEditor _:
							return CanRemovePatterns && SelectedPatterns.Any();
						case NestEditor _:
							return CanNestPatterns && SelectedCopies.Any();
					}

					break;

				case EditorViewSource.ProjectEditor:
					return CanRemovePatterns && SelectedPatterns.Any();
					
				case EditorViewSource.NestEditor:
					return CanNestPatterns && SelectedCopies.Any();
			}

			return false;
		}

		public RelayCommand<EditorViewSource> RemoveSelectedCommand
		{
			get
			{
				return _removeSelectedCommand ??= new RelayCommand<EditorViewSource>(RemoveSelected, CanRemoveSelected);
			}
		}

		/// <summary>
		/// A virtual selection takes precedence over a real one and yields the properties label.
		/// With nothing selected the header is empty, and the visibility property below hides the
		/// item.
		/// </summary>
		public string ViewPatternPropertiesOrExplorerHeader
		{
			get
			{
				if (ProjectEditor.Patterns.VirtuallySelected.Any())
				{
					return Resources.ViewProperties;
				}

				if (ProjectEditor.Patterns.Selected.Any())
				{
					return Resources.ViewInExplorer;
				}

				return string.Empty;
			}
		}

		public Visibility ViewPatternPropertiesOrExplorerVisibility
		{
			get { return this.GetVisibility(ProjectEditor.Patterns.GetRealOrVirtualSelected().Any()); }
		}

		/// <summary>
		/// Runs in one of two ways. With a virtual selection, it makes those patterns the real
		/// selection and clears the explorer's selection. Otherwise, it clears the editor's
		/// selection and, on the next SelectedChanged, shows the previously selected patterns in
		/// the explorer. Both ways raise the same notifications and PatternActivationRequested.
		/// </summary>
		private void ViewPatternPropertiesOrExplorer()
		{
			if (!CanViewPatternPropertiesOrExplorer())
			{
				return;
			}

			if (ProjectEditor.Patterns.VirtuallySelected.Any())
			{
				// The virtually selected patterns are gathered as a read-only list, and the same
				// list is passed to the report object and to SelectPatterns.
				var patterns = ProjectEditor.Patterns.Where(e => e.Value.IsVirtuallySelected).Select(e => e.Value.Pattern).ToList().AsReadOnly();
				var op = new SelectPatternsReport(patterns);
				PatternExplorer.ClearSelectedPatterns();
				ProjectEditor.SelectPatterns(patterns, op);
				RaisePropertyChanged(() => PatternExplorerVisibility);
				RaisePropertyChanged(() => PatternPropertiesVisibility);
				// The header, visibility and can-execute state all depend on the selection that
				// just changed, so they are refreshed here.
				ViewPatternPropertiesOrExplorerCommand.RaiseCanExecuteChanged();
				RaisePropertyChanged(() => ViewPatternPropertiesOrExplorerHeader);
				RaisePropertyChanged(() => ViewPatternPropertiesOrExplorerVisibility);
				PatternActivationRequested?.Invoke(this, EventArgs.Empty);
				return;
			}

			// The selection is copied to a list before DeselectAllPatterns runs, so clearing the
			// editor's selection does not empty the set later handed to the explorer.
			var selectedPatterns = ProjectEditor.Patterns.Selected.ToList();
			// This handler removes itself on its first run, so it only fills the explorer with the
			// list from this call.
			void OnSelectedChanged(object s, EventArgs ea)
			{
				ProjectEditor.SelectedChanged -= OnSelectedChanged;
				PatternExplorer.ClearSelectedPatterns();
				PatternExplorer.SelectPatterns(selectedPatterns);
				RaisePropertyChanged(() => PatternExplorerVisibility);
				RaisePropertyChanged(() => PatternPropertiesVisibility);
				ViewPatternPropertiesOrExplorerCommand.RaiseCanExecuteChanged();
				RaisePropertyChanged(() => ViewPatternPropertiesOrExplorerHeader);
				RaisePropertyChanged(() => ViewPatternPropertiesOrExplorerVisibility);
				PatternActivationRequested?.Invoke(this, EventArgs.Empty);
			}
			// The handler is subscribed before DeselectAllPatterns so that the change raised by
			// deselecting is caught.
			ProjectEditor.SelectedChanged += OnSelectedChanged;
			ProjectEditor.DeselectAllPatterns();
		}

		/// <summary>
		/// Also requires the editor to be idle, so the command stays disabled while the editor
		/// reports it is not idle, even with a selection.
		/// </summary>
		private bool CanViewPatternPropertiesOrExplorer()
		{
			return ProjectEditor.Patterns.GetRealOrVirtualSelected().Any() &&
				   ProjectEditor.IsIdle;
		}

		public RelayCommand ViewPatternPropertiesOrExplorerCommand
		{
			get
			{
				return _viewPatternPropertiesOrExplorerCommand ??= new RelayCommand(ViewPatternPropertiesOrExplorer, CanViewPatternPropertiesOrExplorer);
			}
		}

		/// <summary>
		/// Mirrors ViewPatternPropertiesOrExplorerHeader for nest copies: a virtual selection gives
		/// the properties label, a real selection gives the explorer label, and no selection gives
		/// an empty string.
		/// </summary>
		public string ViewCopyPropertiesOrExplorerHeader
		{
			get
			{
				if (NestEditor.CurrentCopies.VirtuallySelected.Any())
				{
					return Resources.ViewProperties;
				}

				if (NestEditor.CurrentCopies.Selected.Any())
				{
					return Resources.ViewInExplorer;
				}

				return string.Empty;
			}
		}

		/// <summary>
		/// Visible when the current nest has any real or virtual copy selection, which matches the
		/// cases where the header above is not empty.
		/// </summary>
		public Visibility ViewCopyPropertiesOrExplorerVisibility
		{
			get { return this.GetVisibility(NestEditor.CurrentCopies.GetRealOrVirtualSelected().Any()); }
		}
	}
}
