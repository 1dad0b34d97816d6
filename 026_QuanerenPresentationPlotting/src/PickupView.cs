/*
 * Shows a nest's numbered copies turned a quarter turn about their shared centre. When labelling,
 * it steps through them in number order, highlighting the current copy and dimming those before
 * and after it. Visuals are built through the canvas. Canvas_InitialRequested, and ChangeCopies
 * (reached from SetCopies through the ChangesRequested event), generate visuals, style them with
 * BrushVisualsWithCurrentNumber and swap them into the canvas. They then publish Visuals, zoom and
 * raise Completed on the dispatcher. OnLabelTaken advances _currentCopyIndex and restyles, and
 * that index, _hasTakenFirstLabel and _isZoomingCurrent are shared by styling and zooming.
 * OnApplyTemplate must run first, since it finds the canvas and hooks its events, and Cleanup
 * queues their removal and stops the canvas render thread.
 */
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Plotting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Actions;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Actions;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Core.Rendering.Parameters;
using Quaneren.Presentation.Plotting.Parameters;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Quaneren.Presentation.Plotting
{
  [TemplatePart(Name = "PART_View", Type = typeof(System.Windows.Controls.Border))]
  [TemplatePart(Name = "PART_Canvas", Type = typeof(Quaneren.Presentation.Core.Rendering.Canvas))]
  public class PickupView : PlottingViewBase, IResourceLifetimeManager, IView
  {
    /// <summary>
    /// Opacity for copies not yet reached while labelling.
    /// </summary>
    private const float NextUpDimOpacity = 0.85f;

    /// <summary>
    /// Opacity for copies already labelled.
    /// </summary>
    private const float LabeledDimOpacity = 0.5f;

    /// <summary>
    /// Fixed at construction; when false, every copy is drawn at full opacity with its text labels
    /// hidden.
    /// </summary>
    private readonly bool _isLabeling;

    /// <summary>
    /// Copies rotated by TransformAndSetCopies; these, not NumberedCopies, are handed to the canvas
    /// and framed by ZoomAll. Null after SetCopies with no copies.
    /// </summary>
    private IReadOnlyCollection<NumberedCopy> _transformedCopies;

    /// <summary>
    /// Position of the current copy among the visuals sorted by copy number, not the copy number
    /// itself.
    /// </summary>
    private int _currentCopyIndex;

    /// <summary>
    /// Whether resizes and new visuals frame the current copy rather than all copies; ZoomToCurrent
    /// and ZoomAll set it.
    /// </summary>
    private bool _isZoomingCurrent;

    /// <summary>
    /// Lets the first OnLabelTaken call at index 0 only record that the first label was taken,
    /// without advancing.
    /// </summary>
    private bool _hasTakenFirstLabel;

    public static readonly DependencyProperty IsShowingLabelsProperty;

    public bool IsShowingLabels
    {
      get => (bool)GetValue(IsShowingLabelsProperty);

      set => SetValue(IsShowingLabelsProperty, value);
    }

    /// <summary>
    /// The copies as passed in, before rotation.
    /// </summary>
    public IReadOnlyCollection<NumberedCopy> NumberedCopies
    {
      get;
      private set;
    }

    static PickupView()
    {
      IsShowingLabelsProperty = DependencyProperty.Register(nameof(IsShowingLabels), typeof(bool), typeof(PickupView), new PropertyMetadata(true));
      DefaultStyleKeyProperty.OverrideMetadata(typeof(PickupView), new FrameworkPropertyMetadata(typeof(PickupView)));
    }

    /// <summary>
    /// Example: labelsAlreadyTaken 3 gives index 2 with the first label marked taken, so the copy
    /// at position 2 is shown as current; 0 gives index 0 with the flag clear. Zooming to the
    /// current copy is kept only when labelling.
    /// </summary>
    public PickupView(IReadOnlyCollection<NumberedCopy> copies, bool isLabeling, bool isZoomingCurrent, int labelsAlreadyTaken)
    {
      NumberedCopies = copies;
      TransformAndSetCopies(copies);
      ResourceLifetimeManager = this;
      _isLabeling = isLabeling;
      _isZoomingCurrent = (isLabeling & isZoomingCurrent);
      _currentCopyIndex = Math.Max(0, labelsAlreadyTaken - 1);
      _hasTakenFirstLabel = labelsAlreadyTaken > 0;
    }

    protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
    {
      base.OnRenderSizeChanged(sizeInfo);
      // Nothing to zoom until the control is loaded, has a canvas and has a non-empty size.
      if (!IsLoaded || Canvas == null || ActualWidth <= 0.0 || ActualHeight <= 0.0)
        return;
      // The zoom is queued at Render priority rather than done inline, so it runs after this
      // handler returns.
      Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, (System.Action)(() =>
      {
        if (_isZoomingCurrent)
          ZoomToCurrent();
        else
          ZoomAll();
      }));
    }

    /// <summary>
    /// Turns every copy a quarter turn about the centre of the copies' combined bounds: the centre
    /// is shifted to the origin, rotated by pi/2, then shifted back.
    /// </summary>
    private void TransformAndSetCopies(IReadOnlyCollection<NumberedCopy> copies)
    {
      RectangularBounds bounds = GetBounds(copies);
      Quaneren.Core.Geometry.Transform2d tm = new Quaneren.Core.Geometry.Transform2d();
      tm.Translate(-bounds.Center);
      tm.Rotate(Math.PI / 2.0);
      tm.Translate(bounds.Center);
      _transformedCopies = copies.Select(c => c.Transform(tm)).ToList();
    }

    /// <summary>
    /// Resets labelling to the first copy. A null or empty set clears the canvas directly and nulls
    /// the rotated copies so ZoomAll does nothing. Otherwise the canvas is asked for a change,
    /// which comes back through Canvas_ChangesRequested into ChangeCopies.
    /// </summary>
    public void SetCopies(IReadOnlyCollection<NumberedCopy> copies)
    {
      NumberedCopies = copies;
      _currentCopyIndex = 0;
      _hasTakenFirstLabel = false;
      if (copies == null || copies.Count == 0)
      {
        Canvas.RemoveRenderDescriptions(ResourceLifetimeManager.References(this));
        Visuals.Clear();
        _transformedCopies = null;
        return;
      }
      TransformAndSetCopies(copies);
      ChangeCopiesParameter parameter = new ChangeCopiesParameter(ProjectDefinition, Visuals, ResourceLifetimeManager, PresentationSettingsSource, ProjectorSettingsSource, _transformedCopies, CancellationToken.None);
      Canvas.RequestChanges(parameter);
    }

    /// <summary>
    /// Example with three visuals starting at index 0: call 1 only sets the flag, call 2 gives
    /// index 1, call 3 gives 2, and call 4 gives 3 and returns without restyling. Does nothing when
    /// there are no visuals.
    /// </summary>
    public void OnLabelTaken()
    {
      if (!Visuals.Any())
        return;
      if (_currentCopyIndex == 0 && !_hasTakenFirstLabel)
      {
        _hasTakenFirstLabel = true;
        return;
      }
      _currentCopyIndex++;
      if (_currentCopyIndex >= Visuals.Count)
        return;
      BrushVisualsWithCurrentNumber(Visuals.Values);
      Canvas.Render();
      if (_isZoomingCurrent)
        Dispatcher?.Invoke(ZoomToCurrent);
    }

    /// <summary>
    /// Applies the same opacity to every render element of the visual.
    /// </summary>
    private static void ChangeVisualOpacity(PlottingVisual visual, float opacity)
    {
      visual.RenderDescriptions.ForEach(d => d.Element.Opacity = opacity);
    }

    /// <summary>
    /// Only text elements are touched: they are shown with the given brush when labels are on and
    /// hidden otherwise.
    /// </summary>
    private static void ChangeVisualLabelBrush(PlottingVisual visual, bool showLabels, int brush)
    {
      foreach (var description in visual.RenderDescriptions.Where(d => d.Element is TextElement))
      {
        description.IsVisible = showLabels;
        if (showLabels)
          ((TextElement)description.Element).Brush = brush;
        else
          description.IsVisible = false;
      }
    }

    /// <summary>
    /// Styles visuals by their position in copy-number order against _currentCopyIndex. Example
    /// with index 2: positions 0 and 1 are Waiting with the previous-label brush at 0.5 opacity,
    /// and position 2 is Source with the current brush at full opacity. Positions 3 onward are
    /// Source with the plain label brush at 0.85. Without labelling, all are Source at full opacity
    /// with labels hidden.
    /// </summary>
    private void BrushVisualsWithCurrentNumber(IEnumerable<PlottingVisual> visuals)
    {
      // The dependency property is read through the dispatcher because only its owning thread may
      // access it; with no dispatcher, labels count as shown.
      bool isLabeling = _isLabeling && (Dispatcher?.Invoke(() => IsShowingLabels) ?? true);
      List<PlottingVisual> source = visuals.OrderBy(v => v.NumberedCopy.Number).ToList();
      for (int visualIndex = 0; visualIndex < source.Count; visualIndex++)
      {
        PlottingVisual visual = source[visualIndex];
        int brush;
        PlottingVisualState state;
        float opacity;
        if (isLabeling)
        {
          if (visualIndex < _currentCopyIndex)
          {
            state = PlottingVisualState.Waiting;
            brush = Brushes.Common[ProjectBrush.PickupLabelPrevious];
            opacity = LabeledDimOpacity;
          }
          else if (visualIndex == _currentCopyIndex)
          {
            state = PlottingVisualState.Source;
            brush = Brushes.Common[ProjectBrush.PickupLabelCurrent];
            opacity = 1.0f;
          }
          else if (visualIndex == _currentCopyIndex + 1)
          {
            state = PlottingVisualState.Source;
            brush = Brushes.Common[ProjectBrush.PickupLabel];
            opacity = NextUpDimOpacity;
          }
          else
          {
            state = PlottingVisualState.Source;
            brush = Brushes.Common[ProjectBrush.PickupLabel];
            opacity = NextUpDimOpacity;
          }
        }
        else
        {
          state = PlottingVisualState.Source;
          brush = Brushes.Common[ProjectBrush.PickupLabel];
          opacity = 1.0f;
        }
        visual.SetVisualState(state, false);
        ChangeVisualOpacity(visual, opacity);
        ChangeVisualLabelBrush(visual, isLabeling, brush);
      }
    }

    /// <summary>
    /// Combined bounds of the copies' geometry, used as the rotation centre and by ZoomAll.
    /// </summary>
    private static RectangularBounds GetBounds(IEnumerable<NumberedCopy> copies)
    {
      return new RectangularBounds(copies.Select(c => c.Copy));
    }

    public event EventHandler Completed;

    /// <summary>
    /// Builds the first set of visuals when the canvas asks for them; nothing happens without a
    /// current nest that has copies.
    /// </summary>
    private void Canvas_InitialRequested(object sender, InitialRequestedEventArgs e)
    {
      if (!(e.Parameter is InitialRequestedParameter parameter))
        return;
      Nest currentNest = parameter.ProjectDefinition.Project.CurrentNest;
      if (currentNest == null || currentNest.Copies.Count == 0)
        return;
      // Brushes are set here before BrushVisualsWithCurrentNumber reads them below.
      Brushes = ProjectBrushes.Build(Canvas, parameter.ProjectDefinition);
      PlacementGroups = new PlacementGroups(parameter.ProjectDefinition.Project);
      if (parameter.IsPlacementGroupsVisible)
        Canvas.AddRenderingGroup(ProjectRenderingGroups.PlacementGroups);
      PlottingVisualDictionary visuals = GenerateVisuals(parameter.VisualDependencyContainer, parameter.ResourceLifetimeManager, parameter.Copies, e.CancellationToken);
      // A cancelled build is discarded; its visuals are disposed only when the lifetime manager
      // references this view.
      if (e.CancellationToken.IsCancellationRequested)
      {
        if (parameter.ResourceLifetimeManager.References(this))
          visuals.Dispose();
      }
      else
      {
        BrushVisualsWithCurrentNumber(visuals.Values);
        // Old render descriptions are swapped for the new ones on the canvas before Visuals is
        // updated.
        Canvas?.ReplaceRenderDescriptions(parameter.OldVisuals.AllRenderDescriptions, visuals.AllRenderDescriptions, parameter.ResourceLifetimeManager.References(this));
        // Visuals, the zoom and Completed are handled on the dispatcher thread, so ZoomToCurrent
        // and ZoomAll see the new Visuals.
        Dispatcher?.Invoke(() =>
        {
          Visuals = visuals;
          if (Canvas != null)
          {
            if (_isZoomingCurrent)
              ZoomToCurrent();
            else
              ZoomAll();
          }
          Completed?.Invoke(this, EventArgs.Empty);
        });
      }
    }

    /// <summary>
    /// Same build, cancel and publish path as Canvas_InitialRequested, for copies sent by
    /// SetCopies; an empty set is ignored.
    /// </summary>
    private void ChangeCopies(ChangeCopiesParameter parameter)
    {
      if (parameter.Copies.Count == 0)
        return;
      PlottingVisualDictionary visuals = GenerateVisuals(parameter.VisualDependencyContainer, parameter.ResourceLifetimeManager, parameter.Copies, parameter.CancellationToken);
      if (parameter.CancellationToken.IsCancellationRequested)
      {
        if (parameter.ResourceLifetimeManager.References(this))
          visuals.Dispose();
      }
      else
      {
        BrushVisualsWithCurrentNumber(visuals.Values);
        Canvas?.ReplaceRenderDescriptions(parameter.OldVisuals.AllRenderDescriptions, visuals.AllRenderDescriptions, parameter.ResourceLifetimeManager.References(this));
        Dispatcher?.Invoke(() =>
        {
          Visuals = visuals;
          if (Canvas != null)
          {
            if (_isZoomingCurrent)
              ZoomToCurrent();
            else
              ZoomAll();
          }
          Completed?.Invoke(this, EventArgs.Empty);
        });
      }
    }

    private void Canvas_ChangesRequested(object sender, ChangesRequested e)
    {
      object parameter = e.Parameter;
      // Other change parameters are ignored.
      if (parameter != null && parameter is ChangeCopiesParameter changeCopiesParameter)
      {
        ChangeCopiesParameter parameter2 = changeCopiesParameter;
        ChangeCopies(parameter2);
      }
    }

    /// <summary>
    /// Frames the current copy with a quarter of extra margin and keeps following it on later
    /// resizes and label steps. With the index past the last visual, the view is left unchanged
    /// though the flag is still set.
    /// </summary>
    public void ZoomToCurrent()
    {
      _isZoomingCurrent = true;
      List<PlottingVisual> source = Visuals.Values.OrderBy(v => v.NumberedCopy.Number).ToList();
      if (_currentCopyIndex >= source.Count)
        return;
      RectangularBounds bounds = source[_currentCopyIndex].Bounds.ToRectangularBounds();
      Canvas.Bounds = bounds.InflateByFraction(0.25).ToRectangleF();
      Canvas.ZoomAll();
    }

    /// <summary>
    /// Frames all rotated copies and stops following the current copy.
    /// </summary>
    public void ZoomAll()
    {
      _isZoomingCurrent = false;
      if (_transformedCopies == null || !_transformedCopies.Any())
        return;
      Canvas.Bounds = GetBounds(_transformedCopies).ToRectangleF();
      Canvas.ZoomAll();
    }

    /// <summary>
    /// Visuals are disposed if the lifetime manager references this view and only cleared
    /// otherwise. That request and the unhooking of template parts are queued on the canvas before
    /// its render thread is stopped.
    /// </summary>
    public void Cleanup()
    {
      BindingOperations.ClearAllBindings(this);
      Canvas.RequestChanges(new LocalFunctionParameter<IResourceLifetimeManager>(delegate (IResourceLifetimeManager manager)
      {
        if (manager.References(this))
          Visuals.Dispose();
        else
          Visuals.Clear();
      }, ResourceLifetimeManager));
      Canvas.QueueDispatch(ClearTemplateParts);
      Canvas.StopRenderThread();
    }

    /// <summary>
    /// The rotated copies, not NumberedCopies, are what the first canvas build receives.
    /// </summary>
    protected override InitialRequestedParameter GetInitialRequestedParameter()
    {
      return new InitialRequestedParameter(ProjectDefinition, Visuals, ResourceLifetimeManager, PresentationSettingsSource, ProjectorSettingsSource, IsPlacementGroupsVisible, _transformedCopies);
    }

    /// <summary>
    /// Drops the border reference and detaches the canvas event handlers.
    /// </summary>
    private void ClearTemplateParts()
    {
      if (View != null)
        View = null;
      if (Canvas != null)
      {
        Canvas.InitialRequested -= Canvas_InitialRequested;
        Canvas.ChangesRequested -= Canvas_ChangesRequested;
      }
    }

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();
      // Detaches handlers from the canvas of any earlier template before taking the new parts.
      ClearTemplateParts();
      View = this.GetTemplatePart<Border>("PART_View");
      Canvas = this.GetTemplatePart<Quaneren.Presentation.Core.Rendering.Canvas>("PART_Canvas");
      Canvas.DebugIdentifier = this;
      Canvas.InitialRequested += Canvas_InitialRequested;
      Canvas.ChangesRequested += Canvas_ChangesRequested;
    }
  }
}
