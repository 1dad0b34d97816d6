/*
 * View model for editing the current nest's material flaws. The constructor loads the material's
 * rectangular flaws into an observable list. Add and Remove change only that list. Apply builds a
 * new nest from the list, sends it to the editor, and keeps the editor in a committing state until
 * the editor reports that the changes are complete.
 */
using Quaneren.Core;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.UndoRedo;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Quaneren.Presentation.Nesting.Flaws
{
    public class MaterialFlaws : ObservableObject, IMaterialFlawParent
    {
        private readonly NestEditor _editor;
        private RelayCommand        _addCommand;
        private RelayCommand        _applyCommand;

        public MaterialFlaws(NestEditor editor, IPresentationSettingsSource settingsSource)
        {
            _editor = editor ?? throw new ArgumentNullException(nameof(editor));

            SettingsSource = settingsSource;
            // OfType keeps only RectangularFlaw instances, so flaws of any other type never appear
            // in the editable list.
            RectangularFlaws = new ObservableCollection<RectangularMaterialFlaw>(
                from f in editor.ProjectDefinition.Project.CurrentNest.Material.Flaws.OfType<RectangularFlaw>()
                select new RectangularMaterialFlaw(this, f));
        }

        public IPresentationSettingsSource                          SettingsSource      { get; }
        public ObservableCollection<RectangularMaterialFlaw>        RectangularFlaws    { get; }

        public RelayCommand AddCommand =>
            _addCommand ?? (_addCommand = new RelayCommand(Add));

        private void Add()
        {
            // A null source makes the new item start from its default values.
            RectangularFlaws.Add(new RectangularMaterialFlaw(this, null));
        }

        public RelayCommand ApplyCommand =>
            _applyCommand ?? (_applyCommand = new RelayCommand(Apply));

        private void Apply()
        {
            // While the editor is busy, Apply does nothing, and no second commit can start.
            if (_editor.IsBusy)
                return;

            _editor.CurrentState = new CommittingChanges();

            // Construct the new Material Flaw Collection from our own RectangularFlaws.
            var project = _editor.ProjectDefinition.Project;
            // The new collection holds only what MakeFlaw returns for each item in
            // RectangularFlaws, so it replaces the material's flaws entirely.
            var flaws = new FlawCollection(from flaw in RectangularFlaws select flaw.MakeFlaw());

            var currentNest = project.CurrentNest;
            var newNest = project.CurrentNest.With(project.CurrentNest.Material.WithFlaws(flaws));
            var report = new ReplaceFlawsReport(currentNest, newNest);

            // Subscribe to the ChangesCompleted event so we can let the user start operating on the editor again.
            _editor.ChangesCompleted += Editor_ChangesCompleted;

            _editor.ReplaceFlaws(currentNest, newNest, report);
        }

        private void Editor_ChangesCompleted(object sender, ChangesCompletedEventArgs e)
        {
            // Completions raised while the editor is in another state are ignored, and the handler
            // stays attached until a committing state completes.
            if (!(_editor.CurrentState is CommittingChanges))
                return;

            _editor.ChangesCompleted -= Editor_ChangesCompleted;
            _editor.CurrentState = new None();
        }

        public void RemoveFlaw(MaterialFlaw flaw)
        {
            // Flaws that are not rectangular are ignored.
            if (flaw is RectangularMaterialFlaw rectangularFlaw)
                RectangularFlaws.Remove(rectangularFlaw);
        }
    }
}
