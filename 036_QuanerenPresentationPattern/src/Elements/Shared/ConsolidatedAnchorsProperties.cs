/*
 * View model over a fixed list of continuous entities that offers two commands for stripping
 * anchors. Each command keeps only the entities that pass HasAnchors and builds replacement
 * entities from them. It then passes the source list, the target list and an operation report to
 * the editor's ReplaceEntities. Remove yields one anchor-free copy per source entity, while
 * convert yields that copy followed by the anchor's primitives, so convert can return more targets
 * than sources. Both commands are created on first access and then reused, and neither does
 * anything while the editor is busy.
 */
namespace Quaneren.Presentation.Pattern.Elements.Shared
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reflection;
    using Quaneren.Core;
    using Quaneren.Core.Entities;
    using Quaneren.Core.Entities.Anchors;
    using Quaneren.Core.Entities.Extensions;
    using Quaneren.Presentation.Core;
    using Quaneren.Presentation.Core.UndoRedo;
    using Quaneren.Presentation.Pattern.Tools.Creating;
    using GalaSoft.MvvmLight.CommandWpf;

    [Obfuscation(Exclude = true)]
    public class ConsolidatedAnchorsProperties : ObservableObject
    {
        private RelayCommand _removeAllCommand;
        private RelayCommand _convertToElementsCommand;

        public ConsolidatedAnchorsProperties(IPatternEditor editor, List<ContinuousEntity> entities)
        {
            this.Editor = editor ?? throw new ArgumentNullException(nameof(editor));
            this.Entities = entities?.AsReadOnly() ?? throw new ArgumentNullException(nameof(entities));
        }

        public override void Cleanup()
        {
        }

        public IPatternEditor Editor { get; }

        public ReadOnlyCollection<ContinuousEntity> Entities { get; }

        #region RemoveAll

        private void RemoveAll()
        {
            // The guard repeats the CanExecute test, so a direct call made while the editor is
            // busy, or with no anchored entities, returns without touching the editor.
            if (this.Editor.IsBusy || !this.CanRemoveAll())
            {
                return;
            }

            var sourceEntities = this.Entities.Where(e => e.HasAnchors()).ToList().AsReadOnly();
            // Targets line up one-to-one with sources, in the same order: each anchored entity is
            // replaced by its anchor-free copy.
            var targetEntities = sourceEntities.Select(e => (ContinuousEntity)AnchorCreationTool.GetEntityWithoutAnchor(e)).ToList().AsReadOnly();
            // This call differs from the one in ConvertToElements only in its fourth argument,
            // true here and false there, and in the report it passes.
            this.Editor.ReplaceEntities(sourceEntities, targetEntities, new RemoveAnchorReport(sourceEntities, targetEntities), true, true);
        }

        private bool CanRemoveAll()
        {
            return this.Entities.Any(e => e.HasAnchors());
        }

        /// <summary>
        /// The command is built once on first read and cached, with CanRemoveAll as its CanExecute
        /// predicate.
        /// </summary>
        public RelayCommand RemoveAllCommand => this._removeAllCommand ?? (this._removeAllCommand = new RelayCommand(this.RemoveAll, this.CanRemoveAll));

        #endregion

        #region ConvertToElements

        /// <summary>
        /// Lazy iterator that runs only when enumerated. First throws InvalidOperationException if
        /// DynamicEntities holds no Anchor, so callers must pass anchored entities, as
        /// ConvertToElements does through its HasAnchors filter. Only the first anchor's primitives
        /// are used.
        /// </summary>
        private IEnumerable<Entity> GetAnchorlessEntityWithPrimitives(ContinuousEntity entity)
        {
            var anchor = (Anchor)entity.DynamicEntities.First(e => e is Anchor);
            var primitives = anchor.GetAnchorPrimitives(entity);

            yield return AnchorCreationTool.GetEntityWithoutAnchor(entity);

            foreach (var primitive in primitives)
            {
                yield return primitive;
            }
        }

        private void ConvertToElements()
        {
            // This uses the same HasAnchors test as CanConvertToElements, so execution and
            // CanExecute agree.
            if (this.Editor.IsBusy || !this.CanRemoveAll())
            {
                return;
            }

            var sourceEntities = this.Entities.Where(e => e.HasAnchors()).ToList().AsReadOnly();
            // Example: for two anchored entities whose anchors give three primitives each, the
            // result holds eight targets: entity one without its anchor, then its three
            // primitives, then entity two, then its three primitives. ToList forces the lazy
            // iterator at this point.
            var targetEntities = sourceEntities.SelectMany(this.GetAnchorlessEntityWithPrimitives).ToList().AsReadOnly();
            var operationReport = new ConvertAnchorToElementsReport(targetEntities);
            this.Editor.ReplaceEntities(sourceEntities, targetEntities, operationReport, false, true);
        }

        private bool CanConvertToElements()
        {
            return this.Entities.Any(e => e.HasAnchors());
        }

        public RelayCommand ConvertToElementsCommand => this._convertToElementsCommand ?? (this._convertToElementsCommand = new RelayCommand(this.ConvertToElements, this.CanConvertToElements));

        #endregion

    }
}
