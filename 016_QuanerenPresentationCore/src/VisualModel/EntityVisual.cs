/*
 * Wraps one drawing entity together with the WPF Path that draws it, optional extra Paths for its
 * dynamic entities, a part icon Image and a set of draggable geometry handles. Tools use it as one
 * object to hit-test, transform, show, hide, select and animate. Handles are built once in the
 * constructor and placed on a lazily built canvas whose visibility follows IsSelected through a
 * binding. EntityVisualCollection holds all visuals plus live read-only selected and unselected
 * views. It subscribes to each visual's IsSelectedChanged to keep those views current and moves a
 * newly selected visual to index 0 before raising its own event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Converters;
using Quaneren.Presentation.Core.GeometryBuilders;
using Quaneren.Presentation.Core.GeometryBuilders.Conics;
using Quaneren.Presentation.Core.GeometryBuilders.Curves;
using Quaneren.Presentation.Core.GeometryBuilders.Lines;
using Quaneren.Presentation.Core.GeometryBuilders.Notches;
using Quaneren.Presentation.Core.PatternEditing;

namespace Quaneren.Presentation.Core.VisualModel
{
    [Obfuscation(Exclude = true)]
    public class EntityVisual : ObservableObject, IEquatable<Path>
    {
        private bool _isSelected;
        private Canvas _canvasForHandles;
        private AnimationTimeline _pulsingAnimation;

        /// <summary>
        /// Handles come from GeometryHandleBuilder.GetBuilder; if that returns null the visual gets
        /// no handles at all, not even for its dynamic entities. Dynamic-entity handles are added
        /// only for a ContinuousEntity with at least one dynamic shape, built per dictionary key,
        /// and null builder results are skipped.
        /// </summary>
        public EntityVisual(IToolHost host, Entity entity, Path path, Dictionary<DynamicEntity, Path> dynamicEntityShapes, Image partImage, bool isInteractable)
        {
            Entity = entity;
            Path = path;
            DynamicEntityShapes = dynamicEntityShapes;
            PartImage = partImage;
            IsInteractable = isInteractable;

            // Writes the backing field directly, so no change notification is raised during
            // construction; a non-interactable visual starts out not hit-testable.
            _isHitTestable = IsInteractable;

            var builder = GeometryHandleBuilder.GetBuilder(host, this);
            if (builder == null) return;

            _handles.AddRange(builder.Make());

            var contEntity = entity as ContinuousEntity;
            if (contEntity == null || dynamicEntityShapes == null || dynamicEntityShapes.Count == 0)
                return;

            var handles = dynamicEntityShapes.Select(i =>
                GeometryHandleBuilder.BuildDynamicEntity(host, this, contEntity, i.Key, null))
                .Where(c => c != null).SelectMany(c => c.ToArray());

            _handles.AddRange(handles);
        }

        /// <summary>
        /// Compares against this visual's main Path only, so a dynamic-entity Path never matches.
        /// </summary>
        public bool Equals(Path other)
        {
            return Path == other;
        }

        /// <summary>
        /// These handles can sit away from the stroke itself (notches, arc centres, Bezier control
        /// handles), so their squares are added to the hit-test bounds or a click on them would
        /// fall outside.
        /// </summary>
        private static bool IsOutterHandle(GeometryHandle handle)
        {
            if (handle == null || handle.Property == null)
                return false;

            return NotchHandle.Is(handle) ||
                handle.Property.Equals(ArcHandleProperty.Center) ||
                handle.Property.Equals(BezierHandleProperty.StartHandle) ||
                handle.Property.Equals(BezierHandleProperty.EndHandle) ||
                handle.Property.Equals(BezierGroupHandleProperty.StartHandle) ||
                handle.Property.Equals(BezierGroupHandleProperty.EndHandle) ||
                handle.Property.Equals(BezierGroupHandleProperty.ControlPoint);
        }

        /// <summary>
        /// Converts the handle point to view space and unions the four corners of its square; e.g.
        /// a 10x10 handle at view (100, 50) extends the bounds to cover x 95..105 and y 45..55.
        /// </summary>
        private static void ExpandBoundsToHandle(CanvasManager manager, GeometryHandle handle, ref Rect bounds)
        {
            var p = manager.GetViewPosition(handle.Point);

            var halfWidth = handle.Size.Width / 2;
            var halfHeight = handle.Size.Height / 2;

            bounds.Union(new Point(p.X + halfWidth, p.Y + halfHeight));
            bounds.Union(new Point(p.X + halfWidth, p.Y - halfHeight));
            bounds.Union(new Point(p.X - halfWidth, p.Y + halfHeight));
            bounds.Union(new Point(p.X - halfWidth, p.Y - halfHeight));
        }

        private void ExpandBoundsToOutterHandles(CanvasManager manager, ref Rect bounds)
        {
            foreach (var handle in _handles.Where(IsOutterHandle))
            {
                ExpandBoundsToHandle(manager, handle, ref bounds);
            }
        }

        /// <summary>
        /// Returns Untestable when hit testing is off, OutOfBounds outside the padded bounds,
        /// InBounds inside the bounds but off the stroke, and Success when the stroke widened by
        /// tolerance contains the point. The geometry is evaluated through PushToViewSpace so the
        /// tolerance is measured in view units.
        /// </summary>
        public VisualHitTestResult HitTest(CanvasManager manager, Point point, double tolerance)
        {
            if (!_isHitTestable)
            {
                return VisualHitTestResult.Untestable;
            }

            // A pen as wide as the tolerance turns the stroke into a band of that width for both
            // the bounds and the containment test; freezing the temporary pen stops WPF tracking
            // changes on it.
            var pen = new Pen(Brushes.Black, tolerance);
            if (pen.CanFreeze) pen.Freeze();

            return manager.PushToViewSpace(Path.Data, g =>
            {
                // Bounds use a coarse 0.25 flattening tolerance since they are only a quick
                // pre-check; the precise test below uses 0.0001.
                var strokeRenderBounds = g.GetRenderBounds(pen, 0.25, ToleranceType.Absolute);
                ExpandBoundsToOutterHandles(manager, ref strokeRenderBounds);


                // With no handles the largest handle size counts as zero.
                var width = _handles.Select(h => h.Size.Width).DefaultIfEmpty(0).Max();
                var height = _handles.Select(h => h.Size.Height).DefaultIfEmpty(0).Max();
                // Pads every side by half the largest handle plus GeometryHandle.Tolerance, so a
                // point over any handle still counts as InBounds; e.g. with a largest width of 8
                // and a tolerance of 3, left and right each grow by 7.
                strokeRenderBounds.Inflate(width / 2 + GeometryHandle.Tolerance, height / 2 + GeometryHandle.Tolerance);

                if (strokeRenderBounds.Contains(point))
                {
                    //
                    // here's where we consult the geometry for a real hit test
                    //
                    if (g.StrokeContains(pen, point, 0.0001, ToleranceType.Absolute))
                    {
                        return VisualHitTestResult.Success;
                    }

                    return VisualHitTestResult.InBounds;
                }

                return VisualHitTestResult.OutOfBounds;
            });
        }


        /// <summary>
        /// Iterates a snapshot array, so the action can change DynamicEntityShapes without breaking
        /// the loop; does nothing when there is no dictionary.
        /// </summary>
        public void ForEachDynamicShape(Action<Path> action)
        {
            if (DynamicEntityShapes == null) return;

            foreach (var s in DynamicEntityShapes.Select(p => p.Value).ToArray())
            {
                action(s);
            }
        }

        /// <summary>
        /// The same Transform instance goes to the main geometry, every dynamic shape's geometry
        /// and the handle canvas, keeping them aligned while it changes. Reading CanvasForHandles
        /// builds the canvas on first use.
        /// </summary>
        public void SetTransform(Transform transform)
        {
            Path.Data.Transform = transform;

            ForEachDynamicShape(s =>
            {
                s.Data.Transform = transform;
            });

            if (CanvasForHandles != null)
            {
                CanvasForHandles.RenderTransform = transform;
            }
        }

        /// <summary>
        /// Resets to identity MatrixTransforms rather than null, giving each target its own
        /// instance instead of one shared one.
        /// </summary>
        public void ClearTransform()
        {
            Path.Data.Transform = new MatrixTransform();

            ForEachDynamicShape(s =>
            {
                s.Data.Transform = new MatrixTransform();
            });

            if (CanvasForHandles != null)
            {
                CanvasForHandles.RenderTransform = new MatrixTransform();
            }
        }

        public void ToggleSelection()
        {
            // XOR with true flips the flag through the setter, so IsSelectedChanged fires.
            IsSelected ^= true;
        }

        /// <summary>
        /// Rebinds the handle canvas to IsSelected instead of forcing it visible, so handles appear
        /// only while the visual is selected.
        /// </summary>
        public void Show()
        {
            Path.Visibility = Visibility.Visible;

            ForEachDynamicShape(s =>
            {
                s.Visibility = Visibility.Visible;
            });

            HideHandles(isBindToSelectionState: true);
        }

        /// <summary>
        /// Sets the handle canvas to Hidden as a local value, which replaces the IsSelected binding
        /// until Show or HideHandles(true) binds it again.
        /// </summary>
        public void Hide()
        {
            Path.Visibility = Visibility.Collapsed;

            ForEachDynamicShape(s =>
            {
                s.Visibility = Visibility.Collapsed;
            });

            HideHandles(isBindToSelectionState: false);
        }

        /// <summary>
        /// Attached handles are toggled through their own Show and Hide rather than by the canvas
        /// visibility.
        /// </summary>
        private void ShowAttachedHandles()
        {
            foreach (var handle in Handles)
            {
                if (handle.AttachedHandles != null)
                {
                    foreach (var attachedHandle in handle.AttachedHandles)
                    {
                        attachedHandle.Show();
                    }
                }
            }
        }

        private void HideAttachedHandles()
        {
            foreach (var handle in Handles)
            {
                if (handle.AttachedHandles != null)
                {
                    foreach (var attachedHandle in handle.AttachedHandles)
                    {
                        attachedHandle.Hide();
                    }
                }
            }
        }

        public void ShowHandles()
        {
            if (CanvasForHandles == null)
                return;

            CanvasForHandles.Visibility = Visibility.Visible;
            ShowAttachedHandles();
        }

        /// <summary>
        /// With false the canvas is hidden outright; with true its Visibility is bound to
        /// IsSelected through BooleanToVisibilityHiddenConverter and attached handles are shown
        /// whatever the selection state.
        /// </summary>
        public void HideHandles(bool isBindToSelectionState = false)
        {
            if (CanvasForHandles == null)
                return;

            if (!isBindToSelectionState)
            {
                CanvasForHandles.Visibility = Visibility.Hidden;
                HideAttachedHandles();
                return;
            }

            var binding = new Binding(nameof(IsSelected))
            {
                Source = this,
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new BooleanToVisibilityHiddenConverter()
            };

            CanvasForHandles.SetBinding(UIElement.VisibilityProperty, binding);
            ShowAttachedHandles();
        }

        /// <summary>
        /// Sets the cursor on every handle; RestoreHandleCursors reverts each one.
        /// </summary>
        public void SetHandleCursors(Cursor cursor)
        {
            foreach (var handle in _handles)
            {
                handle.SetCursor(cursor);
            }
        }

        public void RestoreHandleCursors()
        {
            foreach (var handle in _handles)
            {
                handle.RestoreCursor();
            }
        }

        /// <summary>
        /// Dispatches on entity type: polylines and Bezier groups ask their handle builders for the
        /// neighbouring points, and every other entity gets null, which callers must expect.
        /// </summary>
        public Point2d[] GetAdjacentPoints(GeometryHandle handle)
        {
            if (Entity is PolyEntity)
            {
                return PolylineHandleBuilder.GetAdjacentPoints(this, handle);
            }
            if (Entity is BezierGroupEntity)
            {
                return BezierGroupHandleBuilder.GetAdjacentPoints(this, handle);
            }

            return null;
        }

        public Entity Entity { get; set; }
        public Entity Source { get; set; }
        public Path Path { get; private set; }
        
        private double _thicknessScalar = 1.0;
        /// <summary>
        /// Goes through Set and raises a property change, unlike IsCullable below.
        /// </summary>
        public double ThicknessScalar
        {
            get => _thicknessScalar;
            set => Set(() => ThicknessScalar, ref _thicknessScalar, value);
        }

        private bool _isCullable = true;
        public bool IsCullable
        {
            get => _isCullable;
            set => _isCullable = value;
        }

        public Dictionary<DynamicEntity, Path> DynamicEntityShapes { get; private set; }
        public Image PartImage { get; private set; }
        public event EventHandler IsSelectedChanged;

        private void OnIsSelectedChanged()
        {
            IsSelectedChanged?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// The early return skips both the notification and IsSelectedChanged when the value is
        /// unchanged, so EntityVisualCollection does not re-file a visual for the same state.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected == value) return;

                Set(() => IsSelected, ref _isSelected, value);
                OnIsSelectedChanged();
            }
        }

        public bool IsInteractable { get; private set; }

        private bool _isHitTestable = true;

        /// <summary>
        /// The reason this isn't simply determined by IsInteractable is the special case where
        /// we want to select members in context, i.e. temporarily bypass the default filters.
        /// </summary>
        public bool IsHitTestable
        {
            get => _isHitTestable;
            set => Set(() => IsHitTestable, ref _isHitTestable, value);
        }

        private readonly GeometryHandleCollection _handles = new GeometryHandleCollection();
        public GeometryHandleCollection Handles => _handles;

        /// <summary>
        /// Display lines are inserted at index 0 so they draw beneath all handle shapes, and a
        /// cursor shape is added after its handle shape so it draws on top. The canvas starts bound
        /// to IsSelected, so it stays hidden until the visual is selected.
        /// </summary>
        private Canvas MakeCanvasForHandles()
        {
            var canvas = new Canvas();

            foreach (var handle in _handles)
            {
                if (handle.DisplayLine != null)
                {
                    canvas.Children.Insert(0, handle.DisplayLine);
                }

                canvas.Children.Add(handle.Shape);

                if (handle.CursorShape != null)
                {
                    canvas.Children.Add(handle.CursorShape);
                }
            }

            var binding = new Binding(nameof(IsSelected))
            {
                Source = this,
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new BooleanToVisibilityHiddenConverter()
            };

            canvas.SetBinding(UIElement.VisibilityProperty, binding);
            return canvas;
        }

        /// <summary>
        /// Built on first access and cached, so handles added to Handles after that do not appear
        /// on it.
        /// </summary>
        public Canvas CanvasForHandles => _canvasForHandles ?? (_canvasForHandles = MakeCanvasForHandles());

        public void PulsateOpacity(bool enabled)
        {
            PulsateOpacity(enabled, RepeatBehavior.Forever);
        }

        /// <summary>
        /// Fades the Path's opacity from 1.0 to 0.5 and back, 300 ms each way, so one repeat lasts
        /// 600 ms. Passing false removes any opacity animation. On completion the animation is
        /// detached and the field cleared; with RepeatBehavior.Forever it never completes.
        /// </summary>
        public void PulsateOpacity(bool enabled, RepeatBehavior repeatBehavior)
        {
            if (!enabled)
            {
                Path.BeginAnimation(UIElement.OpacityProperty, null);
                return;
            }

            _pulsingAnimation = new DoubleAnimation
            {
                From = 1.0,
                To = 0.5,
                AutoReverse = true,
                RepeatBehavior = repeatBehavior,
                Duration = new Duration(TimeSpan.FromMilliseconds(300))
            };

            _pulsingAnimation.Completed += (s, e) =>
            {
                Path.BeginAnimation(UIElement.OpacityProperty, null);
                _pulsingAnimation = null;
            };

            Path.BeginAnimation(UIElement.OpacityProperty, _pulsingAnimation);
        }

        public AnimationTimeline PulsingAnimation => _pulsingAnimation;
    }

    /// <summary>
    /// Files every inserted or replacing visual into the selected or unselected list by its
    /// IsSelected value and attaches the handler; removal and clearing detach the handler and drop
    /// the visual from both lists.
    /// </summary>
    public class EntityVisualCollection : System.Collections.ObjectModel.ObservableCollection<EntityVisual>
    {
        private readonly System.Collections.ObjectModel.ObservableCollection<EntityVisual> _selected;
        private readonly System.Collections.ObjectModel.ObservableCollection<EntityVisual> _unselected;
        private readonly System.Collections.ObjectModel.ReadOnlyObservableCollection<EntityVisual> _selectedBacker;
        private readonly System.Collections.ObjectModel.ReadOnlyObservableCollection<EntityVisual> _unselectedBacker;

        public EntityVisualCollection()
        {
            _selected = new System.Collections.ObjectModel.ObservableCollection<EntityVisual>();
            _unselected = new System.Collections.ObjectModel.ObservableCollection<EntityVisual>();

            // The read-only wrappers follow later changes to the inner lists, so Selected and
            // Unselected stay live without exposing Add or Remove.
            _selectedBacker = new System.Collections.ObjectModel.ReadOnlyObservableCollection<EntityVisual>(_selected);
            _unselectedBacker = new System.Collections.ObjectModel.ReadOnlyObservableCollection<EntityVisual>(_unselected);
        }

        /// <summary>
        /// Adds to the new list before removing from the other. A newly selected visual is moved to
        /// index 0, which raises a Move notification before the collection's IsSelectedChanged
        /// fires.
        /// </summary>
        private void Visual_IsSelectedChanged(object sender, EventArgs e)
        {
            var visual = (EntityVisual)sender;
            if (visual.IsSelected)
            {
                _selected.Add(visual);
                if (_unselected.Contains(visual))
                {
                    _unselected.Remove(visual);
                }
                // Move selected visual to top
                Move(IndexOf(visual), 0);
            }
            else
            {
                _unselected.Add(visual);
                if (_selected.Contains(visual))
                {
                    _selected.Remove(visual);
                }
            }
            OnIsSelectedChanged(visual);
        }

        protected override void InsertItem(int index, EntityVisual newVisual)
        {
            if (newVisual.IsSelected)
            {
                _selected.Add(newVisual);
            }
            else
            {
                _unselected.Add(newVisual);
            }

            newVisual.IsSelectedChanged += Visual_IsSelectedChanged;
            base.InsertItem(index, newVisual);
        }

        /// <summary>
        /// Detaches the old visual from the handler and both lists, then files the new one by its
        /// current IsSelected before the base replace.
        /// </summary>
        protected override void SetItem(int index, EntityVisual newVisual)
        {
            var oldVisual = this[index];
            oldVisual.IsSelectedChanged -= Visual_IsSelectedChanged;
            _selected.Remove(oldVisual);
            _unselected.Remove(oldVisual);
            newVisual.IsSelectedChanged += Visual_IsSelectedChanged;

            if (newVisual.IsSelected)
            {
                _selected.Add(newVisual);
            }
            else
            {
                _unselected.Add(newVisual);
            }

            base.SetItem(index, newVisual);
        }

        protected override void RemoveItem(int index)
        {
            var visual = this[index];
            visual.IsSelectedChanged -= Visual_IsSelectedChanged;

            if (_selected.Contains(visual))
            {
                _selected.Remove(visual);
            }
            if (_unselected.Contains(visual))
            {
                _unselected.Remove(visual);
            }

            base.RemoveItem(index);
        }

        /// <summary>
        /// Handlers are detached first because base.ClearItems empties the list they are read from.
        /// </summary>
        protected override void ClearItems()
        {
            foreach (var visual in this)
            {
                visual.IsSelectedChanged -= Visual_IsSelectedChanged;
            }

            _selected.Clear();
            _unselected.Clear();
            base.ClearItems();
        }

        public event Action<EntityVisual> IsSelectedChanged;

        private void OnIsSelectedChanged(EntityVisual visual)
        {
            IsSelectedChanged?.Invoke(visual);
        }

        public IEnumerable<EntityVisual> Interactable => this.Where(v => v.IsInteractable);

        public System.Collections.ObjectModel.ReadOnlyObservableCollection<EntityVisual> Selected => _selectedBacker;
        public IEnumerable<EntityVisual> SelectedInteractable => _selectedBacker.Where(v => v.IsInteractable);

        public System.Collections.ObjectModel.ReadOnlyObservableCollection<EntityVisual> Unselected => _unselectedBacker;
        public IEnumerable<EntityVisual> UnselectedInteractable => _unselectedBacker.Where(v => v.IsInteractable);

        /// <summary>
        /// Iterates a copy because each Remove goes through RemoveItem, which changes _selected
        /// during the loop.
        /// </summary>
        public void RemoveSelected()
        {
            foreach (var entityVisual in _selected.ToArray())
            {
                Remove(entityVisual);
            }
        }

        /// <summary>
        /// Searches only interactable visuals and returns null when no Entity compares equal with
        /// ==.
        /// </summary>
        public EntityVisual FromInteractable(Entity entity)
        {
            return Interactable.FirstOrDefault(v => v.Entity == entity);
        }
    }
}
