/*
 * Connects the editor control to the parts of its WPF template and keeps a dictionary of entity
 * visuals for rendering and selection. OnApplyTemplate clears the previous parts and stops the old
 * canvas render thread. It then fetches the view, canvas, overlay and origin parts, subscribes to
 * their events, copies the zoom settings and hands the view and canvas to the input manager.
 * EntityVisualDictionary keys each visual by its entity and sorts new items into selected and
 * unselected lists. Its copy-based methods return changed clones and leave the source dictionary
 * untouched, and its queries leave out items waiting for removal.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Actions;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Core.Tools;
using GalaSoft.MvvmLight.Messaging;
using Canvas = Quaneren.Presentation.Core.Rendering.Canvas;
using Point = System.Windows.Point;

namespace Quaneren.Presentation.Pattern
{
    public partial class PatternEditor : Control, IEditor, IPatternEditor, IResourceLifetimeManager, IGeometryCacheSource, IPanelContentHost
    {
        /// <summary>
        /// This can run again when the template is reapplied, so the old parts are cleared and the
        /// previous canvas's render thread is stopped before new parts are fetched. The null check
        /// covers the first call, when there is no canvas yet.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            ClearTemplateParts();
            Canvas?.StopRenderThread();

            View = this.GetTemplatePart<Grid>(PatternEditorParts.View);
            View.GotKeyboardFocus += View_GotKeyboardFocus;
            View.LostKeyboardFocus += View_LostKeyboardFocus;
            View.PreviewMouseDown += View_PreviewMouseDown;
            // Focus is requested only after the focus handlers are attached, so those handlers see
            // this first focus change.
            View.Focus();

            Canvas = this.GetTemplatePart<Canvas>(PatternEditorParts.Canvas);
            Canvas.Loaded += Canvas_Loaded;
            Canvas.InitialRequested += Canvas_InitialRequested;
            Canvas.ChangesRequested += Canvas_ChangesRequested;

            Canvas.Viewer.ViewChanged += Viewer_ViewChanged;
            Canvas.Viewer.PanningViewChanged += Viewer_PanningViewChanged;

            // WPF's FindResource throws if no resource has this name, and the cast fails if the
            // resource is not a ContextMenu.
            Canvas.ContextMenu = (ContextMenu)Canvas.FindResource(DefaultContextMenuResourceName);
            Canvas.ContextMenuOpening += Canvas_ContextMenuOpening;
            Canvas.ContextMenuClosing += Canvas_ContextMenuClosing;
            Canvas.DpiScaleChanged += Canvas_DpiScaleChanged;

            // These editor settings are copied onto the canvas once, at template time.
            Canvas.ZoomFactorConstant = this.ZoomFactor;
            Canvas.InvertZoomDirection = this.InvertZoomDirection;
            Canvas.DebugIdentifier = this;
            Canvas.Statistics = CanvasStatistics;
            // The cursor panel starts collapsed and binds to the editor through its DataContext.
            CursorInformationView = new CursorInformationView
            {
                DataContext = this,
                Visibility = Visibility.Collapsed
            };

            Overlay = this.GetTemplatePart<System.Windows.Controls.Canvas>(PatternEditorParts.Overlay);
            // Children added later draw above earlier ones, so the cursor panel sits over both
            // marquee paths.
            Overlay.Children.Add(SelectionMarquee.Path);
            Overlay.Children.Add(DetectionAreaMarquee.Path);
            Overlay.Children.Add(CursorInformationView);

            Origin = this.GetTemplatePart<System.Windows.Controls.Canvas>(PatternEditorParts.Origin);
            Origin.Visibility = IsShowingOrigin ? Visibility.Visible : Visibility.Collapsed;

            // This runs last because the input manager needs the view and canvas that were
            // assigned above.
            InputEventManager.Initialize(View, Canvas, EditingSource);
            InputEventManager.CanvasCoordinatesChanged += InputEventManager_CanvasCoordinatesChanged;

        }

        Dispatcher IEditor.Dispatcher => Dispatcher;
        
        /// <summary>
        /// Forwards the interface's Loaded event to the control's own Loaded routed event.
        /// </summary>
        event RoutedEventHandler IPatternEditor.Loaded
        {
            add => Loaded += value;
            remove => Loaded -= value;
        }
    }


    public class EntityVisualDictionary : SelectableVisualDictionary<Entity, Entity, EntityVisual>
    {
        public EntityVisualDictionary()
        {
        }

        public EntityVisualDictionary(IEnumerable<EntityVisual> visuals)
        {
            foreach (EntityVisual visual in visuals)
            {
                Add(visual.Entity, visual);
            }
        }

        /// <summary>
        /// Copy constructor. The clone methods below use the default, writable form, so their
        /// RemoveRange and AddRange calls take effect.
        /// </summary>
        public EntityVisualDictionary(
            EntityVisualDictionary dictionary, bool isReadOnly = false) : base(dictionary, isReadOnly)
        {
        }

        /// <summary>
        /// An entity that is waiting for removal is still in the dictionary but is left out here
        /// and in the queries below.
        /// </summary>
        public IEnumerable<Entity> Interactive => _dictionary
            .Where(p => p.Value.IsInteractive)
            .Select(p => p.Key)
            .Except(_itemsWaitingRemoval);

        public IEnumerable<Entity> SelectedInteractive => _selected
            .Except(_itemsWaitingRemoval)
            .Where(e => this[e].IsInteractive);

        public IEnumerable<Entity> UnselectedInteractive => _unselected
            .Except(_itemsWaitingRemoval)
            .Where(e => this[e].IsInteractive);

        public IEnumerable<Entity> VirtuallySelectedInteractive => _dictionary
            .Where(e => e.Value.IsInteractive && e.Value.IsVirtuallySelected)
            .Select(p => p.Key)
            .Except(_itemsWaitingRemoval);

        
        public IEnumerable<RenderDescription> AllRenderDescriptions => this.SelectMany(v => v.Value.RenderDescriptions);

        /// <summary>
        /// Files a newly added entity under selected or unselected from its visual's current state.
        /// The Contains checks stop the same entity being listed twice. The IsSelectedChanged
        /// subscription lets the lists follow later selection changes.
        /// </summary>
        protected override void SetupNewItem(Entity entity)
        {
            EntityVisual visual = _dictionary[entity];

            if (visual.IsSelected)
            {
                if (!_selected.Contains(entity))
                    _selected.Add(entity);
                LastSelected = entity;
            }
            else if (!_unselected.Contains(entity))
                _unselected.Add(entity);

            visual.IsSelectedChanged += Visual_IsSelectedChanged;
        }
        
        protected override Entity GetKey(Entity model) => model;
        protected override Entity GetModel(EntityVisual visual) => visual.Entity;

        /// <summary>
        /// On a read-only dictionary this returns without adding anything and without raising an
        /// error.
        /// </summary>
        public void AddRange(EntityVisualDictionary dictionary)
        {
            if (IsReadOnly)
                return;
            foreach (KeyValuePair<Entity, EntityVisual> pair in dictionary)
                Add(pair);
        }

        public void AddRange(IEnumerable<EntityVisual> visuals)
        {
            if (IsReadOnly)
                return;
            foreach (EntityVisual visual in visuals)
            {
                Add(visual.Entity, visual);
            }
        }

        /// <summary>
        /// Works on a clone, so the caller's dictionary is unchanged. Removal runs before the new
        /// visuals are added.
        /// </summary>
        public EntityVisualDictionary Replace(
            IEnumerable<Entity> oldEntities,
            EntityVisualDictionary newVisuals)
        {
            EntityVisualDictionary clone = new EntityVisualDictionary(this);
            clone.RemoveRange(oldEntities);
            clone.AddRange(newVisuals);

            return clone;
        }

        public EntityVisualDictionary Except(IEnumerable<Entity> keys)
        {
            EntityVisualDictionary clone = new EntityVisualDictionary(this);
            clone.RemoveRange(keys);

            return clone;
        }

        public EntityVisualDictionary Include(
            EntityVisualDictionary entities)
        {
            EntityVisualDictionary clone = new EntityVisualDictionary(this);
            clone.AddRange(entities);

            return clone;
        }

        /// <summary>
        /// Evaluated lazily, and only the first entity returned by each transform is kept. For
        /// example, a displacement of (5, 0) yields a copy of every key shifted 5 units along x.
        /// </summary>
        public IEnumerable<Entity> GetTranslatedClones(Point2d displacement)
        {
            Transform2d tm = Transform2d.Translation(displacement);

            foreach (Entity key in Keys)
                yield return key.GetTransformedEntities(tm).First();
        }
        
        /// <summary>
        /// A virtual selection takes priority. The real selection is returned only when no
        /// interactive visual is virtually selected.
        /// </summary>
        public List<Entity> GetRealOrVirtualSelectedInteractive()
        {
            if (!VirtuallySelectedInteractive.Any())
                return SelectedInteractive.ToList();

            return VirtuallySelectedInteractive.ToList();
        }


        /// <summary>
        /// Entities that have no visual in this dictionary are skipped rather than causing a lookup
        /// failure.
        /// </summary>
        public IEnumerable<RenderDescription> GetAllRenderDescriptions(IEnumerable<Entity> entities)
        {
            return entities
                .Where(e => ContainsKey(e))
                .SelectMany(e => this[e].RenderDescriptions);
        }
    }
}
