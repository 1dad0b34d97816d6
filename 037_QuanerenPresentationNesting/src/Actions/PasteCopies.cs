/*
 * Pastes nesting copies from the clipboard at the mouse position. Any source pattern the project
 * lacks is first duplicated into the project with its layers mapped to the project's tool map.
 * Copies are then re-pointed at project patterns and added as new, selected items. The editor
 * stays in CommittingChanges until a one-shot ChangesCompleted handler returns it to None.
 */
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Nesting.Data;
using Quaneren.Presentation.Nesting.Properties;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Quaneren.Presentation.Core.Clipboard;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Core;
using Project = Quaneren.Core.Project;
using Pattern = Quaneren.Core.Pattern;

namespace Quaneren.Presentation.Nesting.Actions
{
	public class PasteCopies : Action
	{
		public PasteCopies(IEditor editor) : base(editor)
		{
		}

		public override string Id
		{
			get
			{
				return nameof(PasteCopies);
			}
		}

		public override IEnumerable<Profile> Profiles
		{
			get
			{
				yield return new ModifierKeyProfile(
						Id,
						Key.V,
						KeyState.Down,
						false,
						new[] { Key.LeftCtrl, Key.RightCtrl },
						ModifierKeyState.One
				);
			}
		}

		/// <summary>
		/// First throws if no project pattern has the copy's source Id. It is only called for
		/// copies whose source was found in the project.
		/// </summary>
		private Pattern FindSource(Copy copy)
		{
			return ((Project)ProjectDefinition.Project).Patterns.First(p => p.Id == copy.Source.Id);
		}

		private void AddPatternSources(AddRemovePatternsData data)
		{
			((Project)ProjectDefinition.Project).AddPatterns(data.Patterns, data.Groups);
		}

		private void RemovePatternSources(AddRemovePatternsData data)
		{
			((Project)ProjectDefinition.Project).RemovePatterns(data.Patterns);
		}

		/// <summary>
		/// Picks one of three ways to add patterns. With a ProjectEditor, the call and the report
		/// go to it. With no undo manager, the patterns go straight into the project with no
		/// history. Otherwise, the undo manager gets callbacks that remove and re-add the same
		/// patterns and groups, along with the report.
		/// </summary>
		private void AddProjectPatterns(ReadOnlyCollection<Pattern> patterns, ReadOnlyCollection<Group> groups)
		{
			var report = new AddPatternSourcesReport(patterns);

			if (ProjectEditor != null)
			{
				ProjectEditor.AddPatterns(patterns, groups, report);
			}
			else if (UndoRedoManager == null)
			{
				((Project)ProjectDefinition.Project).AddPatterns(patterns, groups);
			}
			else
			{
				UndoRedoManager.DualAction(
						new AddRemovePatternsData(patterns, groups),
						RemovePatternSources,
						AddPatternSources,
						report
				);
			}
		}

		/// <summary>
		/// Unsubscribes itself, so it runs for a single completion only.
		/// </summary>
		private void Editor_ChangesCompleted(object sender, ChangesCompletedEventArgs e)
		{
			ChangesCompleted -= Editor_ChangesCompleted;

			// ReSharper disable once ConvertToLambdaExpression
			CurrentState = new None();
		}

		public override void Execute(ProfileData data)
		{
			if (IsBusy || !CanNestPatterns)
			{
				return;
			}

			// Nothing is pasted unless the clipboard holds a copy container in
			// CopyCopies.ClipboardFormat.
			var copyContainer = ClipboardEx.GetContainerFromClipboard<ClipboardCopyContainer>(CopyCopies.ClipboardFormat);

			if (copyContainer == null)
			{
				return;
			}

			CurrentState = new CommittingChanges();

			var boundingBox = new RectangularBounds(copyContainer.Copies.Select(c => c.Location));
			// This is the offset that centers the pasted group on the cursor. For example, with
			// the copies' box center at (10,10) and the cursor at canvas point (40,25), every copy
			// moves by (30,15).
			var displacement = (Canvas.Viewer.GetCanvasPoint(InputEventManager.TrackedPoint.ToVector2()) -
					boundingBox.Center.ToVector2()).ToPoint2d();
			// Distinct matters here: each absent source is duplicated only once, and the
			// dictionary Add below would throw on a repeated key.
			var missingPatterns = copyContainer.Copies
					.Where(c => !((Project)ProjectDefinition.Project).Patterns.Any(p => p.Id == c.Source.Id))
					.Select(c => c.Source)
					.Distinct()
					.ToList();
			var replacedPatterns = new Dictionary<Pattern, Pattern>();

			if (missingPatterns.Count > 0)
			{
				var oldProjectBoundingBox =
					new RectangularBounds(((Project)ProjectDefinition.Project).Patterns.Select(p => p.GetPresentationBounds()));
				var newPatternsBoundingBox =
					new RectangularBounds(missingPatterns.Select(p => p.GetPresentationBounds()));
				// Subtracting this offset moves the duplicated patterns' combined center onto the
				// center of the existing project patterns. For example, centers of (200,0) and
				// (50,0) give an offset of (150,0), so a pattern at (210,5) lands at (60,5).
				var offset = newPatternsBoundingBox.Center - oldProjectBoundingBox.Center;
				var referenceLayer = ProjectDefinition.ToolMap.ReferenceLayer;

				foreach (var pattern in missingPatterns)
				{
					var newPattern = LayerUtilities.DuplicatePatternWithExistingLayers(
							pattern,
							copyContainer.ToolReferenceMap,
							ProjectDefinition.ToolMap,
							ProjectDefinition.ToolCollection,
							referenceLayer
					).With(location: pattern.Location - offset);

					// Keyed by the clipboard's pattern, so each copy below can swap its source for
					// the duplicate.
					replacedPatterns.Add(pattern, newPattern);
				}

				AddProjectPatterns(replacedPatterns.Values.ToReadOnly(), copyContainer.PatternGroups);
			}

			var copies = copyContainer.Copies.Select(c =>
					c.WithLocation(c.Location + displacement)
							.WithSource(replacedPatterns.TryGetValue(c.Source, out var p) ? p : FindSource(c))
			).ToReadOnly();

			if (missingPatterns.Count > 0)
			{
				// The clipboard is rewritten with copies that reference the newly added project
				// patterns. A later paste then finds them by Id and does not duplicate them again.
				CopyCopies.CopyCopiesToClipboard(copies, ProjectDefinition);
			}

			// Subscribed before AddCopies so the completion that AddCopies raises is not missed.
			ChangesCompleted += Editor_ChangesCompleted;

			AddCopies(copies, new PasteCopiesReport(copies), NewItemSelectionAction.SelectNew);
		}
	}
}
