/*
 * Represents one placed copy of a pattern in the nest editor as a selectable visual.
 * CopyVisualBuilder builds the render descriptions: perimeter, entities, centermark, label,
 * placement group and pickup label. CopyVisual tracks three selection flags: real selection,
 * virtual selection and a pushed temporary state. After any change it recolors the perimeter and
 * toggles the centermark and placement-group visibility. Real selection changes raise
 * IsSelectedChanged, which CopyVisualDictionary uses to keep its Selected and Unselected lists.
 * Pushed states raise no event.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Quaneren.Core;
using Quaneren.Core.Nesting.Grades;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Visuals;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Nesting.Properties;
using SharpDX;
using SharpDX.DXGI;
using Point = Quaneren.Core.Geometry.Point2d;
using Size = System.Windows.Size;
#pragma warning disable 67
#pragma warning disable 1591

namespace Quaneren.Presentation.Nesting {
  public class CopyVisual : CopyVisualBuilder, ISelectableVisual {
    public CopyVisual(NestEditor editor, VisualDependencyContainer dependencyContainer, Quaneren.Core.Nesting.Nest nest, Quaneren.Core.Nesting.Pattern.Copy copy, bool isSelected = false, bool isVirtuallySelected = false)
      : base(editor, dependencyContainer, nest, copy) {
      _isSelected = isSelected;
      // Virtual selection only counts when the copy is not really selected, so the two flags are
      // never both true after construction.
      _isVirtuallySelected = !isSelected && isVirtuallySelected;
      BrushPerimeterWithCurrentState();
      CentermarkDescription.IsVisible = _isSelected;
      PlacementGroupDescription.IsVisible = !_isSelected;
    }

    public CopyVisual(NestEditor editor, VisualDependencyContainer dependencyContainer, Quaneren.Core.Nesting.Nest nest, Quaneren.Core.Nesting.Pattern.Copy copy, Core.Rendering.VisualResource resource, bool isSelected = false, bool isVirtuallySelected = false)
      : base(editor, dependencyContainer, nest, copy, resource) {
      _isSelected = isSelected;
      _isVirtuallySelected = !isSelected && isVirtuallySelected;
      BrushPerimeterWithCurrentState();
      CentermarkDescription.IsVisible = _isSelected;
      PlacementGroupDescription.IsVisible = !_isSelected;
      // This constructor does not call BuildLabelDescription, so it binds the label text to this
      // visual's Label here.
      NamedRenderDescriptions[PatternElement.Label].ElementAs<TextElement>(e => { e.TextQueryFunction = () => Label; });
    }

    public CopyVisual(CopyVisual visual, Quaneren.Core.Nesting.Nest nest)
      : base(visual, nest) {
      _isSelected = visual.IsSelected;
      _isVirtuallySelected = !visual.IsSelected && visual.IsVirtuallySelected;
      // The selection flags come from the source visual, and the label text is rebound so it reads
      // this visual's Label and not the source's.
      NamedRenderDescriptions[PatternElement.Label].ElementAs<TextElement>(e => { e.TextQueryFunction = () => Label; });
    }

    /// <summary>
    /// Each description is released as a reference, and then the named lookup is emptied.
    /// </summary>
    public void DisposeAsReference() {
      foreach (var description in RenderDescriptions) {
        description.DisposeAsReference();
      }
      NamedRenderDescriptions.Clear();
    }

    /// <summary>
    /// Brush priority runs from real or virtual selection, to a non-negative override, to the
    /// source's fill style. For example, with OverrideDeselectionBrushIndex set to 3, an unselected
    /// copy returns 3, but once it is selected it returns the box-perimeter brush.
    /// </summary>
    public override int CurrentFillBrushIndex {
      get {
        if (_isSelected || _isVirtuallySelected) {
          return Editor.Brushes.Common[ProjectBrush.BoxPerimeter];
        }

        if (OverrideDeselectionBrushIndex >= 0) {
          return OverrideDeselectionBrushIndex;
        }

        switch (Copy.Source.CopyFillColorStyle) {
          case CopyFillColorStyle.None:
            return Editor.Brushes.Common[ProjectBrush.BoxPerimeter];
          case CopyFillColorStyle.Custom:
            return Copy.Source.CopyFillStriped
                ? Editor.Brushes.StripedCustom[Copy.Source.CopyFillColor]
                : Editor.Brushes.Custom[Copy.Source.CopyFillColor];
          case CopyFillColorStyle.Grade:
            // Without a grade property on the source, the Grade style falls back to the
            // box-perimeter brush.
            var grade = Copy.Source.ExtendedPatternProperties.GetProperty<PatternGradeProperty>();
            if (grade != null) {
              return Copy.Source.CopyFillStriped
                  ? Editor.Brushes.StripedGrades[grade.Grade]
                  : Editor.Brushes.Grades[grade.Grade];
            }

            return Editor.Brushes.Common[ProjectBrush.BoxPerimeter];
          case CopyFillColorStyle.Group:
          case CopyFillColorStyle.Assembly:
            // Group and Assembly both color by the source's group, and they fall back to the
            // box-perimeter brush when the group is not in the project.
            if (DependencyContainer.Project.PatternGroups.TryGetValue(Copy.Source.Group, out var group)) {
              return Copy.Source.CopyFillStriped
                  ? Editor.Brushes.StripedGroups[group.Color]
                  : Editor.Brushes.Groups[group.Color];
            }

            return Editor.Brushes.Common[ProjectBrush.BoxPerimeter];
          default:
            throw new ArgumentOutOfRangeException();
        }
      }
    }

    public void BrushPerimeterWithCurrentState() {
      // Call this after any change to selection, override or fill settings, because the perimeter
      // keeps the brush index from the last call.
      PerimeterDescription.ElementAs<GeometryElement>(e => { e.Brush = CurrentFillBrushIndex; });
    }

    #region ISelectable

    public void SetSelectionState(bool state, SelectionStateRenderOption renderOption = SelectionStateRenderOption.Render) {
      // Returns early when nothing changes, so no event fires and the dictionary never lists the
      // same copy twice.
      if (_isSelected == state) {
        return;
      }

      _isSelected = state;
      RaisePropertyChanged(() => IsSelected);
      if (state) {
        // Real selection clears virtual selection, which keeps the two states exclusive.
        _isVirtuallySelected = false;
      }
      BrushPerimeterWithCurrentState();
      CentermarkDescription.IsVisible = state;
      PlacementGroupDescription.IsVisible = !_isSelected;
      switch (renderOption) {
        case SelectionStateRenderOption.Render:
          Canvas.Render();
          // Render renders and then falls through to DoNotRender, so both options raise
          // IsSelectedChanged, and the dictionary's lists depend on that.
          goto case SelectionStateRenderOption.DoNotRender;
        case SelectionStateRenderOption.DoNotRender:
          IsSelectedChanged?.Invoke(this, EventArgs.Empty);
          break;
        default:
          throw new ArgumentOutOfRangeException(nameof(renderOption), renderOption, null);
      }
    }

    public void ToggleSelectionState(SelectionStateRenderOption renderOption = SelectionStateRenderOption.Render) {
      SetSelectionState(!_isSelected, renderOption);
    }

    public bool IsSelected {
      get => _isSelected;
      set => SetSelectionState(value);
    }
    public event EventHandler IsSelectedChanged;

    #endregion

    #region ISelectableVisual

    public bool IsVirtuallySelected {
      get => _isVirtuallySelected;
      // While really selected, writes are ignored. Otherwise the event is raised on every write,
      // even when the value is unchanged, and the placement group's visibility is left as it is.
      set {
        if (_isSelected) {
          return;
        }

        _isVirtuallySelected = value;
        BrushPerimeterWithCurrentState();
        CentermarkDescription.IsVisible = _isVirtuallySelected;
        IsVirtuallySelectedChanged?.Invoke(this, EventArgs.Empty);
      }
    }
    public event EventHandler IsVirtuallySelectedChanged;

    /// <summary>
    /// Values below zero mean no override. Any override is ignored while the copy is really or
    /// virtually selected.
    /// </summary>
    public int OverrideDeselectionBrushIndex { get; set; } = -1;

    #endregion

    #region IPushable

    /// <summary>
    /// Changes the state shown without raising IsSelected events, so dictionary lists keep the real
    /// state. A second push before a pop stores the pushed value as the original.
    /// </summary>
    public void PushSelectionState(bool temporaryState) {
      _originalSelectionState = _isSelected;
      _isSelected = temporaryState;
      BrushPerimeterWithCurrentState();
      CentermarkDescription.IsVisible = _isSelected;
      PlacementGroupDescription.IsVisible = !_isSelected;
    }

    public void PopSelectionState() {
      // Pop without a prior push does nothing. After a pop the saved state is cleared, so a second
      // pop is ignored.
      if (!_originalSelectionState.HasValue) {
        return;
      }

      _isSelected = _originalSelectionState.Value;
      BrushPerimeterWithCurrentState();
      CentermarkDescription.IsVisible = _isSelected;
      PlacementGroupDescription.IsVisible = !_isSelected;
      _originalSelectionState = null;
    }

    #endregion

    private bool _isSelected;

    private bool _isVirtuallySelected;

    private bool? _originalSelectionState;

    public void ShowCentermark(bool isVisible) {
      CentermarkDescription.IsVisible = isVisible;
    }

    public int CopyCount {
      // Returns 0 when there is no dependency container.
      get => DependencyContainer?.Project.GetCutAndNestedCopyCount(Copy.Source, DependencyContainer.SettingsSource.ProjectSettings.GetChildSettings<INestSettings>().CutCopyRestrictionCondition) ?? 0;
    }
    public int MaximumCopies => Copy.Source.Constraints.Quota.TotalQuota;

    public override string Label {
      get {
        // A blank or whitespace name is replaced by the bracketed no-name resource before it is
        // formatted with the count and the quota.
        var copyName = string.IsNullOrWhiteSpace(Copy.Source.Name) ? Core.Properties.Resources.NoNameInBrackets : Copy.Source.Name;
        return string.Format(Properties.Resources.CopyVisualLabel, copyName, CopyCount, MaximumCopies);
      }
    }
  }

  /// <summary>
  /// Builds every render description from the copy's source in its first constructor. The other
  /// constructors rely on a resource or an existing builder instead.
  /// </summary>
  public abstract class CopyVisualBuilder : PatternBaseVisualBuilder {
    protected CopyVisualBuilder(NestEditor editor, VisualDependencyContainer dependencyContainer, Quaneren.Core.Nesting.Nest nest, Quaneren.Core.Nesting.Pattern.Copy copy)
      : base(editor, dependencyContainer, GetTransform(copy)) {
      Editor = editor ?? throw new ArgumentNullException(nameof(editor));
      Nest = nest ?? throw new ArgumentNullException(nameof(nest));
      Copy = copy ?? throw new ArgumentNullException(nameof(copy));

      // The same perimeter result feeds both the perimeter and the entity descriptions.
      var result = Copy.Source.GetPerimeterWithNotches(false);
      BuildPerimeterDescriptions(result);
      BuildEntityDescriptions(result);
      BuildCentermarkDescription(new SharpDX.Size2F((float) editor.CentermarkSize.Width, (float) editor.CentermarkSize.Height), editor.Brushes.Common[ProjectBrush.Centermark], editor.Brushes.Common[ProjectBrush.Background]);

      var bounds = Copy.Source.GetBounds();
      var padding = new Vector2(6, 2);
      var position = padding;
      // The label is anchored half the bounds height above the copy's origin. Its pixel offset is
      // (0, (-2 - 8) × DPI scale Y), so at a DPI scale of 1.5 it is 15 pixels up. For bounds 100
      // high, the translation is (0, -50).
      var labelDescription = new PatternLabelProperties(
          editor.Brushes.Common[ProjectBrush.Centermark],
          editor.Brushes.Common[ProjectBrush.Background],
          editor.Brushes.Common[ProjectBrush.Transparent],
          padding,
          TextElementHorizontalAlignment.Left,
          TextElementVerticalAlignment.Bottom,
          SharpDX.Matrix3x2.Translation(0, -(float) (bounds.Height / 2.0)),
          new Vector2(0, (-position.Y - 8) * (float)WindowScaleManager.CurrentDpiScale.DpiScaleY));
      BuildLabelDescription(() => Label, labelDescription);

     Core.Projection.ProjectionFillColorType mustUseTheReturn = default;
      // PickupGroupText also writes a fill-color type into the ref local. That value is not used
      // here.
      BuildPlacementGroupDescription(Core.Projection.ProjectionUtilities.PickupGroupText(Copy.Source, Editor.PlacementGroups, dependencyContainer.ProjectorSettings, ref mustUseTheReturn),
          editor.Brushes.Common[ProjectBrush.PlacementGroupText],
          editor.Brushes.Common[ProjectBrush.PlacementGroupFill],
          editor.Brushes.Common[ProjectBrush.PlacementGroupStroke]);

      BuildPickupLabelDescription(-1, editor.Brushes.Common[ProjectBrush.PickupLabel]);
    }

    /// <summary>
    /// Shares the source builder's editor and copy and only swaps in the nest.
    /// </summary>
    /// <summary>
    /// A visual on the resource of an already built visual of the same source: the resource holds
    /// the descriptions.
    /// </summary>
    protected CopyVisualBuilder(NestEditor editor, VisualDependencyContainer dependencyContainer, Quaneren.Core.Nesting.Nest nest, Quaneren.Core.Nesting.Pattern.Copy copy, Core.Rendering.VisualResource resource)
      : base(dependencyContainer, resource, GetTransform(copy)) {
      // Unlike the first constructor, this one builds no descriptions.
      Editor = editor ?? throw new ArgumentNullException(nameof(editor));
      Nest = nest ?? throw new ArgumentNullException(nameof(nest));
      Copy = copy ?? throw new ArgumentNullException(nameof(copy));
    }

    /// <summary>
    /// Only swaps in the nest. The editor and copy come from the source builder.
    /// </summary>
    protected CopyVisualBuilder(CopyVisualBuilder builder, Quaneren.Core.Nesting.Nest nest)
      : base(builder) {
      Editor = builder.Editor;
      Nest = nest;
      Copy = builder.Copy;
    }

    public IEditor Editor { get; }
    public override Core.Rendering.Canvas Canvas => Editor.Canvas;

    protected override int BoxPerimeterBrushIndex => Editor.Brushes.Common[ProjectBrush.BoxPerimeter];
    public Quaneren.Core.Nesting.Nest Nest { get; }
    public Quaneren.Core.Nesting.Pattern.Copy Copy { get; }

    protected override Point Location => Copy.Location;
    protected override Quaneren.Core.PerimeterType PerimeterType => Copy.PerimeterType;
    protected override Quaneren.Core.Geometry.Poly2d GetBoxPerimeter() {
      return Copy.Source.GetNestingBoxPerimeter();
    }
  }
}
