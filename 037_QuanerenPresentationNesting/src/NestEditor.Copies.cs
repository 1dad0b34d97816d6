/*
 * Adds, removes and replaces nests in the project as undoable operations, and keeps the per-nest
 * visual dictionaries (Backgrounds, Materials, Flaws, Copies, SpatialGrids) and the material
 * brushes in step with the project model. Public methods put their inputs into a data object and
 * give UndoRedoManager either a pair of inverse private methods (DualAction: undo first, then do)
 * or one method (SingleAction), so the same code runs for do, undo and redo. The private methods
 * change the Project first, then refresh pattern fills and flip icons through ProjectEditor when
 * it is present, and then ask Canvas to build, rebuild or dispose visuals.
 */
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Core.Imaging;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Grades;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Parameters;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Nesting.Data;
using Quaneren.Presentation.Nesting.Parameters;
using Quaneren.Presentation.Nesting.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Numerics;
using System.Windows;

namespace Quaneren.Presentation.Nesting
{
    partial class NestEditor
    {
        /// <summary>
        /// Moves the project from OldNest to NewNest. When the old nest is the only one using its
        /// material template, the whole template and its brush are dropped instead of just the
        /// nest. Both counts run before the project changes, so they agree.
        /// </summary>
        private void ReplaceImageNest(ReplaceImageData data)
        {
            if (ProjectEditor is not null)
            {
                if (Project.Nests.Count(n => n.Material.Template.Equals(data.OldNest.Material.Template)) == 1)
                {
                    ProjectEditor.Brushes.RemoveMaterial(data.OldNest.Material.Template);
                }
                // The brush for the new template is added whether or not the template is new, and
                // this happens before the project itself changes.
                ProjectEditor.Brushes.TryAddMaterial(data.NewNest.Material.Template, Canvas);
            }

            if (Project.Nests.Count(n => n.Material.Template.Equals(data.OldNest.Material.Template)) == 1)
            {
                Project.RemoveMaterialTemplate(data.OldNest.Material.Template);
            }
            else
            {
                Project.RemoveNest(data.OldNest);
            }

            Project.AddNest(data.NewNest, false);

            // The new nest's template is registered only if no equal template exists yet, and it
            // uses the new nest's length.
            if (!Project.Materials.Templates.Any(t => t.Equals(data.NewNest.Material.Template)))
            {
                Project.AddMaterialTemplate(data.NewNest.Material.Template, data.NewNest.Length);
            }

            // The current template is set before the current nest so that the nest belongs to the
            // selected material.
            Project.CurrentMaterialTemplate = data.NewNest.Material.Template;
            Project.CurrentNest = data.NewNest;

            ProjectMaterialSource.OnMaterialReplaced(Project);
        }

        private void ReplaceImage(ReplaceImageData data)
        {
            // The removed image source is stored on the data so that RestoreImage can put it back
            // on undo. On redo, NewImageSource holds whatever RestoreImage took off the new nest.
            data.OldImageSource = NestImageProvider.RemoveImage(data.OldNest);

            if (data.NewImageSource != null)
            {
                NestImageProvider.AddImageFromSource(data.NewNest, data.NewImageSource);
            }

            ReplaceImageNest(data);
        }

        /// <summary>
        /// Undo of ReplaceImage. It saves the new nest's image, restores the old one, and then
        /// applies the nest change through data.ReverseChanges() rather than through data itself.
        /// </summary>
        private void RestoreImage(ReplaceImageData data)
        {
            data.NewImageSource = NestImageProvider.RemoveImage(data.NewNest);

            if (data.OldImageSource != null)
            {
                NestImageProvider.AddImageFromSource(data.OldNest, data.OldImageSource);
            }

            ReplaceImageNest(data.ReverseChanges());
        }

        public void ReplaceImage(Nest oldNest, Nest newNest, OperationReport report)
        {
            // RestoreImage is the undo, ReplaceImage is the do, and CleanupImage is passed as the
            // cleanup step.
            UndoRedoManager.DualAction(new ReplaceImageData(oldNest, newNest), RestoreImage, ReplaceImage, report, CleanupImage);
        }
        #region Nest add/remove

        /// <summary>
        /// Adds a nest back, either for the public AddNest or as undo of RemoveNest. An index of -1
        /// or one past the end of the template's nest list appends the nest, which becomes current
        /// only when IsCurrentNest is set. Any valid index inserts it and always makes it current.
        /// For example, with 3 nests on the template, index 5 appends and index 1 inserts at
        /// position 1.
        /// </summary>
        private void AddNest(RemoveNestData data)
        {
            ProjectEditor?.Brushes.TryAddMaterial(data.IndexedNest.Nest.Material.Template, Canvas);

            bool setCurrentNest;

            if (data.IndexedNest.Index == -1 || Project.GetNests(data.IndexedNest.Nest.Material.Template).Count <= data.IndexedNest.Index)
            {
                Project.AddNest(data.IndexedNest.Nest, false);
                setCurrentNest = data.IsCurrentNest;
            }
            else
            {
                Project.InsertNest(data.IndexedNest.Nest.Material.Template, data.IndexedNest.Index, data.IndexedNest.Nest);
                setCurrentNest = true;
            }

            // A nest with HidePerimeter set can bring its own material template back, so the
            // template is re-registered if needed and selected, and the nest is forced to be
            // current.
            if (data.IndexedNest.Nest.HidePerimeter is not null)
            {
                if (!Project.Materials.Templates.Any(t => t.Equals(data.IndexedNest.Nest.Material.Template)))
                {
                    Project.AddMaterialTemplate(data.IndexedNest.Nest.Material.Template, data.IndexedNest.Nest.Length);
                }

                Project.CurrentMaterialTemplate = data.IndexedNest.Nest.Material.Template;
                setCurrentNest = true;
            }

            if (setCurrentNest)
            {
                Project.CurrentNest = data.IndexedNest.Nest;
            }

            // HidePerimeter nests refresh through OnMaterialReplaced. All others get their visuals
            // built by the canvas.
            if (data.IndexedNest.Nest.HidePerimeter is not null)
            {
                ProjectMaterialSource.OnMaterialReplaced(Project);
            }
            else
            {
                ProjectEditor?.UpdatePatternPerimeterFills();
                ProjectEditor?.UpdatePatternFlipIcon(null);

                UndoRedoManager.PreventExecutionFrom(this);

                var parameter = new BuildVisualsForNewNest(GetVisualBuildingDependencies(), data.IndexedNest.Nest);

                Canvas.RequestChanges(parameter);
            }
        }

        /// <summary>
        /// Records whether the nest was current so that the undo step (AddNest) can restore that.
        /// When a HidePerimeter nest is the last one on its template, the template and brush are
        /// removed and the first remaining template is selected. This needs at least one template
        /// to be left.
        /// </summary>
        private void RemoveNest(RemoveNestData data)
        {
            data.IsCurrentNest = Project.CurrentNest.References(data.IndexedNest.Nest);

            if (data.IndexedNest.Nest.HidePerimeter is not null && Project.Nests.Count(n => n.Material.Template.Equals(data.IndexedNest.Nest.Material.Template)) == 1)
            {
                ProjectEditor?.Brushes.RemoveMaterial(data.IndexedNest.Nest.Material.Template);
                Project.RemoveMaterialTemplate(data.IndexedNest.Nest.Material.Template);
                Project.CurrentMaterialTemplate = Project.Materials.Templates[0];

                ProjectMaterialSource.OnMaterialReplaced(Project);
            }
            else
            {
                // PreviousNestIndex is the project-wide index of the nest that was current when
                // the add was recorded. It is passed along to the project's removal.
                Project.RemoveNest(data.IndexedNest.Nest, data.PreviousNestIndex);

                if (data.IsCurrentNest)
                {
                    // SelectMany is lazy and reads Copies[nest]. It has to be consumed before the
                    // Copies entry is removed further down.
                    IEnumerable<RenderDescription> descriptions = data.IndexedNest.Nest.Copies.SelectMany(c => Copies[data.IndexedNest.Nest][c].RenderDescriptions);

                    Canvas.RemoveRenderDescriptions(descriptions, false);
                }

                Backgrounds.Remove(data.IndexedNest.Nest);
                Materials.Remove(data.IndexedNest.Nest);
                Flaws.Remove(data.IndexedNest.Nest);
                Copies.Remove(data.IndexedNest.Nest);
                SpatialGrids.Remove(data.IndexedNest.Nest);

                // Hide any copy-info tips that currently exist. This prevents cases where
                // one nests, A, is sitting slightly "above" another nest, B, and where the copy-info
                // tip for A is currently being shown but B has its own copy-info tip visible as a result of the
                // deletion of A actually swapping the location of the two tips in the grid.

                CopyInfoTipView.Visibility = Visibility.Hidden;
                // Passing null to BeginAnimation clears any running opacity animation, which could
                // otherwise keep changing the hidden tip.
                CopyInfoTipView.BeginAnimation(OpacityProperty, null);

                if (data.IsCurrentNest)
                {
                    // Project.CurrentNest is read after the removal, so the visuals switch to
                    // whatever nest the project now treats as current.
                    ChangeCurrentVisuals(Project.CurrentNest);
                }

                ProjectEditor?.UpdatePatternPerimeterFills();
                ProjectEditor?.UpdatePatternFlipIcon(null);
            }
        }

        /// <summary>
        /// Duplicates are rejected before anything is recorded. Index -1 makes the do step append
        /// the nest. PreviousNestIndex stores the current nest's position in the whole project for
        /// use by the undo removal.
        /// </summary>
        public void AddNest(Nest nest, bool isCurrentNest, OperationReport report)
        {
            if (Project.Nests.Contains(nest))
            {
                throw new InvalidOperationException("Nest already part of project.");
            }

            UndoRedoManager.DualAction(
               new RemoveNestData(new IndexedNest(nest, -1))
               {
                   IsCurrentNest = isCurrentNest,
                   PreviousNestIndex = Project.Nests.IndexOf(Project.CurrentNest)
               },
                RemoveNest, AddNest, report, null);
        }

        /// <summary>
        /// Fails with a message that lists the project's nests. For nests A and B, the text grows
        /// to "Existing nests: A, B," and TrimEnd turns it into "Existing nests: A, B".
        /// </summary>
        public void RemoveNest(Nest nest, OperationReport report)
        {
            if (!Project.Nests.Contains(nest))
            {
                string existingNests = "Existing nests:";

                if (Project.Nests.Any())
                {
                    existingNests = Project.Nests.Aggregate(existingNests, (current, existingNest) => current + " " + existingNest.Name + ",");
                    existingNests = existingNests.TrimEnd(',');
                }
                else
                {
                    existingNests = "Project has no nests.";
                }

                throw new InvalidOperationException("Nest \"" + nest.Name + "\" is not part of project. " + existingNests);
            }

            // The stored index is the position within the nest's own material template, not within
            // the whole project. The undo step (AddNest) re-inserts the nest there.
            int index = Project.GetNests(nest.Material.Template).IndexOf(nest);

            var indexedNest = new IndexedNest(nest, index);

            UndoRedoManager.DualAction(new RemoveNestData(indexedNest), AddNest, RemoveNest, report, null);
        }

        /// <summary>
        /// Do step for a new empty nest. It appends the nest, makes it current and requests its
        /// visuals.
        /// </summary>
        private void AddEmptyNest(Nest nest)
        {
            Project.AddNest(nest, false);

            Project.CurrentNest = nest;

            UndoRedoManager.PreventExecutionFrom(this);

            var parameter = new BuildVisualsForNewNest(GetVisualBuildingDependencies(), nest);

            Canvas.RequestChanges(parameter);

            ProjectEditor?.UpdatePatternFlipIcon(null);
        }

        /// <summary>
        /// Undo step for AddEmptyNest. Disposal runs inside a canvas request through
        /// ResourceLifetimeManager, and the Copies visuals are disposed only when that manager
        /// references this editor. The dictionary entries are removed in a queued dispatch instead
        /// of immediately, because the disposal lambda looks them up by key.
        /// </summary>
        private void RemoveEmptyNest(Nest nest)
        {
            Project.RemoveNest(nest);

            Canvas.RequestChanges(
            [
                new LocalFunctionParameter<IResourceLifetimeManager>(m =>
                {
                    Backgrounds[nest].Dispose();
                    Materials[nest].Dispose();
                    Flaws[nest].Dispose();

                    if(m.References(this))
                    {
                        Copies[nest].Dispose();
                    }
                }, ResourceLifetimeManager),
            ]);
            
            Canvas.QueueDispatch(() =>
            {
                Backgrounds.Remove(nest);
                Materials.Remove(nest);
                Flaws.Remove(nest);
                Copies.Remove(nest);
                SpatialGrids.Remove(nest);
            });

            ChangeCurrentVisuals(Project.CurrentNest);

            ProjectEditor?.UpdatePatternFlipIcon(null);
        }

        /// <summary>
        /// The new nest copies the current nest's material without flaws, has no copies, and takes
        /// the current nest's TargetBiteSize.
        /// </summary>
        public void AddEmptyNest(string name)
        {
            Nest modelledOn = Project.CurrentNest;

            var nest = new Nest(modelledOn.Material.WithFlaws(new FlawCollection()), new List<Copy>(), name, modelledOn.TargetBiteSize, 1);

            var report = new NewEmptyNestReport();

            UndoRedoManager.DualAction(nest, RemoveEmptyNest, AddEmptyNest, report, null);
        }

        public event EventHandler NestsOnCurrentMaterialChanged;

        /// <summary>
        /// Undo of RemoveNestsOnCurrentMaterial. The placeholder nest left in the material's first
        /// slot is replaced by the first original nest, and the others are appended in their stored
        /// order. The canvas is then rebuilt completely.
        /// </summary>
        private void AddNestsToCurrentMaterial(RemoveAllNestsData data)
        {
            Project.ReplaceNest(Project.CurrentMaterialNests[0], data.Nests.First());

            foreach (Nest nest in data.Nests.Skip(1))
            {
                Project.AddNest(nest, false);
            }

            Project.CurrentNest = data.CurrentNest;

            ProjectEditor?.UpdatePatternPerimeterFills();
            ProjectEditor?.UpdatePatternFlipIcon(null);

            RebuildCanvas();

            NestsOnCurrentMaterialChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The material always keeps one nest. The first original nest is swapped for a fresh,
        /// flawless nest without copies, named from the resource Default1, and the others are
        /// removed. Each redo creates a new placeholder, and the undo replaces whatever is in the
        /// first slot.
        /// </summary>
        private void RemoveNestsOnCurrentMaterial(RemoveAllNestsData data)
        {
            // Keep the first nest, remove all the rest:

            foreach (Nest nest in data.Nests.Skip(1))
            {
                Project.RemoveNest(nest);
            }

            var newNest = new Nest(data.Nests[0].Material.WithFlaws(new FlawCollection()), new List<Copy>(), Properties.Resources.Default1, data.Nests[0].TargetBiteSize, 1);

            Project.ReplaceNest(data.Nests[0], newNest);

            ProjectEditor?.UpdatePatternPerimeterFills();
            ProjectEditor?.UpdatePatternFlipIcon(null);

            RebuildCanvas();

            NestsOnCurrentMaterialChanged?.Invoke(this, EventArgs.Empty);
        }

        public void RemoveAllNestsOnCurrentMaterial(OperationReport report)
        {
            // Snapshots the material's nests and the current nest so that the undo can restore
            // both.
            var data = new RemoveAllNestsData(Project.CurrentMaterialNests, Project.CurrentNest);

            UndoRedoManager.DualAction(data, AddNestsToCurrentMaterial, RemoveNestsOnCurrentMaterial, report, null);
        }

        /// <summary>
        /// Undo of RemoveEmptyNestsOnCurrentMaterial. Entries are stored in ascending index order,
        /// so earlier inserts rebuild the positions of later ones. For example, [E0, A, E2] became
        /// [A]: E0 is inserted at 0, giving [E0, A], and E2's index 2 equals the count, so it is
        /// appended.
        /// </summary>
        private void AddEmptyNestsToCurrentMaterial(ReadOnlyCollection<IndexedNest> indexedNests)
        {
            UndoRedoManager.PreventExecutionFrom(this);

            // A nest kept on the material during removal is still in the project and is skipped.
            List<IndexedNest> missingNests = indexedNests.Where(i => !Project.Nests.Contains(i.Nest)).ToList();

            foreach (IndexedNest indexedNest in missingNests)
            {
                if (indexedNest.Index == -1 || Project.GetNests(indexedNest.Nest.Material.Template).Count <= indexedNest.Index)
                {
                    Project.AddNest(indexedNest.Nest, false);
                }
                else
                {
                    Project.InsertNest(indexedNest.Nest.Material.Template, indexedNest.Index, indexedNest.Nest);
                }
            }

            // Visuals are built only for the nests that were actually re-added.
            var parameter = new BuildVisualsForNewNests(GetVisualBuildingDependencies(), missingNests.Select(i => i.Nest));

            Canvas.RequestChanges(parameter);

            NestsOnCurrentMaterialChanged?.Invoke(this, EventArgs.Empty);
        }

        private void RemoveEmptyNestsOnCurrentMaterial(ReadOnlyCollection<IndexedNest> indexedNests)
        {
            foreach (IndexedNest indexedNest in indexedNests)
            {
                // A nest is skipped only when it is the last one on the material. For example,
                // with two empty nests [E0, E1], E0 is removed and E1 stays.
                if (Project.CurrentMaterialNests.Count != 1 || !Project.CurrentMaterialNests[0].References(indexedNest.Nest))
                {
                    Project.RemoveNest(indexedNest.Nest);

                    // The disposal reads Backgrounds, Materials and Flaws, so those three entries
                    // are removed later in a queued dispatch. Copies and SpatialGrids are dropped
                    // right away without disposal.
                    Canvas.RequestChanges(
                    [
                        new LocalFunctionParameter(() =>
                        {
                            Backgrounds[indexedNest.Nest].Dispose();
                            Materials[indexedNest.Nest].Dispose();
                            Flaws[indexedNest.Nest].Dispose();
                        }),
                    ]);
                    
                    Canvas.QueueDispatch(() =>
                    {
                        Backgrounds.Remove(indexedNest.Nest);
                        Materials.Remove(indexedNest.Nest);
                        Flaws.Remove(indexedNest.Nest);
                    });
                    
                    Copies.Remove(indexedNest.Nest);
                    SpatialGrids.Remove(indexedNest.Nest);
                }
            }

            ChangeCurrentVisuals(Project.CurrentNest);

            NestsOnCurrentMaterialChanged?.Invoke(this, EventArgs.Empty);
        }

        public void RemoveAllEmptyNestsOnCurrentMaterial(OperationReport report)
        {
            // ToList fixes the list before any removal, so every index is the position on the
            // material at recording time, in ascending order.
            var indexedNests = Project.CurrentMaterialNests
                .Where(n => n.Copies.Count == 0)
                .Select(n => new IndexedNest(n, Project.CurrentMaterialNests.IndexOf(n)))
                .ToList()
                .AsReadOnly();

            UndoRedoManager.DualAction(indexedNests, AddEmptyNestsToCurrentMaterial, RemoveEmptyNestsOnCurrentMaterial, report, null);
        }
        #endregion

        #region Replace all nests

        private void ReplaceAllNests(IReadOnlyList<Nest> oldNests, IReadOnlyList<Nest> newNests)
        {
            // The new current nest is chosen before the project's nests are replaced, and it is
            // then handed to the visual rebuild.
            Nest isCurrentNest = Project.GetNewCurrentNest(newNests);

            Project.ReplaceAllNests(newNests);

            ProjectEditor?.UpdatePatternPerimeterFills();
            ProjectEditor?.UpdatePatternFlipIcon(null);

            UndoRedoManager.PreventExecutionFrom(this);

            var parameter = new RebuildVisualsForAllNests(GetVisualBuildingDependencies(), oldNests, newNests, isCurrentNest);

            Canvas.RequestChanges(parameter);
        }

        public void ReplaceAllNests(IReadOnlyList<Nest> oldNests, IReadOnlyList<Nest> newNests, OperationReport report)
        {
            // When nest properties are locked, nothing is changed or recorded.
            if (!CanChangeNestProperties)
            {
                return;
            }

            UndoRedoManager.SingleAction(oldNests, newNests, ReplaceAllNests, report);
        }

        /// <summary>
        /// Same flow as ReplaceAllNests, but it goes through the project's material-level
        /// replacement.
        /// </summary>
        private void ReplaceAllMaterialNests(IReadOnlyList<Nest> oldNests, IReadOnlyList<Nest> newNests)
        {
            Nest isCurrentNest = Project.GetNewCurrentNest(newNests);

            Project.ReplaceAllMaterialNests(newNests);

            ProjectEditor?.UpdatePatternPerimeterFills();
            ProjectEditor?.UpdatePatternFlipIcon(null);

            UndoRedoManager.PreventExecutionFrom(this);

            var parameter = new RebuildVisualsForAllNests(GetVisualBuildingDependencies(), oldNests, newNests, isCurrentNest);

            Canvas.RequestChanges(parameter);
        }

        public void ReplaceAllMaterialNests(IReadOnlyList<Nest> oldNests, IReadOnlyList<Nest> newNests, OperationReport report)
        {
            UndoRedoManager.SingleAction(oldNests, newNests, ReplaceAllMaterialNests, report);
        }
        #endregion

        #region Replace single nest

        private void ReplaceNest(Nest oldNest, Nest newNest)
        {
            // The copy lists are captured before the project swap, so the rebuild gets the old and
            // new copies separately.
            ReadOnlyCollection<Copy> oldCopies = oldNest.Copies, newCopies = newNest.Copies;

            Project.ReplaceNest(oldNest, newNest);

            ProjectEditor?.UpdatePatternPerimeterFills();
            ProjectEditor?.UpdatePatternFlipIcon(null);

            UndoRedoManager.PreventExecutionFrom(this);

            // The visual dictionaries are still keyed by the old nest at this point, so its cached
            // background, material and copy visuals are handed to the rebuild.
            var parameter = new RebuildVisualsInNest(GetVisualBuildingDependencies(), Backgrounds[oldNest], Materials[oldNest], Copies[oldNest], oldCopies, newCopies, oldNest, newNest);

            Canvas.RequestChanges(parameter);
        }

        public void ReplaceNest(Nest oldNest, Nest newNest, OperationReport report)
        {
            UndoRedoManager.SingleAction(oldNest, newNest, ReplaceNest, report);
        }

        private void ReplaceNestWithMixedChanges(ReplaceMixedNestData data)
        {
            Project.ReplaceNest(data.OldNest, data.NewNest);

            ProjectEditor?.UpdatePatternPerimeterFills();
            ProjectEditor?.UpdatePatternFlipIcon(null);

            UndoRedoManager.PreventExecutionFrom(this);

            // When no copy visuals are cached for the old nest, a new CopyVisualDictionary for it
            // is passed instead. It is not stored in Copies.
            if (!Copies.TryGetValue(data.OldNest, out CopyVisualDictionary copies))
            {
                copies = new CopyVisualDictionary(data.OldNest);
            }

            var parameter = new RebuildVisualsWithMixedChanges(GetVisualBuildingDependencies(), copies,
                                                                    data.OldNest, data.NewNest, data.ChangedCopies, data.SelectionAction);

            Canvas.RequestChanges(parameter);
        }
        #endregion
    }
}
