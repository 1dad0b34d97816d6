using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Quaneren.Core;
using Quaneren.Core.Imaging;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Grades;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Controls;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Imaging;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Core.Utilities;
using Quaneren.Presentation.Nesting.Data;
using Quaneren.Presentation.Nesting.Features;
using Quaneren.Presentation.Nesting.Parameters;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;

namespace Quaneren.Presentation.Nesting
{
	public partial class NestEditor : Control, IEditor, INestEditor, IProjectBasedEditor, IResourceLifetimeManager, IView, IZoomableView
	{
		/// <summary>
		/// Gets the <see cref="Obstruction"/> areas for a <see cref="Nest">nest</see> given the obstructing copies.
		/// </summary>
		/// <param name="currentNest">The current nest to get the obstruction areas in.</param>
		/// <param name="obstructingCopies">The obstructing copies.</param>
		public List<Obstruction> GetNestingObstructions(Nest currentNest, IEnumerable<Copy> obstructingCopies)
		{
			var obstructions = new List<Obstruction>();
			obstructions.AddRange(obstructingCopies.Select(c => new Obstruction(c, false, 0, ObstructionType.ExistingCopy, ObstructionCondition.Nestle)));
			foreach (Flaw flaw in currentNest.Material.Flaws)
			{
				obstructions.Add(new Obstruction(flaw, false, 0, ObstructionType.MaterialFlaw, ObstructionCondition.Nestle));
			}

			foreach (var zone in currentNest.QualityZones)
			{
				if (zone.Grade.CanBeNested)
				{
					// Copies are checked against this predicate one at a time. It returns true
					// only when the copy carries a grade property whose quality is below this
					// zone's grade quality. Copies with no grade property always get false.
					obstructions.Add(new Obstruction(zone, false, 0, ObstructionType.MaterialFlaw, ObstructionCondition.Nestle, c =>
					{
						var gradeProperty = c.Source.ExtendedPatternProperties.GetProperty<PatternGradeProperty>();
						if (gradeProperty == null)
						{
							return false;
						}
						else
						{
							return gradeProperty.Grade.Quality < zone.Grade.Quality;
						}
					}));
				}
				else
				{
					obstructions.Add(new Obstruction(zone, false, 0, ObstructionType.MaterialFlaw, ObstructionCondition.Nestle));
				}
			}

			NonnegativeDouble nestEdgeSpacing = this.NestDataQuerySource.GetEdgeSpacing();
			// Inverting the hide perimeter gives the areas outside the usable region. Each one
			// becomes an edge obstacle kept at the edge spacing from the whole material.
			foreach (var hideArea in currentNest.HidePerimeter.InvertPerimeter())
			{
				obstructions.Add(new Obstruction(hideArea, true, nestEdgeSpacing, ObstructionType.NestPerimeter, ObstructionCondition.Always));
			}

			return obstructions;
		}

		/// <summary>
		/// Nestles <paramref name="copies"/> and replaces the copies with their nestled counterparts.
		/// </summary>
		/// <param name="copies">The copies to nestle within the nest.</param>
		/// <param name="displacement">The vector of displacement of the copies within the nest per iteration.</param>
		/// <param name="report">The <see cref="OperationReport">report</see> that generated the action.</param>
		public void NestleCopies(IEnumerable<Copy> copies, Point2d displacement, OperationReport report)
		{
			Nest currentNest = this.Project.CurrentNest;
			ReadOnlyCollection<Copy> oldCopies = copies.ToReadOnly();
			// The copies being moved are excluded so they do not obstruct themselves. Only the
			// remaining copies in the nest act as pattern obstacles.
			var nestingObstructions = GetNestingObstructions(currentNest, currentNest.Copies.Except(oldCopies));
			RectangularBounds nestBounds = GetNestBoundsWithEdgeSpacing();

			ReadOnlyDictionary<Copy, Copy> newCopies = NestHelpers.NestCopies(new NestingArguments(oldCopies, nestingObstructions, nestBounds, currentNest.HidePerimeter, NestDataQuerySource.GetCopySpacing()), displacement, ignoreMaterialGrading: true, lockCopyHorizontalGridToMaterialPattern: !SnapCopiesToMaterialPatternHorizontal);
			ReadOnlyCollection<Copy> keys = newCopies.Keys.ToReadOnly();
			ReadOnlyCollection<Copy> values = newCopies.Values.ToReadOnly();
			this.ReplaceCopies(keys, values, report);
		}

		/// <summary>
		/// Nestles <paramref name="copies"/> and replaces the copies with their nestled and compacted counterparts.
		/// </summary>
		/// <param name="copies">The copies to nestle and compact within the nest.</param>
		/// <param name="displacement">The vector of displacement of the copies within the nest per iteration.</param>
		/// <param name="report">The <see cref="OperationReport">report</see> that generated the action.</param>
		public void NestleAndCompactCopies(IEnumerable<Copy> copies, Point2d displacement, OperationReport report)
		{
			Dictionary<Copy, Copy> newCopies = this.GetNestledAndCompactedCopies(copies, displacement);
			ReadOnlyCollection<Copy> oldCopies = newCopies.Keys.ToList().AsReadOnly();
			ReadOnlyCollection<Copy> compactedCopies = newCopies.Values.ToList().AsReadOnly();
			this.ReplaceCopies(oldCopies, compactedCopies, report);
		}

		/// <summary>
		/// Gets the <paramref name="copies"/> nestled and compacted based on the <paramref name="displacement"/>.
		/// </summary>
		/// <param name="copies">The copies to nestle and compact within the nest.</param>
		/// <param name="displacement">The vector of displacement of the copies within the nest per iteration.</param>
		public Dictionary<Copy, Copy> GetNestledAndCompactedCopies(IEnumerable<Copy> copies, Point2d displacement)
		{
			Nest currentNest = this.Project.CurrentNest;
			RectangularBounds nestBounds = GetNestBoundsWithEdgeSpacing();
			NonnegativeDouble copySpacing = NestDataQuerySource.GetCopySpacing();

			var validCopies = copies.ToList();
			// Keys stay the original copies for the caller's replacement, while the values hold
			// each copy's latest position.
			var newCopies = validCopies.ToDictionary(c => c, c => c);

			// This runs at most one pass per copy. With 3 copies there are at most 3 passes, and
			// it stops early once a pass moves nothing. An empty input skips the loop and returns
			// an empty dictionary.
			for (int i = 0; i < validCopies.Count; i++)
			{
				// This is taken once at the start of each pass. A copy moved earlier in the same
				// pass still collides at its start-of-pass position, and its new position only
				// counts from the next pass.
				var collisionCopies = currentNest.Copies.Except(newCopies.Keys).Concat(newCopies.Values).ToList();
				var oldNewCopies = newCopies.Values.ToList();

				foreach (Copy copy in validCopies)
				{
					Copy[] copiesToNest = { newCopies[copy] };

					// The copy being nestled is excluded so it is not blocked by its own current
					// position.
					var obstructions = GetNestingObstructions(currentNest, collisionCopies.Except(copiesToNest));
					ReadOnlyDictionary<Copy, Copy> currCopy = NestHelpers.NestCopies(new NestingArguments(copiesToNest, obstructions, nestBounds, currentNest.HidePerimeter, copySpacing), displacement, true, false);
					newCopies[copy] = currCopy.Values.First();
				}

				// Each copy's position is compared with its position at the start of this pass.
				// Identical locations everywhere mean the layout has settled.
				if (newCopies.Values.Zip(oldNewCopies, (c1, c2) => new Tuple<Copy, Copy>(c1, c2)).All(t => t.Item1.Location == t.Item2.Location)) // break out of loop if no change was made
				{
					break;
				}
			}

			return newCopies;
		}

		/// <summary>
		/// Adds <paramref name="copies"/> to the current <see cref="Nest">nest</see>.
		/// </summary>
		/// <param name="copies">The copies to add within the nest.</param>
		/// <param name="report">The <see cref="OperationReport">report</see> that generated the action.</param>
		/// <param name="selectionAction">The <see cref="NewItemSelectionAction"/> to take on <paramref name="copies">copies</paramref> that are already selected.</param>
		public void AddCopies(ReadOnlyCollection<Copy> copies, OperationReport report, NewItemSelectionAction selectionAction = NewItemSelectionAction.SelectNew)
		{
			// When nesting is not allowed, ChangesCompleted is still raised with false, so
			// listeners waiting for completion are released without any change.
			if (!this.CanNestPatterns)
			{
				this.ChangesCompleted?.Invoke(this, new ChangesCompletedEventArgs(null, false));
				return;
			}

			// Existing selections are cleared before the nest is replaced, so only the added
			// copies can end up selected.
			if (selectionAction == NewItemSelectionAction.SelectOnlyNew)
			{
				DeselectAllCopies();
			}

			Nest currentNest = this.Project.CurrentNest;
			Nest newNest = currentNest.With(null, currentNest.Copies.Concat(copies));
			this.ReplaceNestWithMixedChanges(currentNest, newNest, copies, report, selectionAction);
		}

		/// <summary>
		/// Removes <paramref name="copies"/> from the current <see cref="Nest">nest</see>.
		/// </summary>
		/// <param name="copies">The copies to remove from the nest.</param>
		/// <param name="report">The <see cref="OperationReport">report</see> that generated the action.</param>
		public void RemoveCopies(ReadOnlyCollection<Copy> copies, OperationReport report)
		{
			if (!this.CanNestPatterns)
			{
				this.ChangesCompleted?.Invoke(this, new ChangesCompletedEventArgs(null, false));
				return;
			}

			Nest currentNest = this.Project.CurrentNest;
			Nest newNest = currentNest.With(null, currentNest.Copies.Except(copies));
			this.ReplaceNestWithMixedChanges(currentNest, newNest, copies, report, NewItemSelectionAction.SelectOnlyNew);
		}

		/// <summary>
		/// Removes all patternCopies from every <see cref="Nest">nest</see> in project.
		/// </summary>
		/// <param name="patterns">The patterns to remove from the nest.</param>
		/// <param name="report">The <see cref="OperationReport">report</see> that generated the action.</param>
		public void RemoveAllPatternCopies(IReadOnlyCollection<Pattern> patterns, OperationReport report)
		{
			if (!this.CanNestPatterns)
			{
				this.ChangesCompleted?.Invoke(this, new ChangesCompletedEventArgs(null, false));
				return;
			}

			var nestsBeforeReplace = new Dictionary<Nest, Nest>();
			List<Copy> copies = new List<Copy>();

			foreach (Nest nest in this.Project.Nests)
			{
				List<Copy> nestCopies = new List<Copy>();
				// A copy matching several patterns is added once per pattern it references.
				foreach (Pattern pattern in patterns)
				{
					nestCopies.AddRange(nest.Copies.Where(c => c.Source.References(pattern)));
				}

				if (nestCopies.Any())
				{
					copies.AddRange(nestCopies);
					// Each affected nest maps to its replacement without the matching copies.
					// Nests with no matching copies are left out and are not touched.
					nestsBeforeReplace.Add(nest, nest.With(null, nest.Copies.Except(nestCopies)));
				}
			}

			this.ReplaceNestsWithMixedChanges(nestsBeforeReplace, copies, report, NewItemSelectionAction.SelectNew);
		}

		/// <summary>
		/// Replaces <paramref name="oldCopies"/> with <paramref name="newCopies"/> in the current <see cref="Nest">nest</see>.
		/// </summary>
		/// <param name="oldCopies">The copies to remove from the nest.</param>
		/// <param name="newCopies">The copies to add within the nest.</param>
		/// <param name="report">The <see cref="OperationReport">report</see> that generated the action.</param>
		public void ReplaceCopies(ReadOnlyCollection<Copy> oldCopies, ReadOnlyCollection<Copy> newCopies, OperationReport report)
		{
			if (!this.CanNestPatterns)
			{
				this.ChangesCompleted?.Invoke(this, new ChangesCompletedEventArgs(null, false));
				return;
			}

			// RestoreCopies is the undo step and ReplaceCopies the redo step. Both receive the
			// same data instance, so the nests cached on first execution are shared.
			this.UndoRedoManager.DualAction(new ReplaceCopiesData(oldCopies, newCopies, report), this.RestoreCopies, this.ReplaceCopies, report);
		}

		/// <summary>
		/// Replaces the <see cref="Copy"/> instances in the specified <see cref="ReplaceCopiesData"/> instance with new copies in the current nest.
		/// </summary>
		/// <param name="data">A <see cref="ReplaceCopiesData"/> instance containing the copies to be replaced.</param>
		private void ReplaceCopies(ReplaceCopiesData data)
		{
			// These are filled on the first run and kept in the data. Redo then swaps the same
			// nest instances, and undo can replace NewNest with OldNest by identity.
			if (data.OldNest == null)
			{
				data.OldNest = this.Project.CurrentNest;
			}

			if (data.NewNest == null)
			{
				data.NewNest = data.OldNest.With(null, data.OldNest.Copies.Except(data.OldCopies).Concat(data.NewCopies));
			}

			this.Project.ReplaceNest(data.OldNest, data.NewNest);

			if (data.Report is FlipCopiesReport || data.Report is ResetCopyFlipReport)
			{
				this.ProjectEditor?.UpdatePatternFlipIcon(data.NewCopies.Select(c => c.Source).Distinct());
			}

			this.UndoRedoManager.PreventExecutionFrom(this);
			// Visual lookups use the old nest because the visuals still belong to it until the
			// rebuild is applied.
			this.Canvas.RequestChanges(new RebuildVisualsInNest(this.GetVisualBuildingDependencies(), this.Backgrounds[data.OldNest], this.Materials[data.OldNest], this.Copies[data.OldNest], data.OldCopies, data.NewCopies, data.OldNest, data.NewNest, GeometryResourceGeneration.New));
		}

		/// <summary>
		/// Restores the <see cref="Copy"/> instances in the specified <see cref="ReplaceCopiesData"/> to the previous state in the current nest.
		/// </summary>
		/// <param name="data">A <see cref="ReplaceCopiesData"/> instance containing the copies to be restored.</param>
		private void RestoreCopies(ReplaceCopiesData data)
		{
			this.Project.ReplaceNest(data.NewNest, data.OldNest);

			if (data.Report is FlipCopiesReport)
			{
				this.ProjectEditor?.UpdatePatternFlipIcon(data.OldCopies.Select(c => c.Source).Distinct());
			}

			this.UndoRedoManager.PreventExecutionFrom(this);
			// Here the roles are reversed: visuals are looked up by the new nest and rebuilt back
			// to the old one.
			this.Canvas.RequestChanges(new RebuildVisualsInNest(this.GetVisualBuildingDependencies(), this.Backgrounds[data.NewNest], this.Materials[data.NewNest], this.Copies[data.NewNest], data.NewCopies, data.OldCopies, data.NewNest, data.OldNest, GeometryResourceGeneration.New));
		}

		#region Nested Methods

		/// <summary>
		/// Adds the image from image source to the project.
		/// </summary>
		/// <param name="data">The <see cref="AddImageData"/> which is used to replace the image.</param>
		private void AddImage(AddImageData data)
		{
			// The image source is null until RemoveImage has stored one, so the first run skips
			// re-adding it.
			if (data.ImageSource != null)
			{
				this.NestImageProvider.AddImageFromSource(data.Nest, data.ImageSource);
			}

			this.ProjectEditor?.Brushes.TryAddMaterial(data.Nest.Material.Template, this.Canvas);

			this.Project.AddNest(data.Nest, false);
			// The template is registered only once, sized from this nest's length.
			if (!this.Project.Materials.Templates.Any(t => t.Equals(data.Nest.Material.Template)))
			{
				this.Project.AddMaterialTemplate(data.Nest.Material.Template, data.Nest.Length);
			}

			// The template is set before the current nest so the material selection matches the
			// new nest.
			this.Project.CurrentMaterialTemplate = data.Nest.Material.Template;
			this.Project.CurrentNest = data.Nest;
			this.ProjectMaterialSource.OnMaterialReplaced(this.Project);
		}

		/// <summary>
		/// Removes the image from the project.
		/// </summary>
		/// <param name="data">The <see cref="AddImageData"/> that contains the original image.</param>
		private void RemoveImage(AddImageData data)
		{
			// The removed image is kept in the data so a later redo can re-add it through
			// AddImage.
			data.ImageSource = this.NestImageProvider.RemoveImage(data.Nest);
			this.ProjectEditor?.Brushes.RemoveMaterial(data.Nest.Material.Template);
			// When this is the only nest using the template, the template itself is removed.
			// Otherwise only the nest is removed and the template stays for the other nests.
			if (this.Project.Nests.Count(n => n.Material.Template.Equals(data.Nest.Material.Template)) == 1)
			{
				this.Project.RemoveMaterialTemplate(data.Nest.Material.Template);
			}
			else
			{
				this.Project.RemoveNest(data.Nest);
			}

			// After removal, the material selection returns to the nest that was current when the
			// image was added.
			this.Project.CurrentMaterialTemplate = data.OriginalMaterial.Template;
			this.ProjectMaterialSource.OnMaterialReplaced(this.Project);
		}

		/// <summary>
		/// This is called for an operation leaving the undo history. It disposes the image each
		/// kind of operation still owns.
		/// </summary>
		private static void CleanupImage(Operation operation)
		{
			switch (operation)
			{
				case DualActionOperation<AddImageData> dualActionOperation:
					dualActionOperation.Item.ImageSource?.Dispose();
					break;
				case DualActionOperation<ReplaceImageData> dualActionOperation:
					dualActionOperation.Item.NewImageSource?.Dispose();
					break;
			}
		}

		#endregion

		/// <summary>
		/// Call the <see cref="AddImage(AddImageData)"/> method during the project event <see cref="Manager.DualAction{T}(T, Action{T}, Action{T}, OperationReport, CleanupAction)">UndoRedoManager.DualAction{T}(T, Action{T}, Action{T}, OperationReport)</see>.
		/// </summary>
		/// <param name="nest">The <see cref="Nest"/>.</param>
		/// <param name="report">The <see cref="OperationReport">report</see> that generated the action.</param>
		public void AddImage(Nest nest, OperationReport report)
		{
			// The current nest is recorded first so undo can restore its material template.
			this.UndoRedoManager.DualAction(
				new AddImageData(this.Project.CurrentNest, nest),
				this.RemoveImage,
				this.AddImage,
				report,
				CleanupImage);
		}
	}
}
