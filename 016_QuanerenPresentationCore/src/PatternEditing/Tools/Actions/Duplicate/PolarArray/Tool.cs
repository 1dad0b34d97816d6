/*
 * Duplicates the current selection as a polar array around a centre point. Each selected entity is
 * copied Count − 1 times, and each copy is turned a further equal step so that together they span
 * the angle to fill. The constructor loads the start values from the stored ToolSettings, and
 * Cleanup writes them back according to each Update flag. Panel bindings change Angle, Count and
 * the centre, and while preview is on each angle or count change redraws the copies. A click
 * places the centre; with Ctrl held, nearby handles are revealed and a Ctrl-click snaps the centre
 * to the nearest one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.PatternEditing.Tools.Imaging;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.VisualModel;
using Quaneren.Presentation.Core.VisualModel.Handles;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Duplicate.PolarArray
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public sealed class Tool : ContentTool
    {
        #region Static Fields and Constants

        public static readonly string EnableSnappingId = "EnableSnapping";
        public static readonly string DisableSnappingId = "DisableSnapping";
        public static readonly string PreviewSnapId = "PreviewSnap";
        public static readonly string SetCenterId = "SetCenter";
        public static readonly string SetCenterSnapId = "SetCenterSnap";

        #endregion

        #region Class Data

        private bool _isPreviewing;
        private Point _lastPreviewPoint;

        private ToolPanelView _view;

        /// <summary>
        /// Marker drawn at the centre. It stays null when no stored settings exist, which is why
        /// Cleanup checks it before removing it.
        /// </summary>
        private ImageMarker _centerMarker;

        #endregion

        #region Constructor

        public Tool(IToolHost host, Branch branch) : base(host, branch)
        {
            // The settings supply the starting angle, count and centre. With none found the
            // constructor stops early, which leaves the field defaults, the current cursor and no
            // centre marker.
            var settings = Host.EditingSource.SettingsSource.PatternEditorSettings.GetSettings<ToolSettings>();
            if (settings is null)
                return;

            _angle = settings.AngleToFill;
            _count = settings.Count;
            _centerX = settings.CenterX;
            _centerY = settings.CenterY;

            Host.SetViewCursor(Cursors.Cross);

            _centerMarker = new ImageMarker();

            _centerMarker.SetBinding(FrameworkElement.DataContextProperty, new Binding("MeasureLineStrokeBrush") { Source = Host });
            // Measuring against a generous 1000 by 1000 space yields the marker's natural size,
            // which is then fixed as its Width and Height before it is added as an overlay.
            _centerMarker.Measure(new Size(1000, 1000));
            _centerMarker.Width = _centerMarker.DesiredSize.Width;
            _centerMarker.Height = _centerMarker.DesiredSize.Height;

            Host.AddStickyOverlay(_centerMarker, new Point2d(_centerX, _centerY));
        }

        #endregion

        #region Public Properties

        public override string Name => Resources.DuplicatePolarArrayTool;

        public override string Description => Resources.DuplicatePolarArrayToolDescription;

        public override object View => _view ?? (_view = new ToolPanelView { DataContext = this });

        public override string ImageName => "DuplicatePolar";

        #endregion

        #region Overrides of ToolBase

        /// <summary>
        /// Copies the tool's values into the settings only where the matching Update flag is set,
        /// then saves the settings source. A flag left false keeps the stored value for the next
        /// time the tool opens.
        /// </summary>
        public override void Cleanup()
        {
            Host.SetViewCursor((Cursor)null);

            if (!(_centerMarker is null))
                Host.RemoveStickyOverlay(_centerMarker);

            var settings = Host.EditingSource.SettingsSource.PatternEditorSettings.GetSettings<ToolSettings>();

            if (!(settings is null))
            {
                if (settings.AngleToFillUpdate)
                    settings.AngleToFill = _angle;

                if (settings.CountUpdate)
                    settings.Count = _count;

                if (settings.CenterUpdate)
                {
                    settings.CenterX = CenterX;
                    settings.CenterY = CenterY;
                }

                Host.EditingSource.SettingsSource.Save();
            }

            base.Cleanup();
        }

        #endregion

        #region Overrides of Tool

        /// <summary>
        /// Drops pending pattern changes and clears the selection, then asks to close with false;
        /// Accept closes with true instead.
        /// </summary>
        public override void Cancel(ProfileData data)
        {
            Host.PatternManager.Cancel();
            Host.DeselectAll();
            Host.FocusView();
            Host.SetViewCursor("");

            OnCloseRequested(new CloseToolEventArgs(false));
        }

        public override IEnumerable<Profile> GetProfiles(string id)
        {
            if (id == EnableSnappingId)
            {
                // LeftCtrl
                yield return new KeyProfile(
                    EnableSnappingId,
                    Key.LeftCtrl,
                    KeyState.Down,
                    false
                );

                // RightCtrl
                yield return new KeyProfile(
                    EnableSnappingId,
                    Key.RightCtrl,
                    KeyState.Down,
                    false
                );
            }

            if (id == DisableSnappingId)
            {
                // LeftCtrl
                yield return new KeyProfile(
                    DisableSnappingId,
                    Key.LeftCtrl,
                    KeyState.Up,
                    false
                );

                // RightCtrl
                yield return new KeyProfile(
                    DisableSnappingId,
                    Key.RightCtrl,
                    KeyState.Up,
                    false
                );
            }

            if (id == PreviewSnapId)
            {
                // Pointer moves with these button states while one of the Ctrl keys is held drive
                // the snap preview.
                yield return new ModifierMouseProfile(
                    PreviewSnapId,
                    MouseEvent.MouseMove,
                    MouseButtonState.Released,
                    MouseButtonState.Released,
                    new[] { Key.LeftCtrl, Key.RightCtrl },
                    ModifierKeyState.One);
            }

            if (id == SetCenterId)
            {
                yield return new MouseProfile(
                    SetCenterId,
                    MouseEvent.MouseDown,
                    MouseButtonState.Pressed,
                    MouseButtonState.Released);
            }

            if (id == SetCenterSnapId)
            {
                yield return new ModifierMouseProfile(
                    SetCenterSnapId,
                    MouseEvent.MouseDown,
                    MouseButtonState.Pressed,
                    MouseButtonState.Released,
                    new[] { Key.LeftCtrl, Key.RightCtrl },
                    ModifierKeyState.One);
            }
        }

        /// <summary>
        /// Unlike GetProfiles, an unknown id here is an error and throws, so every id listed in
        /// ActionIds needs a branch.
        /// </summary>
        public override Action<ProfileData> GetAction(string id)
        {
            if (id == EnableSnappingId)
                return SetupSnappingHandles;

            if (id == DisableSnappingId)
                return ClearSnappingHandles;

            if (id == PreviewSnapId)
                return PreviewSnap;

            if (id == SetCenterId)
                return SetCenter;

            if (id == SetCenterSnapId)
                return SetCenterSnap;

            throw new InvalidOperationException("No action for input id: " + id);
        }

        public override IEnumerable<string> ActionIds
        {
            get
            {
                yield return EnableSnappingId;
                yield return DisableSnappingId;

                yield return PreviewSnapId;

                yield return SetCenterId;
                yield return SetCenterSnapId;
            }
        }

        #endregion

        #region Public Properties

        public ImageMarker CenterMarker => _centerMarker;

        #endregion

        #region Methods

        /// <summary>
        /// Builds a rotation about center: move the centre to the origin, rotate, then move back.
        /// For example, with center (1, 0) the point (2, 0) is shifted to (1, 0), rotated and
        /// shifted back, so it stays at distance 1 from the centre. When the centre is the origin
        /// the translations would change nothing, so they are skipped.
        /// </summary>
        private static Transform2d GetTransform(Point2d center, double angle)
        {
            var t = new Transform2d();

            if (!center.Equals(Point2d.Zero))
                t.Translate(-center);

            t.Rotate(angle);

            if (!center.Equals(Point2d.Zero))
                t.Translate(center);

            return t;
        }

        /// <summary>
        /// An angle under 0.01 radians either way counts as no angle, which blocks both duplication
        /// and accepting. Negative angles stay valid and turn the copies the other way.
        /// </summary>
        private double? GetAngle()
        {
            if (Math.Abs(_angle) < 0.01)
                return null;

            return _angle;
        }

        /// <summary>
        /// Only counts from 2 to 100 inclusive are usable. A count of 1 would add no copies, and
        /// any value outside the range disables duplication and accepting.
        /// </summary>
        private double? GetCount()
        {
            if (_count < 2)
                return null;

            if (_count > 100)
                return null;

            return _count;
        }

        /// <summary>
        /// Both checks run first, so an unusable angle or count makes nothing rather than a partial
        /// result.
        /// </summary>
        private void Duplicate(bool isPreview)
        {
            var angle = GetAngle();
            if (angle is null)
                return;

            var count = GetCount();
            if (count is null)
                return;

            var center = new Point2d(_centerX, _centerY);

            // Check for complete circle - not including the last "actual" one
            var step = 2 * Math.PI - Math.Abs(angle.Value) < 0.001 ? angle.Value / count.Value : angle.Value / (count.Value - 1);

            // For a full turn the step is angle/count, so the last copy does not land back on the
            // original; otherwise it is angle/(count − 1), so the last copy lands at the end
            // angle. For example, a full turn with count 4 gives copies at 90°, 180° and 270°,
            // while 90° with count 4 gives copies at 30°, 60° and 90°.
            var a = step;

            // Read into a list once, so every pass of the loop works on the same selection.
            var visuals = Host.Visuals.SelectedInteractable.ToList();

            var entitiesToAdd = new List<Entity>();

            // Skip creating entity for the first one - which would equal the selection
            for (var i = 1; i < count.Value; i++)
            {
                // Each pass copies the original entities and turns them by the running angle a, so
                // pass i sits at i × step. Count n with k selected entities gives (n − 1) × k new
                // entities.
                var t = GetTransform(center, a);

                foreach (var sourceEntityVisual in visuals)
                {
                    var e = sourceEntityVisual.Entity.Copy();
                    e.Transform(t);

                    entitiesToAdd.Add(e);
                }

                a += step;
            }

            // Save to model (if not previewing)
            if (!isPreview)
                Host.EditingSource.EditablePattern.Entities.AddRange(entitiesToAdd);

            // Add to visuals
            foreach (var e in entitiesToAdd)
            {
                if (isPreview)
                {
                    AddPreviewEntity(e);
                }
                else
                {
                    Host.AddVisual(e, true, true);
                }
            }
        }

        #endregion

        #region Overrides of ToolBase

        /// <summary>
        /// Runs the base preview first, then adds the rotated copies only while preview is switched
        /// on.
        /// </summary>
        protected override void Preview()
        {
            base.Preview();

            if (!_isPreviewing)
                return;

            Duplicate(true);
        }

        /// <summary>
        /// Searches snappable handles near the pointer in view coordinates. Handles beyond the
        /// visibility tolerance are hidden, and nearer ones are shown and refreshed. The
        /// snap-search cursor appears when one lies within the snapping tolerance. The data
        /// argument is not read, which lets SetupSnappingHandles pass null.
        /// </summary>
        private void PreviewSnap(ProfileData data)
        {
            _lastPreviewPoint = Host.TrackedPosition;

            var bestDistance = double.PositiveInfinity;
            Point? bestPosition = null;

            foreach (var handle in _snappingHandles)
            {
                var viewPoint = Host.CanvasManager.GetViewPosition(handle.Point);
                var distance = _lastPreviewPoint - viewPoint;

                if (distance.Length > Host.SnappingTolerances.Visibility)
                {
                    handle.Hide();
                }
                else
                {
                    handle.Show();

                    Host.CanvasManager.UpdateHandleDisplay(handle);

                    if (distance.Length > Host.SnappingTolerances.Snapping)
                        continue;

                    // Ties keep the handle found first, because an equal distance does not replace
                    // the best one.
                    if (distance.Length >= bestDistance)
                        continue;

                    bestDistance = distance.Length;
                    bestPosition = viewPoint;
                }
            }

            // The cursor shows whether a Ctrl-click would snap: the snap-search cursor when a
            // handle is in range, the cross otherwise.
            var cursor = bestPosition is null
                ? Cursors.Cross
                : Host.GetCursor("Resources/Cursors/SnapSearch.cur");

            Host.SetViewCursor(cursor);
        }

        /// <summary>
        /// Wraps the duplication between Record and Stop, so all the added copies form one undo
        /// step under the polar array header.
        /// </summary>
        protected override void Accept()
        {
            base.Accept();

            Host.SetViewCursor("");

            Host.UndoRedo.Record(PreviewVisuals);

            Duplicate(false);

            Host.UndoRedo.Stop(Resources.DuplicatePolarArrayUndoHeader);

            // Both calls are queued on the dispatcher, so the selection update and the close with
            // true run after the current input handling finishes.
            Host.Dispatcher.BeginInvoke(new Action(Host.OnSelectedChanged));
            Host.Dispatcher.BeginInvoke(new Action<CloseToolEventArgs>(OnCloseRequested), new CloseToolEventArgs(true));
        }

        protected override bool CanAccept()
        {
            return !(GetAngle() is null || GetCount() is null);
        }

        #endregion

        #region Tool Options

        private double _angle = CallabexMath.ToRadians(10);
        private int _count = 2;

        /// <summary>
        /// Each change is bounded by MinMax to the range −2π to 2π, re-checks the accept command
        /// and refreshes the preview.
        /// </summary>
        public double Angle
        {
            get => _angle;
            set
            {
                Set(() => Angle, ref _angle, value.MinMax(-2 * Math.PI, 2 * Math.PI));
                AcceptCommand.RaiseCanExecuteChanged();

                Preview();
            }
        }

        /// <summary>
        /// Not bounded here. A value outside 2 to 100 is kept, but GetCount then returns null,
        /// which disables accept and duplication.
        /// </summary>
        public int Count
        {
            get => _count;
            set
            {
                Set(() => Count, ref _count, value);
                AcceptCommand.RaiseCanExecuteChanged();

                Preview();
            }
        }

        public double CenterX
        {
            get => _centerX;
            set
            {
                Set(() => CenterX, ref _centerX, value);
                AcceptCommand.RaiseCanExecuteChanged();

                Host.MoveStickyOverlay(CenterMarker, new Point2d(_centerX, _centerY));
            }
        }

        public double CenterY
        {
            get => _centerY;
            set
            {
                Set(() => CenterY, ref _centerY, value);
                AcceptCommand.RaiseCanExecuteChanged();

                Host.MoveStickyOverlay(CenterMarker, new Point2d(_centerX, _centerY));
            }
        }

        private double _centerX;
        private double _centerY;

        #endregion

        #region Preview Commands

        private RelayCommand _showPreviewCommand;
        private RelayCommand _hidePreviewCommand;

        private void ShowPreview()
        {
            _isPreviewing = true;

            Preview();
        }

        public RelayCommand ShowPreviewCommand => _showPreviewCommand ?? (_showPreviewCommand = new RelayCommand(ShowPreview));

        private void HidePreview()
        {
            ClearPreview();

            _isPreviewing = false;
        }

        public RelayCommand HidePreviewCommand => _hidePreviewCommand ?? (_hidePreviewCommand = new RelayCommand(HidePreview));

        #endregion

        #region Profile Actions
        /// <summary>
        /// Snappable handles gathered when Ctrl goes down. PreviewSnap and SetCenterSnap search
        /// this list, and it is emptied when Ctrl is released.
        /// </summary>
        private readonly List<GeometryHandle> _snappingHandles = new List<GeometryHandle>();

        /// <summary>
        /// Shows each interactable visual's handles, then hides every handle again and keeps only
        /// those that can snap. Handles therefore start hidden, and the closing PreviewSnap call
        /// reveals those near the current pointer.
        /// </summary>
        private void SetupSnappingHandles(ProfileData data)
        {
            _snappingHandles.Clear();

            foreach (var visual in Host.Visuals.Interactable)
            {
                visual.ShowHandles();

                foreach (var handle in visual.Handles)
                {
                    handle.Hide();

                    if (!handle.CanSnap)
                        continue;

                    _snappingHandles.Add(handle);
                    Host.CanvasManager.UpdateHandleDisplay(handle);
                }
            }

            PreviewSnap(null);
        }

        /// <summary>
        /// Empties the list and hides the visuals' handles. It then shows each handle that
        /// SnappingHandle.Is rejects and hides each one it accepts.
        /// </summary>
        private void ClearSnappingHandles()
        {
            _snappingHandles.Clear();

            foreach (var visual in Host.Visuals.Interactable)
            {
                visual.HideHandles(true);
                foreach (var handle in visual.Handles.ToArray())
                {
                    if (!SnappingHandle.Is(handle))
                        handle.Show();
                    else
                        handle.Hide();
                }
            }
        }

        /// <summary>
        /// Also restores the cross cursor, which PreviewSnap may have swapped for the snap-search
        /// cursor.
        /// </summary>
        private void ClearSnappingHandles(ProfileData data)
        {
            ClearSnappingHandles();
            Host.SetViewCursor(Cursors.Cross);
        }

        /// <summary>
        /// Writes the fields directly, raises both property changes and then moves the marker once.
        /// Going through the two setters would move it twice.
        /// </summary>
        private void SetCenter(ProfileData data)
        {
            var p = Host.CanvasManager.GetPosition(Host.TrackedPosition);
            _centerX = p.X;
            _centerY = p.Y;

            RaisePropertyChanged(() => CenterX);
            RaisePropertyChanged(() => CenterY);
            
            Host.MoveStickyOverlay(CenterMarker, new Point2d(_centerX, _centerY));
        }

        /// <summary>
        /// Repeats PreviewSnap's nearest-handle search without showing or hiding any handles, and
        /// falls back to the pointer itself when no handle is within the snapping tolerance.
        /// </summary>
        private void SetCenterSnap(ProfileData data)
        {
            var bestDistance = double.PositiveInfinity;
            Point? bestPosition = null;

            foreach (var handle in _snappingHandles)
            {
                var viewPoint = Host.CanvasManager.GetViewPosition(handle.Point);
                var distance = Host.TrackedPosition - viewPoint;

                if (distance.Length > Host.SnappingTolerances.Visibility)
                {
                    // Don't bother
                    continue;
                }

                if (distance.Length > Host.SnappingTolerances.Snapping)
                    continue;

                if (distance.Length >= bestDistance)
                    continue;

                bestDistance = distance.Length;
                bestPosition = viewPoint;
            }

            // The chosen point is compared with Host.GetOrigin() before it is converted. Within
            // 0.001 of it, the centre is left unchanged.
            var point = bestPosition ?? Host.TrackedPosition;

            // Don't bother moving polar array to the origin
            if ((point - Host.GetOrigin()).Length < 0.001)
                return;

            // Takes the centre from the snapped point found above, or the pointer when none was found.
            var p = Host.CanvasManager.GetPosition(point);
            _centerX = p.X;
            _centerY = p.Y;

            RaisePropertyChanged(() => CenterX);
            RaisePropertyChanged(() => CenterY);

            Host.MoveStickyOverlay(CenterMarker, new Point2d(_centerX, _centerY));
        }

        #endregion
    }
}
