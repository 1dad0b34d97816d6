/*
 * Exposes the seam settings of one selected continuous entity (width, start and end style, cutting
 * tool) as bindable properties. The constructor snapshots the current seam values. Each setter
 * builds a replacement entity through a factory method and hands it to the pattern manager inside
 * one undo record. AddToHost then swaps the visual, rebuilds paths and reports a selection change.
 * The getters keep returning the snapshot, not the value just set.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.VisualModel;
using static System.Windows.MessageBoxButton;

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Seam
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public class SeamProperties : ObservableObject, IFocusable
    {
        private readonly IToolHost _host;
        private readonly EntityVisual _visual;
        /// <summary>
        /// Snapshot taken in the constructor; stays 0 when the visual's entity is not a
        /// ContinuousEntity.
        /// </summary>
        private readonly double _width;
        private readonly SeamStyle _selectedStartStyle;
        private readonly SeamStyle _selectedEndStyle;
        private CollectionView _availableTools;
        private readonly Tool _selectedTool;

        public SeamProperties(IToolHost host, EntityVisual visual)
        {
            if (host == null || visual == null)
                throw new NullReferenceException("A required dependency was null.");
            _host = host;
            // Subscribes so length-bound values refresh when the unit setting changes; Cleanup
            // must remove this handler, or the settings source keeps this instance alive.
            _host.EditingSource.SettingsSource.LengthUnitsChanged += SettingsSource_LengthUnitsChanged;
            _visual = visual;
            var entity = visual.Entity as ContinuousEntity;
            // Non-continuous entities leave width, styles and tool at their default values, but
            // the unit subscription above is already in place.
            if (entity == null)
                return;
            _width = entity.Seam.Width;
            _selectedStartStyle = entity.Seam.StartStyle;
            _selectedEndStyle = entity.Seam.EndStyle;
            _selectedTool = _host.GetProcessTool(entity.Seam.Layer);
        }

        protected void SettingsSource_LengthUnitsChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged();
        }

        public override void Cleanup()
        {
            _host.EditingSource.SettingsSource.LengthUnitsChanged -= SettingsSource_LengthUnitsChanged;
        }

        public IToolHost Host
        {
            get { return _host; }
        }

        public EntityVisual Visual
        {
            get { return _visual; }
        }

        public LengthConverter LengthConverter
        {
            get { return Host.EditingSource.SettingsSource.LengthConverter; }
        }

        public event EventHandler FocusRequested;

        public void Focus()
        {
            // Copies the delegate first, so a subscriber removed between the null check and the
            // call cannot cause a null invocation.
            var handler = FocusRequested;
            if (handler != null)
                handler(this, new EventArgs());
        }

        public void Focus(object state)
        {
            Focus();
        }

        /// <summary>
        /// Completion callback for PatternManager.Replace: state must be a VisualSource, because
        /// its Visual is swapped for the new entity before paths are rebuilt and selection
        /// listeners are notified.
        /// </summary>
        private void AddToHost(object state, Entity entity)
        {
            var s = (VisualSource)state;
            Host.ReplaceVisual(s.Visual, entity, true);
            Host.RebuildPaths();
            Host.OnSelectedChanged();
        }

        private Entity MakeEntityWithWidth(object state)
        {
            var source = (SimpleValueSource<double>)state;
            var wrapper = (ContinuousEntity)source.Visual.Entity;

            // Without an existing seam, a new one is built on the layer mapped from the selected
            // tool, using the current start and end styles, so only the width comes from the edit.
            var newSeam = wrapper.HasSeam ? wrapper.Seam.WithWidth(source.Value) : new Quaneren.Core.Entities.Seam(_host.ToolMap.GetLayer(SelectedTool), source.Value, SelectedStartStyle, SelectedEndStyle);

            return wrapper.With(seam: newSeam);
        }

        private void ChangeWidth(double width)
        {
            // Rejects zero, negative and tiny widths before any undo record starts; for example
            // 0.004 shows the error and changes nothing, while 0.005 passes.
            if (width < 0.005)
            {
                UniformMessageBox.ShowError(Resources.InvalidSeam, OK);
                return;
            }

            var source = new SimpleValueSource<double>(Visual, width);

            // Record and Stop bracket the replacement so it becomes one undo step titled with the
            // seam change header; every setter below follows the same pattern.
            Host.UndoRedo.Record();
            Host.PatternManager.Replace(Visual.Entity, source, MakeEntityWithWidth, AddToHost);
            Host.UndoRedo.Stop(Resources.ChangedLineSeamUndoHeader);
        }

        public double Width
        {
            get { return _width; }
            set { ChangeWidth(value); }
        }

        public IEnumerable<SeamStyle> SeamStyles
        {
            get
            {
                yield return SeamStyle.Square;
                yield return SeamStyle.Slant;
            }
        }

        private static Entity MakeEntityWithStartStyle(object state)
        {
            var source = (SimpleValueSource<SeamStyle>)state;

            var wrapper = (ContinuousEntity)source.Visual.Entity;
            // A seam created here gets width 0, the entity's own layer and a square end style.
            var newSeam = wrapper.HasSeam ? wrapper.Seam.WithStartStyle(source.Value) : new Quaneren.Core.Entities.Seam(wrapper.Layer, 0, source.Value, SeamStyle.Square);

            return wrapper.With(seam: newSeam);
        }

        private void ChangeStartStyle(SeamStyle startStyle)
        {
            var source = new SimpleValueSource<SeamStyle>(Visual, startStyle);

            Host.UndoRedo.Record();
            Host.PatternManager.Replace(Visual.Entity, source, MakeEntityWithStartStyle, AddToHost);
            Host.UndoRedo.Stop(Resources.ChangedLineSeamUndoHeader);
        }

        public SeamStyle SelectedStartStyle
        {
            get { return _selectedStartStyle; }
            set { ChangeStartStyle(value); }
        }

        private static Entity MakeEntityWithEndStyle(object state)
        {
            var source = (SimpleValueSource<SeamStyle>)state;
            var wrapper = (ContinuousEntity)source.Visual.Entity;
            // Mirror of the start-style case: a new seam gets width 0, the entity's layer and a
            // square start style.
            var newSeam = wrapper.HasSeam ? wrapper.Seam.WithEndStyle(source.Value) : new Quaneren.Core.Entities.Seam(wrapper.Layer, 0, SeamStyle.Square, source.Value);
            return wrapper.With(seam: newSeam);
        }

        private void ChangeEndStyle(SeamStyle endStyle)
        {
            var source = new SimpleValueSource<SeamStyle>(Visual, endStyle);

            Host.UndoRedo.Record();
            Host.PatternManager.Replace(Visual.Entity, source, MakeEntityWithEndStyle, AddToHost);
            Host.UndoRedo.Stop(Resources.ChangedLineSeamUndoHeader);
        }

        public SeamStyle SelectedEndStyle
        {
            get { return _selectedEndStyle; }
            set { ChangeEndStyle(value); }
        }

        public CollectionView AvailableTools
        {
            get
            {
                if (_availableTools != null)
                    return _availableTools;
                // The default view is shared by every binding to ToolMap.Values, so the filter set
                // below applies to all of them; the view is built once and cached.
                _availableTools = (CollectionView)CollectionViewSource.GetDefaultView(_host.EditingSource.ToolMap.Values);
                _availableTools.Filter = i =>
                {
                    var tool = (Tool)i;
                    // Only cutting tools can cut a seam allowance; other tools are hidden
                    // from the list.
                    return tool.ProcessType == ProcessType.Cut;
                };
                return _availableTools;
            }
        }

        private static Entity MakeEntityWithLayer(object state)
        {
            var source = (SimpleValueSource<Quaneren.Core.Layer>)state;
            var wrapper = (ContinuousEntity)source.Visual.Entity;
            // With no seam, a new one uses the chosen layer, width 0 and square styles at both
            // ends.
            var newSeam = wrapper.HasSeam ? wrapper.Seam.WithLayer(source.Value) : new Quaneren.Core.Entities.Seam(source.Value, 0, SeamStyle.Square, SeamStyle.Square);
            return wrapper.With(seam: newSeam);
        }

        private void ChangeTool(Tool tool)
        {
            // A null tool is ignored, with no undo record started.
            if (tool == null)
                return;
            // The tool is stored on the seam as its layer, looked up through the tool map.
            var layer = _host.EditingSource.ToolMap.GetLayer(tool);
            var source = new SimpleValueSource<Quaneren.Core.Layer>(_visual, layer);
            Host.UndoRedo.Record();
            Host.PatternManager.Replace(_visual.Entity, source, MakeEntityWithLayer, AddToHost);
            Host.UndoRedo.Stop(Resources.ChangedLineSeamUndoHeader);
        }

        public Tool SelectedTool
        {
            get { return _selectedTool; }
            set { ChangeTool(value); }
        }
    }
}
