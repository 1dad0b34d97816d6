using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Key = System.Windows.Input.Key;

using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.VisualModel;
using BezierGroupHandleProperty = Quaneren.Presentation.Core.GeometryBuilders.Curves.BezierGroupHandleProperty;
using BezierHandleProperty = Quaneren.Presentation.Core.GeometryBuilders.Curves.BezierHandleProperty;
using CircleHandleProperty = Quaneren.Presentation.Core.GeometryBuilders.Conics.CircleHandleProperty;
using EllipseHandleProperty = Quaneren.Presentation.Core.GeometryBuilders.Conics.EllipseHandleProperty;
using RectangleHandleProperty = Quaneren.Presentation.Core.GeometryBuilders.Polygons.RectangleHandleProperty;

namespace Quaneren.Presentation.Core.PatternEditing.Tools
{
    ///<summary>Base tool, contains all injected dependencies for full access to data and views</summary>
    [Obfuscation(Exclude = true)]
    public abstract class EditingTool : ObservableObject, IClosableTool, IServiceProvider
    {
        /// <summary>
        /// An empty or whitespace status makes the Status getter fall back to Description, so
        /// clearing it restores the tool's description text.
        /// </summary>
        private string _status = "Ready";

        /// <summary>
        /// Throws if host is null; branch may be null, and Initialize then takes its profiles from
        /// ActionIds instead.
        /// </summary>
        protected EditingTool(IToolHost host, Branch branch)
        {
            if (host == null)
            {
                throw new NullReferenceException("Tool host cannot be null.");
            }
            Host = host;
            Host.SelectedChanged += OnSelectionChanged;
            Branch = branch;
            // Escape is registered before Initialize runs, so every tool cancels on Escape even
            // when it adds no profiles of its own.
            ProfileManager = new ProfileManager();            
            ProfileManager.AddProfile(new KeyProfile("Cancel", Key.Escape, KeyState.Down, false), Cancel);

            // Both subscriptions hold this tool alive through the host; Cleanup must undo them or
            // a closed tool keeps receiving events.
            Host.EditingSource.SettingsSource.LengthUnitsChanged += SettingsSource_LengthUnitsChanged;
        }

        ///<summary>Global injection of services and properties</summary>
        public IToolHost Host { get; private set; }
        public Branch Branch { get; private set; }
        public ProfileManager ProfileManager { get; private set; }

        public virtual string Status
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(_status))
                {
                    return _status;
                }
                return Description;
            }
            set
            {
                Set(() => Status, ref _status, value);
            }
        }

        public virtual void HandleKeyEvent(KeyEventArgs e)
        {
            // Default function, provides easy access to key events.
        }

        /// <summary>
        /// Profiles come from the branch when one is set, otherwise from each action id; the two
        /// sources are never combined.
        /// </summary>
        public virtual void Initialize()
        {
            if (Branch == null)
            {
                foreach (var actionId in ActionIds)
                {
                    foreach (var profile in GetProfiles(actionId))
                    {
                        ProfileManager.AddProfile(profile, GetAction(actionId));
                    }
                }
            }
            else
            {
                foreach (var profile in Branch.Profiles)
                {
                    // Each branch profile's ID must resolve through GetAction, so a branch listing
                    // an id this tool does not handle is passed whatever GetAction returns for it.
                    ProfileManager.AddProfile(profile, GetAction(profile.ID));
                }
            }
        }

        ///<summary>
        /// Key profile required when assigning profiles to commands
        ///</summary>
        public abstract IEnumerable<Profile> GetProfiles(string id);

        public abstract Action<ProfileData> GetAction(string id);

        ///<summary>
        /// When set to true, allows user to intelligently create Entities and add snapping without further modification
        ///</summary>
        public bool IsPowerExecuting
        {
            get
            {
                // Read live from the keyboard on every access, so the result reflects Ctrl at the
                // moment of the call, not when a gesture began.
                return (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl));
            }
        }

        ///<summary>
        /// Overridable flag - determines if a tool supports the ctrl key entity powering
        ///</summary>
        public virtual bool SupportsPowerExecution
        {
            get { return false; }
        }

        ///<summary>
        /// User interface property
        ///</summary>
        public Quaneren.Core.LengthConverter LengthConverter
        {
            get
            {
                return Host.EditingSource.SettingsSource.LengthConverter;
            }
        }

        ///<summary>
        /// User interface property
        ///</summary>
        public AngleConverter AngleConverter
        {
            get
            {
                return Host.EditingSource.SettingsSource.AngleConverter;
            }
        }

        ///<summary>
        /// User interface property
        ///</summary>
        public string AngleUnitsLabel
        {
            get
            {
                // Degrees get a fixed symbol label; every other unit uses the label supplied by
                // the settings source.
                return Host.EditingSource.SettingsSource.AngleUnits == AngleUnits.Degrees ? "(°)" : Host.EditingSource.SettingsSource.AngleUnitsLabel;
            }
        }

        ///<summary>
        /// For use by commands
        ///</summary>
        public virtual void Cancel(ProfileData data)
        {
            // Pending pattern work is cancelled first in both branches. A first Escape with a
            // selection only deselects and refocuses the view; a second Escape, with nothing
            // selected, asks for the tool to close.
            Host.PatternManager.Cancel();
            if (Host.Visuals.SelectedInteractable.Any())
            {
                Host.DeselectAll();
                Host.FocusView();
            }
            else
            {
                OnCloseRequested(new CloseToolEventArgs(false));
            }
        }

        public abstract string Name { get; }

        public abstract string Description { get; }

        ///<summary>Used for binding to command events</summary>
        public event EventHandler<CloseToolEventArgs> CloseRequested;

        protected virtual void OnCloseRequested(CloseToolEventArgs e)
        {
            var handler = CloseRequested;
            if (handler != null)
            {
                // A null argument is replaced with a non-forced close so handlers never see null;
                // with no subscribers nothing is raised.
                e = e ?? new CloseToolEventArgs(false);
                handler(this, e);
            }
        }

        // Overrides the service provider, so any tool [can/must] support a service collection
        public virtual object GetService(Type serviceType)
        {
            return null;
        }

        public abstract IEnumerable<string> ActionIds { get; }

        protected virtual void OnSelectionChanged(object sender, EventArgs e) { }

        /// <summary>Returns the first visual that is hit at the given point.</summary>
        protected Quaneren.Presentation.Core.VisualModel.EntityVisual FasterHitTestVisual(Point point)
        {
            // Returns the first visual in collection order within the tolerance, not the closest
            // one; null when nothing is hit.
            var visuals = Host.Visuals.Where(visual => visual.HitTest(Host.CanvasManager, point, Host.HitTestTolerance) == VisualHitTestResult.Success);
            return visuals.FirstOrDefault();
        }

        protected static bool IsContinuous(EntityVisual visual)
        {
            return visual.Entity is ContinuousEntity;
        }

        protected static bool IsPoint(EntityVisual visual)
        {
            return visual.Entity is PointEntity;
        }

        protected static bool IsRotatableDiscreteEntity(EntityVisual visual)
        {
            // Barcodes are discrete but are excluded from rotation.
            return visual.Entity is DiscreteEntity && !(visual.Entity is BarcodeEntity);
        }

        protected static bool IsBezierControlPoint(GeometryHandle handle)
        {
            return handle.Property.Equals(BezierGroupHandleProperty.ControlPoint) ||
                   handle.Property.Equals(BezierGroupHandleProperty.StartHandle) ||
                   handle.Property.Equals(BezierGroupHandleProperty.EndHandle) ||
                   handle.Property.Equals(BezierHandleProperty.StartHandle) ||
                   handle.Property.Equals(BezierHandleProperty.EndHandle);
        }

        protected static bool IsConicHandle(GeometryHandle handle)
        {
            return handle.Property.Equals(CircleHandleProperty.Radius) ||
                   handle.Property.Equals(EllipseHandleProperty.A) ||
                   handle.Property.Equals(EllipseHandleProperty.B);
        }

        protected static bool IsRectangleHandle(GeometryHandle handle) {
            return handle.Property.Equals(RectangleHandleProperty.Center) ||
                   handle.Property.Equals(RectangleHandleProperty.PointA) ||
                   handle.Property.Equals(RectangleHandleProperty.PointB);
        }

        /// <summary>
        /// State must be a VisualSource, otherwise the cast throws; a null entity leaves the visual
        /// untouched.
        /// </summary>
        protected virtual void AddToHost(object state, Entity entity)
        {
            if (entity == null)
            {
                return;
            }

            // By default, this will replace the selected object.
            // The signature for work of this type is to have created a copy of the entity
            // by whatever means, and to have replaced it in the visual collection so the
            // actual entity doesnt need to be replaced.  Update the visual, that is it.

            var source = (VisualSource)state;
            Host.ReplaceVisual(source.Visual, entity, true);
        }

        public override void Cleanup()
        {
            Host.SelectedChanged -= OnSelectionChanged;
            Host.EditingSource.SettingsSource.LengthUnitsChanged -= SettingsSource_LengthUnitsChanged;
        }

        protected virtual void SettingsSource_LengthUnitsChanged(object sender, EventArgs e)
        {
            // An empty property name notifies bindings that all properties changed, so every
            // unit-dependent label refreshes.
            RaisePropertyChanged();
        }
    }
}
