/*
 * Builds a rectangular array of copies of the selected entities, can scale the whole array to a
 * target size, and adds the copies to the pattern. The constructor wires up the selection
 * behaviours and reads the stored tool settings, then SetDefaultSpacingAndScale fills in spacing
 * and scale. Each bound property setter calls Preview, which redraws the copies only while
 * previewing is switched on. Preview and Accept run the same row and column loop through Cell and
 * GetTransformedEntity, so the preview matches what Accept commits. Cleanup writes the chosen
 * values back to the settings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.VisualModel;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Duplicate.Array
{
    [Obfuscation(Exclude = true)]
    public sealed class Tool : ContentTool
    {
        // backing store
        private ToolPanelView _view;

        /// <summary>
        /// Start at 2 by 2 and are overwritten by the stored settings when those exist.
        /// </summary>
        private int _rows = 2;
        private int _columns = 2;
        /// <summary>
        /// Column spacing is the X step between copies and row spacing is the Y step, as GetSpacing
        /// shows.
        /// </summary>
        private double _rowSpacing;
        private double _columnSpacing;

        /// <summary>
        /// Target width and height of the whole array when scaling is on, divided by ArrayWidth and
        /// ArrayHeight in GetScale.
        /// </summary>
        private bool _isScaled;
        private double _scaledWidth;
        private double _scaledHeight;

        /// <summary>
        /// Preview draws nothing until this is true; it is set by ShowPreview or the IsPreviewing
        /// property.
        /// </summary>
        private bool _isPreviewing;
        private bool _isShowingOriginal = true;

        private RelayCommand _defaultSpacingCommand;

        private RelayCommand _showPreviewCommand;
        private RelayCommand _hidePreviewCommand;

        /// <summary>
        /// Original visuals touched by the last Preview, so ClearPreview can make them visible
        /// again and ShowOriginal can toggle them.
        /// </summary>
        private readonly List<EntityVisual> _hidableVisuals = new List<EntityVisual>();

        public Tool(IToolHost host, Branch branch)
            : base(host, branch)
        {
            // The selection behaviours below share one visual instance, and Select and
            // MarqueeSelect also share one handle instance.
            VisualInstance visual = new VisualInstance(host.StickyInterval);
            HandleInstance handle = new HandleInstance(host.StickyInterval);

            InitializeBehavior(new Select(host, visual, handle, null));
            InitializeBehavior(new SelectAll(host));
            InitializeBehavior(new Multiselect(host, visual, OnSelectedChanged));
            InitializeBehavior(new SelectLinked(host, visual, OnSelectedChanged));
            InitializeBehavior(new MarqueeSelect(host, visual, handle, OnSelectedChanged));
            // Deselecting everything closes the tool with false, while the other close paths in
            // this class pass true.
            InitializeBehavior(new DeselectAll(host, () => OnCloseRequested(new CloseToolEventArgs(false))));

            // When no settings object is returned, rows, columns, scaling and show-original keep
            // their field defaults.
            ToolSettings settings = host.EditingSource.SettingsSource.PatternEditorSettings.GetSettings<ToolSettings>();

            if (settings != null)
            {
                _rows = settings.Rows;
                _columns = settings.Columns;

                _isScaled = settings.ScaleResult;
                _isShowingOriginal = settings.ShowOriginal;
            }

            // Fills spacing and scale from the current selection and the settings, and raises the
            // matching notifications.
            SetDefaultSpacingAndScale();
        }

        public override string Name => Resources.DuplicateArrayTool;

        public override string Description => Resources.DuplicateArrayToolDescription;

        public override object View => _view ?? (_view = new ToolPanelView { DataContext = this });

        public override string ImageName => "DuplicateArray";

        /// <summary>
        /// Copies each value back only if its matching Update flag is set, saves the settings, and
        /// calls the base cleanup last.
        /// </summary>
        public override void Cleanup()
        {
            ToolSettings settings = Host.EditingSource.SettingsSource.PatternEditorSettings.GetSettings<ToolSettings>();

            if (settings != null)
            {
                if (settings.RowsAndColumnsUpdate)
                {
                    settings.Rows = _rows;
                    settings.Columns = _columns;
                }

                if (settings.RowsAndColumnsSpacingUpdate)
                {
                    settings.RowSpacing = RowSpacing;
                    settings.ColumnSpacing = ColumnSpacing;
                }

                if (settings.ScaleResultUpdate)
                {
                    settings.ScaleResult = _isScaled;
                }

                if (settings.ScaleUpdate)
                {
                    settings.ScaleWidth = ScaledWidth;
                    settings.ScaleHeight = ScaledHeight;
                }

                if (settings.ShowOriginalUpdate)
                {
                    settings.ShowOriginal = _isShowingOriginal;
                }

                Host.EditingSource.SettingsSource.Save();
            }

            base.Cleanup();
        }

        /// <summary>
        /// Closes the tool once nothing is selected; while anything is still selected it does
        /// nothing.
        /// </summary>
        private void OnSelectedChanged()
        {
            if (Host.Visuals.SelectedInteractable.Any())
            {
                return;
            }

            OnCloseRequested(new CloseToolEventArgs(true));
        }

        /// <summary>
        /// Drops the pattern manager's pending work, clears the selection, returns focus to the
        /// view and then closes.
        /// </summary>
        public override void Cancel(ProfileData data)
        {
            Host.PatternManager.Cancel();
            Host.DeselectAll();

            Host.FocusView();

            OnCloseRequested(new CloseToolEventArgs(true));
        }

        /// <summary>
        /// Default spacing is the bounding-box size of the selection, so copies sit edge to edge.
        /// The default scale target is that same size, which fits the whole array back into the
        /// original box: a 10-wide selection in 2 columns gives an ArrayWidth of 20, a ScaledWidth
        /// of 10 and a scale factor of 0.5.
        /// </summary>
        private void SetDefaultSpacingAndScale()
        {
            ToolSettings settings = Host.EditingSource.SettingsSource.PatternEditorSettings.GetSettings<ToolSettings>();

            // With no selection the computed values are skipped, and the fields keep whatever they
            // held before.
            if (Host.Visuals.SelectedInteractable.Any())
            {
                Point2d spacing = GetSpacing(Host.Visuals.SelectedInteractable.Select(v => v.Entity));

                if (settings != null)
                {
                    if (settings.AutoSpacing)
                    {
                        _rowSpacing = spacing.Y;
                        _columnSpacing = spacing.X;
                    }

                    if (settings.AutoScale)
                    {
                        _scaledWidth = spacing.X;
                        _scaledHeight = spacing.Y;
                    }
                }
                else
                {
                    // Without settings, both spacing and scale always follow the selection.
                    _rowSpacing = spacing.Y;
                    _columnSpacing = spacing.X;

                    _scaledWidth = spacing.X;
                    _scaledHeight = spacing.Y;
                }
            }

            // Settings that turn off auto spacing or auto scale replace the values with the stored
            // ones, whether or not anything is selected.
            if (settings != null)
            {
                if (!settings.AutoSpacing)
                {
                    _rowSpacing = settings.RowSpacing;
                    _columnSpacing = settings.ColumnSpacing;
                }

                if (!settings.AutoScale)
                {
                    _scaledWidth = settings.ScaleWidth;
                    _scaledHeight = settings.ScaleHeight;
                }
            }

            // The bound view fields and both commands are refreshed because every value here may
            // have changed.
            RaisePropertyChanged(() => RowSpacing);
            RaisePropertyChanged(() => ColumnSpacing);

            RaisePropertyChanged(() => ScaledWidth);
            RaisePropertyChanged(() => ScaledHeight);

            RaisePropertyChanged(() => ArrayWidth);
            RaisePropertyChanged(() => ArrayHeight);

            DefaultSpacingCommand.RaiseCanExecuteChanged();
            AcceptCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Spacing and scale are recomputed for the new selection before the base class handles the
        /// change.
        /// </summary>
        protected override void OnSelectionChanged(object sender, EventArgs e)
        {
            SetDefaultSpacingAndScale();

            base.OnSelectionChanged(sender, e);
        }

        /// <summary>
        /// Restores the visibility of every original hidden by Preview and then empties the list,
        /// so nothing is restored twice.
        /// </summary>
        protected override void ClearPreview()
        {
            base.ClearPreview();

            foreach (EntityVisual visual in _hidableVisuals)
            {
                visual.Path.Visibility = Visibility.Visible;
                visual.HideHandles(true);
            }

            _hidableVisuals.Clear();
        }

        /// <summary>
        /// Only translates the copy: row 1, column 2 with spacing (10, 5) moves it by (20, 5).
        /// </summary>
        private static Transform2d GetTransform(int row, int column, Point2d spacing)
        {
            Transform2d transform = new Transform2d();

            var translation = new Point2d(
                column * spacing.X,
                row * spacing.Y);

            transform.Translate(translation);

            return transform;
        }

        /// <summary>
        /// The transform is applied to a copy, so the source entity in data is left as it was. When
        /// scaling is on, the scale is added to the same transform after the translation.
        /// </summary>
        private static Entity GetTransformedEntity(Cell data)
        {
            Entity entity = data.Entity.Copy();

            Transform2d transform = GetTransform(data.Row, data.Column, data.Spacing);

            if (data.IsScaled)
            {
                transform.Scale(data.Scale);
            }

            entity.Transform(transform);
            return entity;
        }

        /// <summary>
        /// Returns the factors that map the unscaled array onto the target size: a spacing of 10
        /// over 3 columns gives a width of 30, and a ScaledWidth of 60 gives an X factor of 2.
        /// </summary>
        private Point2d? GetScale()
        {
            double width = GetArrayWidth();
            double height = GetArrayHeight();

            // Prevent scaling if the width or height of the array is 0.
            if (IsNearZero(width, 0.001) || IsNearZero(height, 0.001))
            {
                return null;
            }

            return new Point2d(_scaledWidth / width, _scaledHeight / height);
        }

        /// <summary>
        /// The base preview runs first; after that, nothing is drawn unless previewing is on,
        /// CanAccept passes and something is selected.
        /// </summary>
        protected override void Preview()
        {
            base.Preview();

            if (!_isPreviewing)
            {
                return;
            }

            if (!CanAccept())
            {
                return;
            }

            EntityVisual[] visuals = Host.Visuals.SelectedInteractable.ToArray();
            if (visuals.Length == 0)
            {
                return;
            }

            Point2d spacing = GetSpacing();
            Point2d? scale = GetScale();

            // Scaling is requested but the array has no usable size, so no preview is drawn rather
            // than an unscaled one.
            if (_isScaled && scale == null)
            {
                return;
            }

            // Each selected entity gets rows × columns cells. At 2 rows and 3 columns that is 5
            // copies without scaling, or 6 with scaling, because the cell at (0, 0) is then
            // included as a scaled copy.
            foreach (EntityVisual visual in visuals)
            {
                for (int r = 0; r < _rows; r++)
                {
                    for (int c = 0; c < _columns; c++)
                    {
                        // skip if this is the first item (i.e. the original entity)
                        // -> unless we're scaling the array, in which case, we want a preview of that
                        if (r == 0 && c == 0 && !_isScaled)
                        {
                            continue;
                        }

                        Cell data = _isScaled
                            ? new Cell(r, c, spacing, true, scale.Value, visual.Entity)
                            : new Cell(r, c, spacing, visual.Entity);

                        Entity entity = GetTransformedEntity(data);

                        AddPreviewEntity(entity);
                    }
                }

                // if we're scaling the result and not showing the original, hide the original
                if (_isScaled && !_isShowingOriginal)
                {
                    visual.Path.Visibility = Visibility.Hidden;
                    visual.HideHandles(false);
                }

                // The visual is recorded even when it stays visible, so ShowOriginal can hide it
                // later without rebuilding the preview.
                _hidableVisuals.Add(visual);
            }
        }

        /// <summary>
        /// Applies the current show-original choice to the visuals recorded by the last Preview; it
        /// has no effect before Preview has run.
        /// </summary>
        private void ShowOriginal()
        {
            Visibility visibility = _isShowingOriginal
                ? Visibility.Visible
                : Visibility.Hidden;

            bool hideHandles = _isShowingOriginal;

            foreach (EntityVisual visual in _hidableVisuals)
            {
                visual.Path.Visibility = visibility;
                visual.HideHandles(hideHandles);
            }
        }

        /// <summary>
        /// X comes from the column spacing and Y from the row spacing.
        /// </summary>
        private Point2d GetSpacing()
        {
            return new Point2d(_columnSpacing, _rowSpacing);
        }

        /// <summary>
        /// Max minus Min of the entities' combined bounds, that is, their overall width and height.
        /// </summary>
        private static Point2d GetSpacing(IEnumerable<Entity> entities)
        {
            RectangularBounds bounds = new RectangularBounds(entities);

            return bounds.Max - bounds.Min;
        }

        /// <summary>
        /// Enabled only when something is selected and the selection's size differs from the
        /// current spacing by more than 0.001 on either axis.
        /// </summary>
        private bool CanDefaultSpacing()
        {
            if (!Host.Visuals.SelectedInteractable.Any())
            {
                return false;
            }

            // default spacing is possible
            // only if it would be different from the current spacing
            Point2d current = GetSpacing();
            Point2d spacing = GetSpacing(Host.Visuals.SelectedInteractable.Select(v => v.Entity));

            return Math.Abs(current.X - spacing.X) > 0.001 || Math.Abs(current.Y - spacing.Y) > 0.001;
        }

        /// <summary>
        /// Resets only the spacing to the selection's size, leaves the scale target alone, and
        /// redraws the preview.
        /// </summary>
        private void DefaultSpacing()
        {
            Point2d spacing = GetSpacing(Host.Visuals.SelectedInteractable.Select(v => v.Entity));

            _rowSpacing = spacing.Y;
            _columnSpacing = spacing.X;

            RaisePropertyChanged(() => RowSpacing);
            RaisePropertyChanged(() => ColumnSpacing);

            RaisePropertyChanged(() => ArrayWidth);
            RaisePropertyChanged(() => ArrayHeight);

            AcceptCommand.RaiseCanExecuteChanged();

            Preview();
        }

        /// <summary>
        /// For example, 3 columns at a spacing of 10 give 30; a negative spacing gives a negative
        /// width.
        /// </summary>
        private double GetArrayWidth()
        {
            return _columnSpacing * _columns;
        }

        private double GetArrayHeight()
        {
            return _rowSpacing * _rows;
        }

        private static bool IsNearZero(double value, double epsilon)
        {
            return Math.Abs(value) < epsilon;
        }

        /// <summary>
        /// Commits the same cells that Preview draws, inside one undo step, then deselects the
        /// originals and closes the tool.
        /// </summary>
        protected override void Accept()
        {
            base.Accept();

            EntityVisual[] visuals = Host.Visuals.SelectedInteractable.ToArray();
            if (visuals.Length == 0)
            {
                return;
            }


            Point2d spacing = GetSpacing();
            Point2d? scale = GetScale();

            if (_isScaled && scale == null)
            {
                return;
            }

            // Undo recording is started before any entity is added and is ended by the Stop call
            // below.
            Host.UndoRedo.Record(PreviewVisuals);

            List<Entity> newEntities = new List<Entity>();

            Stopwatch stopwatch = Stopwatch.StartNew();

            foreach (EntityVisual visual in visuals)
            {
                for (int r = 0; r < _rows; r++)
                {
                    for (int c = 0; c < _columns; c++)
                    {
                        // skip if this is the first item (i.e. the original entity)
                        // -> unless we're scaling the array, in which case, we want to apply that
                        if (r == 0 && c == 0 && !_isScaled)
                        {
                            continue;
                        }

                        Cell data = _isScaled
                            ? new Cell(r, c, spacing, true, scale.Value, visual.Entity)
                            : new Cell(r, c, spacing, visual.Entity);

                        Entity entity = GetTransformedEntity(data);

                        newEntities.Add(entity);
                    }
                }

                // The original stays in the pattern and is only deselected.
                visual.IsSelected = false;
            }

            // The new entities are added to the pattern before their visuals are created.
            Host.EditingSource.EditablePattern.Entities.AddRange(newEntities);

            foreach (Entity entity in newEntities)
            {
                Host.AddVisual(entity, true, true);
            }

            stopwatch.Stop();

            // Scaling is switched off after each use, so the next array starts unscaled.
            _isScaled = false;
            RaisePropertyChanged(() => IsScaled);

            Host.UndoRedo.Stop(Resources.DuplicateArrayUndoHeader);

            // Both calls are queued on the dispatcher, so the selection update and the close run
            // after Accept has returned.
            Host.Dispatcher.BeginInvoke(new Action(Host.OnSelectedChanged));
            Host.Dispatcher.BeginInvoke(new Action<CloseToolEventArgs>(OnCloseRequested), new CloseToolEventArgs(true));
        }

        /// <summary>
        /// Needs at least 2 rows or 2 columns, neither count zero, spacing larger than 0.001 on at
        /// least one axis and, when scaling, a non-zero target width and height. For example, 1 row
        /// by 1 column is rejected, and 1 row by 4 columns with a column spacing of 10 is accepted.
        /// </summary>
        protected override bool CanAccept()
        {
            // make sure that we're modifying something
            if (_rows < 2 && _columns < 2)
            {
                return false;
            }

            // validate number of rows and columns
            if (_rows == 0 || _columns == 0)
            {
                return false;
            }

            // validate the spacing
            Point2d spacing = GetSpacing();
            if (IsNearZero(spacing.X, 0.001) && IsNearZero(spacing.Y, 0.001))
            {
                return false;
            }

            if (!_isScaled)
            {
                return true;
            }

            // validate the scale
            return !IsNearZero(_scaledWidth, 0.001) && !IsNearZero(_scaledHeight, 0.001);
        }

        /// <summary>
        /// Like the other array setters, it stores the value, refreshes the derived array size and
        /// the Accept command, then redraws the preview.
        /// </summary>
        public int Rows
        {
            get => _rows;
            set
            {
                Set(() => Rows, ref _rows, value);

                RaisePropertyChanged(() => ArrayHeight);

                AcceptCommand.RaiseCanExecuteChanged();
                Preview();
            }
        }

        public int Columns
        {
            get => _columns;
            set
            {
                Set(() => Columns, ref _columns, value);

                RaisePropertyChanged(() => ArrayWidth);

                AcceptCommand.RaiseCanExecuteChanged();
                Preview();
            }
        }

        public double RowSpacing
        {
            get => _rowSpacing;
            set
            {
                Set(() => RowSpacing, ref _rowSpacing, value);

                RaisePropertyChanged(() => ArrayHeight);

                AcceptCommand.RaiseCanExecuteChanged();
                Preview();
            }
        }

        public double ColumnSpacing
        {
            get => _columnSpacing;
            set
            {
                Set(() => ColumnSpacing, ref _columnSpacing, value);

                RaisePropertyChanged(() => ArrayWidth);

                AcceptCommand.RaiseCanExecuteChanged();
                Preview();
            }
        }

        /// <summary>
        /// Derived from the spacing and counts, and recomputed on every read.
        /// </summary>
        public double ArrayWidth => GetArrayWidth();

        public double ArrayHeight => GetArrayHeight();

        /// <summary>
        /// Only redraws; this setter does not refresh the Accept command.
        /// </summary>
        public bool IsScaled
        {
            get => _isScaled;
            set
            {
                Set(() => IsScaled, ref _isScaled, value);
                Preview();
            }
        }

        public double ScaledWidth
        {
            get => _scaledWidth;
            set
            {
                Set(() => ScaledWidth, ref _scaledWidth, value);

                RaisePropertyChanged(() => ArrayWidth);

                AcceptCommand.RaiseCanExecuteChanged();
                Preview();
            }
        }

        public double ScaledHeight
        {
            get => _scaledHeight;
            set
            {
                Set(() => ScaledHeight, ref _scaledHeight, value);

                RaisePropertyChanged(() => ArrayHeight);

                AcceptCommand.RaiseCanExecuteChanged();
                Preview();
            }
        }

        /// <summary>
        /// Turning it off does not clear the drawn preview here; HidePreview does that.
        /// </summary>
        public bool IsPreviewing
        {
            get => _isPreviewing;
            set
            {
                Set(() => IsPreviewing, ref _isPreviewing, value);
                Preview();
            }
        }

        /// <summary>
        /// Only toggles the originals recorded by the last Preview, without rebuilding the copies.
        /// </summary>
        public bool IsShowingOriginal
        {
            get => _isShowingOriginal;
            set
            {
                Set(() => IsShowingOriginal, ref _isShowingOriginal, value);
                ShowOriginal();
            }
        }

        /// <summary>
        /// Created on first use and tied to CanDefaultSpacing, which SetDefaultSpacingAndScale
        /// re-queries.
        /// </summary>
        public RelayCommand DefaultSpacingCommand => _defaultSpacingCommand ?? (_defaultSpacingCommand = new RelayCommand(DefaultSpacing, CanDefaultSpacing));

        /// <summary>
        /// Sets the field directly, so no change notification is raised for IsPreviewing.
        /// </summary>
        private void ShowPreview()
        {
            _isPreviewing = true;
            Preview();
        }

        public RelayCommand ShowPreviewCommand => _showPreviewCommand ?? (_showPreviewCommand = new RelayCommand(ShowPreview));

        /// <summary>
        /// Clears first, then turns the flag off, so later property changes stop redrawing.
        /// </summary>
        private void HidePreview()
        {
            ClearPreview();
            _isPreviewing = false;
        }

        public RelayCommand HidePreviewCommand => _hidePreviewCommand ?? (_hidePreviewCommand = new RelayCommand(HidePreview));
    }
}
