/*
 * View model over a fixed list of continuous entities that offers one command for stripping
 * notches. The command acts only on entities that pass HasNotches. It builds one notch-free copy
 * of each through NotchCreationTool, then passes both lists and a RemoveNotchesReport to the
 * editor's ReplaceEntities. The command is built on first access and reused.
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
    using Quaneren.Core.Entities.Extensions;
    using Quaneren.Presentation.Core;
    using Quaneren.Presentation.Pattern.Tools.Creating;
    using GalaSoft.MvvmLight.CommandWpf;

    [Obfuscation(Exclude = true)]
    public class ConsolidatedNotchesProperties : ObservableObject
    {
        private RelayCommand _removeAllNotchesCommand;

        public ConsolidatedNotchesProperties(IPatternEditor editor, List<ContinuousEntity> entities)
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

        private void RemoveAllNotches()
        {
            // The guard repeats the CanExecute test, so a direct call while the editor is busy, or
            // with nothing to remove, does nothing.
            if (this.Editor.IsBusy || !this.CanRemoveAllNotches())
            {
                return;
            }

            var sourceEntities = this.Entities.Where(e => e.HasNotches()).ToList().AsReadOnly();
            // Targets line up one-to-one with sources, in the same order.
            var targetEntities = sourceEntities.Select(e => (ContinuousEntity)NotchCreationTool.GetEntityWithoutNotches(e)).ToList().AsReadOnly();
            this.Editor.ReplaceEntities(sourceEntities, targetEntities, new RemoveNotchesReport(targetEntities), true, true);
        }

        private bool CanRemoveAllNotches()
        {
            return this.Entities.Any(e => e.HasNotches());
        }

        /// <summary>
        /// The command is built once on first read and cached, with CanRemoveAllNotches as its
        /// CanExecute predicate.
        /// </summary>
        public RelayCommand RemoveAllNotchesCommand => this._removeAllNotchesCommand ?? (this._removeAllNotchesCommand = new RelayCommand(this.RemoveAllNotches, this.CanRemoveAllNotches));

        #endregion
    }
}
