/*
 * Turns the project's highest alignment layer number into a list of UI labels, tracks the selected
 * entry and the alignment direction, and pushes a change of either to the editor. A push sets the
 * editor state to CommittingChanges, subscribes Editor_ChangesCompleted and calls
 * UpdateSelectedCopyAlignment; the handler then unsubscribes and returns the state to None. While
 * the editor is busy a change is stored but not pushed. Two static helpers find a pattern's
 * alignment entity and the rotation that lines it up horizontally or vertically.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Extensions;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Properties;

namespace Quaneren.Presentation.Core.Editors
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public class AlignmentManager : ObservableObject, IAlignmentManager
    {
        #region Constants

        /// <summary>
        /// Defines the no alignment layer in an alignment layer List
        /// </summary>
        private const int UiNone = 0;

        /// <summary>
        /// Defines the primary alignment layer in an alignment layer List
        /// </summary>
        private const int UiPrimary = 1;

        #endregion

        #region Fields

        private readonly INestEditor _editor;

        /// <summary>
        /// Layer last handed to the editor; null while the Off entry is selected.
        /// </summary>
        private AlignmentLayer _currentAlignmentLayer;

        private AlignmentDirection _alignmentDirection;

        /// <summary>
        /// Labels in list order, where entry i stands for layer i - 1: Off, then primary, then
        /// secondary.
        /// </summary>
        private List<string> _alignmentLayers;

        private int _selectedAlignmentLayer;

        /// <summary>
        /// Highest layer number reported by the project's patterns; below zero means none, which
        /// also disables the orientation choice.
        /// </summary>
        private int _maxAlignmentLayer;

        #endregion
        #region Initialization
        /// <summary>
        /// Initializes a new instance of the <see cref="AlignmentManager"/> class.
        /// </summary>
        /// <param name="editor">The editor.</param>
        public AlignmentManager(INestEditor editor)
        {
            _editor = editor;
            _currentAlignmentLayer = null;
            _alignmentLayers = new List<string>();

            // The selection starts at UiNone, so this build only starts an editor commit when the
            // project has a layer and the selection moves to UiPrimary.
            BuildInitialAlignmentLayers();
        }

        #endregion

        public  List<string> AlignmentLayers
        {
            get { return _alignmentLayers; }
            set 
            { 
                _alignmentLayers = value;
                RaisePropertyChanged(() => AlignmentLayers);
            }
        }

        public int SelectedAlignmentLayer
        {
            get { return _selectedAlignmentLayer; }
            set
            {
                if (_selectedAlignmentLayer != value)
                {
                    _selectedAlignmentLayer = value;
                    // May start an editor commit through the CurrentAlignmentLayer setter.
                    CurrentAlignmentLayer = GetSelectedAlignmentLayer(_selectedAlignmentLayer);
                    RaisePropertyChanged(() => SelectedAlignmentLayer);
                    // EnableOrientation is derived from the selection, so its binding must be
                    // refreshed too.
                    RaisePropertyChanged(() => EnableOrientation);
                }
            }
        }

        public bool HasAlignmentLayers
        {
            // A value of 0 already means one layer, the primary.
            get { return _maxAlignmentLayer >= 0; }
        }

        public bool EnableOrientation
        {
            get { return _selectedAlignmentLayer != UiNone && HasAlignmentLayers; }
        }

        public AlignmentDirection SelectedOrientation
        {
            get { return AlignmentDirection; }
            set
            {
                AlignmentDirection = value;
                RaisePropertyChanged(() => SelectedOrientation);
            }
        }

        public IEnumerable<AlignmentDirection> AlignmentTypes
        {
            get { return Enum.GetValues(typeof(AlignmentDirection)).Cast<AlignmentDirection>(); }
        }

        private void Editor_ChangesCompleted(object sender, ChangesCompletedEventArgs e)
        {
            // Only ends a commit while the state is CommittingChanges; in any other state it stays
            // subscribed for a later event.
            if (_editor.CurrentState is CommittingChanges)
            {
                // Unsubscribing here keeps one handler per commit, so handlers do not pile up
                // across changes.
                _editor.ChangesCompleted -= Editor_ChangesCompleted;
                _editor.CurrentState = new None();
            }
        }

        /// <summary>
        /// Gets or sets the current alignment layer.
        /// </summary>
        public AlignmentLayer CurrentAlignmentLayer
        {
            get { return _currentAlignmentLayer; }
            set
            {
                if (_currentAlignmentLayer != value)
                {
                    _currentAlignmentLayer = value;
                    // The new layer is kept even when busy, but the editor is not told of it here.
                    if (_editor.IsBusy)
                    {
                        return;
                    }

                    // State is set and the handler subscribed before the update call, so a
                    // ChangesCompleted raised during that call already finds CommittingChanges and
                    // ends the commit.
                    _editor.CurrentState = new CommittingChanges();
                    _editor.ChangesCompleted += Editor_ChangesCompleted;
                    _editor.UpdateSelectedCopyAlignment();
                }
            }
        }

        public AlignmentDirection AlignmentDirection
        {
            get { return _alignmentDirection; }
            set
            {
                if (_alignmentDirection != value)
                {
                    _alignmentDirection = value;
                    // With no layer selected only the direction is stored and no commit starts.
                    if (_currentAlignmentLayer != null)
                    {
                        if (_editor.IsBusy)
                        {
                            return;
                        }

                        _editor.CurrentState = new CommittingChanges();
                        _editor.ChangesCompleted += Editor_ChangesCompleted;
                        _editor.UpdateSelectedCopyAlignment();
                    }
                }
            }
        }


        public void RefreshAlignmentLayers ()
        {
                var max = ((Project)_editor.ProjectDefinition.Project).Patterns.GetMaxAlignmentLayer();
                // The list is rebuilt only when the highest layer number changes.
                if (max != _maxAlignmentLayer)
                {
                    var previousMax = _maxAlignmentLayer;
                    BuildAlignmentLayers();

                    // Example: max falls from 1 to 0, the list becomes Off, Primary, and a
                    // selection of 2 exceeds 0 + 1, so it becomes UiPrimary; if max falls to -1, a
                    // selection of 1 exceeds 0 and becomes UiNone.
                    if (_selectedAlignmentLayer > max + 1)
                    {
                        SelectedAlignmentLayer = _maxAlignmentLayer < 0 ? UiNone : UiPrimary;
                    }
                    else if (previousMax < 0 && _maxAlignmentLayer >= 0)
                    {
                        SelectedAlignmentLayer = UiPrimary;
                    }

                    // Raised even if the index is unchanged, because the list behind it was
                    // replaced.
                    RaisePropertyChanged(() => SelectedAlignmentLayer);
                    RaisePropertyChanged(() => HasAlignmentLayers);
                    RaisePropertyChanged(() => EnableOrientation);
                }
        }

        /// <summary>
        /// Gets the selected alignment layer.
        /// </summary>
        /// <param name="selectedIndex">Index of the selected.</param>
        /// <returns></returns>
        private static AlignmentLayer GetSelectedAlignmentLayer(int selectedIndex)
        {
            // Index 1 maps to layer 0 and index 2 to layer 1; UiNone and any other index give
            // null, which turns alignment off.
            if (selectedIndex == UiPrimary)
            {
                return AlignmentLayer.DefaultAlignmentLayer(0);
            }
            
            if (selectedIndex == UiPrimary + 1)
            {
                return AlignmentLayer.DefaultAlignmentLayer(1);
            }
            
            return null;
        }

        /// <summary>
        /// Builds the alignment layers.
        /// </summary>
        private void BuildAlignmentLayers()
        {
            var layers = new List<string> { Resources.Off };

            // A maximum above 1 still yields only the primary and secondary entries.
            _maxAlignmentLayer = ((Project)_editor.ProjectDefinition.Project).Patterns.GetMaxAlignmentLayer();
            if (_maxAlignmentLayer >= 0)
            {
                layers.Add(Resources.AlignmentPrimary);
            }

            if (_maxAlignmentLayer >= 1)
            {
                layers.Add(Resources.AlignmentSecondary);
            }

            AlignmentLayers = layers;
        }

        /// <summary>
        /// Builds the initial alignment layers.
        /// </summary>
        private void BuildInitialAlignmentLayers()
        {
            BuildAlignmentLayers();
            RaisePropertyChanged(() => HasAlignmentLayers);
            SelectedAlignmentLayer = _maxAlignmentLayer < 0 ? UiNone : UiPrimary;
        }

        public static ContinuousEntity GetAlignmentEntity(Pattern pattern, AlignmentLayer alignmentLayer)
        {
            // First alignment entity on that layer, or the default when the pattern has none.
            return pattern.GetAlignmentEntities(alignmentLayer).FirstOrDefault();
        }

        public static double GetAlignmentRotation(ContinuousEntity entity, AlignmentDirection alignmentDirection)
        {
            // Negated angles of the entity taken in both directions; the one with the smaller
            // magnitude is the smaller turn that makes the line horizontal, e.g. -0.2 is chosen
            // over 2.94.
            var angle1 = -(entity.End - entity.Start).Angle;
            var angle2 = -(entity.Start - entity.End).Angle;
            var angle = Math.Abs(angle1) < Math.Abs(angle2) ? angle1 : angle2;
            // For vertical, a quarter turn is added or removed and again the smaller magnitude
            // wins: from -0.2 the candidates are about 1.37 and -1.77, so 1.37.
            if (alignmentDirection == AlignmentDirection.Vertical)
            {
                angle1 = angle + Math.PI / 2;
                angle2 = angle - Math.PI / 2;
                angle = Math.Abs(angle1) < Math.Abs(angle2) ? angle1 : angle2;
            }

            // ConstrainAngle normalises the chosen angle, treated as radians.
            return angle.ConstrainAngle(isRadians: true);
        }
    }
}
