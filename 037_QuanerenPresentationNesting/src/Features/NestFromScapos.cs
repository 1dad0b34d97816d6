/*
 * Applies a Scapos nesting result to the nests of the current material template.
 * InitializeScaposNesting must run first: it snapshots those nests, copies each nest's flaws,
 * finds the current nest's index and takes the roll length from the first nest. Apply then keeps
 * the nests before the current one and writes each copy collection into the following nests. It
 * pads the list with empty flawed nests, waits until the undo/redo manager has no execution
 * sources, and replaces the whole list on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Nesting.NestFab.Serialization;
using GalaSoft.MvvmLight.Messaging;

namespace Quaneren.Presentation.Nesting.Features
{
    public class NestFromScapos : Feature
    {
        private List<Nest> _previousNests;
        /// <summary>
        /// One flaw list per snapshotted nest, in the same order, so a new material created at a
        /// given index gets the flaws of the nest that was there.
        /// </summary>
        private IList<List<Flaw>> _flaws;
        private PositiveDouble _materialLength;
        private MaterialTemplate _materialTemplate;
        private string _nestBaseName;
        private int _indexOfCurrentNest;

        public NestFromScapos(IEditor editor)
            : base(editor)
        {
        }

        public void InitializeScaposNesting()
        {
            if(_flaws == null)
                _flaws = new List<List<Flaw>>();
            else
                _flaws.Clear();

            _materialTemplate = ProjectDefinition.Project.CurrentMaterialTemplate;
            _previousNests = ProjectDefinition.Project.GetNests(_materialTemplate).ToList();

            // IndexOf returns -1 when the current nest is not in the list; Max turns that into 0,
            // so the result is written from the first nest.
            _indexOfCurrentNest = Math.Max(_previousNests.IndexOf(ProjectDefinition.Project.CurrentNest), 0);

            foreach (var nest in _previousNests)
            {
                _flaws.Add(nest.Material.Flaws.Count == 0
                    ? new List<Flaw>()
                    : new List<Flaw>(nest.Material.Flaws));
            }

            _nestBaseName = "Scapos";

            // The roll length is taken from the first nest only, and every roll created by Apply
            // uses it.
            var roll = (RollInstance)_previousNests[0].Material;
            _materialLength = new PositiveDouble(roll.Length);
        }

        public void Apply(List<CopyCollection> newCopies, double yield, double targetTime, double targetYield, bool timeLimited)
        {
            var report = new NestFromScaposReport(newCopies, yield);

            var newNests = new List<Nest>(newCopies.Count);
            for (int i = 0; i < _indexOfCurrentNest; i++)
                newNests.Add(_previousNests[i]);

            for (var i = 0; i < newCopies.Count; ++i)
            {
                var index = i + _indexOfCurrentNest;
                var name = string.Format("{0} {1}", _nestBaseName, i + 1);
                Nest nest;
                if (index < _previousNests.Count)
                {
                    var previousNest = _previousNests[index];
                    // An existing nest keeps its material, but its copies are replaced rather than
                    // appended. It is renamed "Scapos 1", "Scapos 2" and so on in result order.
                    nest = previousNest.With(copies: newCopies[i], name: name);
                }
                else
                {
                    var flaws = _flaws.Count > index
                        ? new FlawCollection(_flaws[index])
                        : new FlawCollection();
                    var newMaterial = new RollInstance(_materialTemplate, _materialLength, flaws);
                    nest = new Nest(newMaterial, newCopies[i], name);
                }
                newNests.Add(nest);
            }

            // Fills every remaining flaw slot with an empty nest carrying that slot's flaws, so no
            // earlier nest's flaws are dropped; their copies are not carried over. Example: four
            // earlier nests, start index 1 and two collections give nest 0 unchanged, filled nests
            // at 1 and 2, and an empty flawed nest at 3 whose name uses i + 1.
            for (int i = newCopies.Count + _indexOfCurrentNest; i < _flaws.Count; ++i)
            {
                var name = string.Format("{0} {1}", _nestBaseName, i + 1);
                var newMaterial = new RollInstance(_materialTemplate, _materialLength, _flaws[i]);
                newNests.Add(new Nest(newMaterial, new List<Copy>(), name));
            }

            // Polls every 100 ms, blocking the calling thread until the undo/redo manager reports
            // no execution sources.
            while (UndoRedoManager.HasExecutionSources)
            {
                Thread.Sleep(100);
            }

            // Dispatcher.Invoke runs the replacement on the UI thread and returns only after it
            // has finished, so the snapshot update below follows it.
            Application.Current.Dispatcher.Invoke(() => ReplaceAllMaterialNests(_previousNests, newNests, report));

            // A later Apply replaces this result instead of the initial snapshot; the flaw lists
            // and the start index stay as initialized.
            _previousNests = new List<Nest>(newNests);
        }
    }
}
