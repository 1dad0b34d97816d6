/*
 * Turns a pattern into a selectable canvas visual with two highlight states. The real selection is
 * announced through IsSelectedChanged and a property change notification. The virtual selection
 * only applies while the pattern is not really selected. Every state change goes through
 * BrushPerimeterWithCurrentState, which reads CurrentFillBrushIndex, and then sets the centermark,
 * placement group and flip icons to match. The Push/Pop pairs let callers show a temporary
 * selection or fill without raising events, and the label combines the pattern name, a templates
 * marker and the copy counts.
 */
using System;
using System.Linq;
using System.Text;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Visuals;
using Quaneren.Presentation.Core.Projection;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Project.Properties;
using GalaSoft.MvvmLight;
using SharpDX;

namespace Quaneren.Presentation.Project
{
    public sealed class PatternVisual : PatternVisualBuilder, ISelectableVisual
    {
        private bool _isSelected;
        private bool _isVirtuallySelected;
        /// <summary>
        /// Holds the real selection while PushSelectionState shows a temporary one; null means
        /// nothing is pushed, which makes PopSelectionState return without changes.
        /// </summary>
        private bool? _originalSelectionState;

        public PatternVisual(IEditor editor, IResourceLifetimeManager lifetimeManager, VisualDependencyContainer container, Pattern pattern, bool isSelected = false, bool isVirtuallySelected = false) : base(editor, lifetimeManager, container, pattern)
        {
            _isSelected = isSelected;
            // Real selection wins: a visual constructed with both flags true ends up selected and
            // not virtually selected.
            _isVirtuallySelected = !isSelected && isVirtuallySelected;

            // Runs after the selection fields are assigned, because BuildFromPattern picks the
            // perimeter brush through CurrentFillBrushIndex, which reads them.
            BuildFromPattern();
            UpdateFlipIconState(container.ProjectDefinition.Project.CurrentNest, pattern, false);
        }

        /// <summary>
        /// Takes over an existing resource's descriptions, so instead of building them it applies
        /// the current selection look and rebinds the label element to this visual.
        /// </summary>
        public PatternVisual(IEditor editor, VisualDependencyContainer container, Pattern pattern, VisualResource resource, bool isSelected = false, bool isVirtuallySelected = false) : base(editor, container, pattern, resource)
        {
            _isSelected = isSelected;
            _isVirtuallySelected = !isSelected && isVirtuallySelected;

            BrushPerimeterWithCurrentState();
            CentermarkDescription.IsVisible = _isSelected;
            PlacementGroupDescription.IsVisible = !_isSelected;
            
            UpdateFlipIconState(container.ProjectDefinition.Project.CurrentNest, pattern, _isSelected);
            NamedRenderDescriptions[PatternElement.Label].ElementAs<TextElement>(e =>
            {
                e.TextQueryFunction = () => Label;
                // Moves the label up by half the height of the pattern's presentation bounds; a
                // pattern 40 units tall gets its label shifted up by 20.
                e.LocalTransform = Matrix3x2.Translation(0, -(float)(pattern.GetPresentationBounds().Height / 2));
            });
        }

        protected override void BuildFromPattern()
        {
            base.BuildFromPattern();

            BrushPerimeterWithCurrentState();
            CentermarkDescription.IsVisible = _isSelected;
            PlacementGroupDescription.IsVisible = !_isSelected;

            NamedRenderDescriptions[PatternElement.Label].ElementAs<TextElement>(e =>
            {
                e.TextQueryFunction = () => Label;
            });
        }

        public override int CurrentFillBrushIndex
        {
            get
            {
                // Either kind of selection uses the box perimeter brush; otherwise the fill brush
                // is chosen from the project, the pattern, the editor brushes and the nest
                // settings.
                if (_isSelected || _isVirtuallySelected)
                    return Editor.Brushes.Common[ProjectBrush.BoxPerimeter];

                return ProjectUtilities.GetPatternFillBrushIndex(DependencyContainer.Project, Pattern, Editor.Brushes, DependencyContainer.SettingsSource.ProjectSettings.GetChildSettings<INestSettings>());
            }
        }

        public void BrushPerimeterWithCurrentState() => PerimeterDescription.ElementAs<GeometryElement>(e =>  e.Brush = CurrentFillBrushIndex);

        public void SetSelectionState(bool state, SelectionStateRenderOption renderOption = SelectionStateRenderOption.Render, Nest currentNest = null)
        {
            // An unchanged state returns early, so there is no brush update, no render and no
            // IsSelectedChanged.
            if (_isSelected == state)
                return;

            _isSelected = state;
            RaisePropertyChanged(() => IsSelected);
            // A real selection clears any virtual one; deselecting leaves the virtual flag as it
            // is.
            if (state) _isVirtuallySelected = false;

            BrushPerimeterWithCurrentState();
            CentermarkDescription.IsVisible = state;

            // Flip icons are shown only while unselected; without a nest argument, the editor's
            // current project nest is checked.
            UpdateFlipIconState(currentNest ?? Editor.ProjectDefinition.Project.CurrentNest, Pattern, state);

            PlacementGroupDescription.IsVisible = !_isSelected;

            switch (renderOption)
            {
                // Render renders the canvas and then still raises IsSelectedChanged;
                // DoNotRender only raises the event.
                case SelectionStateRenderOption.Render:
                    Editor.Canvas.Render();
                    goto case SelectionStateRenderOption.DoNotRender;
                case SelectionStateRenderOption.DoNotRender:
                    IsSelectedChanged?.Invoke(this, EventArgs.Empty);
                    break;
                default: throw new ArgumentOutOfRangeException(nameof(renderOption), renderOption, null);
            }
        }
        public void ToggleSelectionState(SelectionStateRenderOption renderOption = SelectionStateRenderOption.Render)
        {
            SetSelectionState(!_isSelected, renderOption);
        }

        public bool IsSelected
        {
            get => _isSelected;
            // The setter always uses the Render option, so assigning IsSelected re-renders the
            // canvas.
            set => SetSelectionState(value);
        }
        public event EventHandler IsSelectedChanged;

        public bool IsVirtuallySelected
        {
            get => _isVirtuallySelected;
            set
            {
                // Virtual selection is ignored while the pattern is really selected, so the
                // highlight and centermark stay driven by the real selection.
                if (_isSelected)
                    return;

                _isVirtuallySelected = value;
                BrushPerimeterWithCurrentState();
                CentermarkDescription.IsVisible = _isVirtuallySelected;

                // Raised on every accepted assignment, including one that leaves the value
                // unchanged; the canvas is not re-rendered here.
                IsVirtuallySelectedChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler IsVirtuallySelectedChanged;

        public int CopyCount => DependencyContainer.Project.GetCutAndNestedCopyCount(Pattern, DependencyContainer.SettingsSource.ProjectSettings.GetChildSettings<INestSettings>().CutCopyRestrictionCondition);
        public int MaximumCopies => Pattern.Constraints.Quota.TotalQuota;

        public override string Label
        {
            get
            {
                // Blank or whitespace-only names fall back to a localized placeholder.
                var name = new StringBuilder(string.IsNullOrWhiteSpace(Pattern.Name) ? Presentation.Core.Properties.Resources.NoNameInBrackets : Pattern.Name);
                if (DependencyContainer.ProjectDefinition.TemplatesDataSource.PatternHasAnyTemplatesData(DependencyContainer.ProjectDefinition.FileSource, Pattern))
                    name.Append($" ({Presentation.Core.Properties.Resources.TemplatesName})");
                // The resource text acts as the format string, receiving CopyCount as argument 0
                // and MaximumCopies as argument 1.
                name.AppendFormat($" ({Resources.NumberOfCopies})", CopyCount, MaximumCopies);
                return name.ToString();
            }
        }

        /// <summary>
        /// Changes only the backing field and the look, with no events, no render and no flip icon
        /// update. Pushes do not nest: each call saves whatever _isSelected holds at that moment.
        /// </summary>
        public void PushSelectionState(bool temporaryState)
        {
            _originalSelectionState = _isSelected;
            _isSelected = temporaryState;
            
            BrushPerimeterWithCurrentState();
            CentermarkDescription.IsVisible = _isSelected;

            PlacementGroupDescription.IsVisible = !_isSelected;
        }
        public void PopSelectionState()
        {
            if (_originalSelectionState == null)
                return;

            _isSelected = _originalSelectionState.Value;
            BrushPerimeterWithCurrentState();
            CentermarkDescription.IsVisible = _isSelected;

            PlacementGroupDescription.IsVisible = !_isSelected;
            // Clearing the saved state means a repeated pop does nothing.
            _originalSelectionState = null;
        }

        /// <summary>
        /// Overrides only the perimeter brush; PopFillState does not restore a saved index but
        /// recomputes the brush from the current selection state.
        /// </summary>
        public void PushFillState(int brushIndex) => PerimeterDescription.ElementAs<GeometryElement>(e => e.Brush = brushIndex);
        public void PopFillState() => BrushPerimeterWithCurrentState();
        public void ShowCentermark(bool isVisible)
        {
            // This override lasts until the next selection change sets the centermark visibility
            // again.
            CentermarkDescription.IsVisible = isVisible;
        }
    }
}
