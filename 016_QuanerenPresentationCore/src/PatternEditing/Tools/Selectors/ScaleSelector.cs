/*
 * Assembles a selection-and-scaling tool from separate behaviors registered with the base
 * BehaviorTool. One VisualInstance and one HandleInstance, both built from the host's sticky
 * interval, are created for each tool. One scaling PreviewManager and one SnappingManager are
 * created the same way. All of these are passed to the behaviors, so the behaviors work on the
 * same picked visual, handle, preview and snapping state. Commit takes the four move behaviors as
 * arguments, so it is built after them. The tool offers no profiles, actions or action ids, and
 * its Cleanup does nothing.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Reflection;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.VisualModel;
using PreviewManager = Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors.Scaling.PreviewManager;
using SnappingManager = Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors.Scaling.SnappingManager;
using FreeMove = Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors.Scaling.FreeMove;
using FreeHandleMove = Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors.Scaling.FreeHandleMove;
using EnableSnapping = Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors.Scaling.EnableSnapping;
using DisableSnapping = Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors.Scaling.DisableSnapping;
using SnapHandleMove = Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors.Scaling.SnapHandleMove;
using SnapEntityMove = Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors.Scaling.SnapEntityMove;

#endregion

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Selectors
{
    [Obfuscation(Exclude = true)]
    public sealed class ScaleSelector : BehaviorTool
    {
        #region Construction

        public ScaleSelector(IToolHost host, Branch branch)
            : base(host, branch)
        {
            // These two instances are shared by the selection, move and snap behaviors below, so a
            // visual or handle picked by one behavior is the one the others see.
            VisualInstance visualInstance = new VisualInstance(host.StickyInterval);
            HandleInstance handleInstance = new HandleInstance(host.StickyInterval);
              PreviewManager previewManager = new PreviewManager(host);
              // The snapping manager gets the same handle instance and preview manager that the
              // move behaviors get. The handle move, the snap moves and both snapping toggles then
              // share this one manager.
              SnappingManager snappingManager = new SnappingManager(host, handleInstance, previewManager);
              // Select is kept in a local because SnapEntityMove below takes it as an argument.
              Select select = new Select(host, visualInstance, handleInstance, null, null);
            SelectAll selectAll = new SelectAll(host, null);
            DeselectAll deselectAll = new DeselectAll(host);
            Multiselect multiselect = new Multiselect(host, visualInstance, null, null);
            SelectLinked selectLinked = new SelectLinked(host, visualInstance, null);
            MarqueeSelect marqueeSelect = new MarqueeSelect(host, visualInstance, handleInstance, null, null);
            Remove remove = new Remove(host);
              Commit commit;

            // polyCreate holds the scaling FreeMove behavior, which gets no snapping manager,
            // unlike the other three move behaviors.
            FreeMove polyCreate = new FreeMove(host, visualInstance, handleInstance, previewManager);
            FreeHandleMove handleMove = new FreeHandleMove(host, visualInstance, handleInstance, previewManager, snappingManager);

            // EnableSnapping and DisableSnapping both act on the one shared snapping manager.
            EnableSnapping snapLock = new EnableSnapping(host, snappingManager);

            DisableSnapping snapUnlock = new DisableSnapping(host, snappingManager);
            
            SnapHandleMove snapHandle = new SnapHandleMove(host, visualInstance, handleInstance, previewManager, snappingManager);
            
            SnapEntityMove snapEntity = new SnapEntityMove(host, visualInstance, handleInstance, previewManager, snappingManager, select);



            // Commit needs the four move behaviors as arguments, which is why it is declared early
            // but assigned only once they exist.
            commit = new Commit(host, polyCreate, handleMove, snapHandle,snapEntity);

            BreakPoly breaker = new BreakPoly(host);
            JoinEntities joiner = new JoinEntities(host);
            ChangeLayer changeLayer = new ChangeLayer(host);
            AddSeam addSeam = new AddSeam(host);
            ReverseEntities reverser = new ReverseEntities(host);
            var splinePolyConversion = new SplinePolyConversion(host);

            // Every behavior built above goes through InitializeBehavior, and commit is registered
            // after the four behaviors it references.
            InitializeBehavior(select);
            InitializeBehavior(selectAll);
            InitializeBehavior(deselectAll);
            InitializeBehavior(multiselect);
            InitializeBehavior(selectLinked);
            InitializeBehavior(marqueeSelect);
            InitializeBehavior(remove);

            InitializeBehavior(polyCreate);
            InitializeBehavior(handleMove);

            InitializeBehavior(snapLock);
            InitializeBehavior(snapUnlock);
            
            InitializeBehavior(snapHandle);
            InitializeBehavior(snapEntity);
            InitializeBehavior(commit);

            InitializeBehavior(breaker);
            InitializeBehavior(joiner);
            InitializeBehavior(changeLayer);
            InitializeBehavior(addSeam);
            InitializeBehavior(reverser);
            InitializeBehavior(splinePolyConversion);
            
        }
        #endregion

        #region Behavior Overrides

        /// <summary>
        /// The iterator yields nothing, so no id has any profiles.
        /// </summary>
        public override IEnumerable<Profile> GetProfiles(string id)
        {
            yield break;
        }

        /// <summary>
        /// No action exists for any id, so callers always get null.
        /// </summary>
        public override Action<ProfileData> GetAction(string id)
        {
            return null;
        }

        public override void Cleanup()
        {
            
        }

        #endregion

        #region Tool Overrides

        /// <summary>
        /// Name and Description come from resource strings rather than literals.
        /// </summary>
        public override string Name
        {
            get { return Resources.ScaleSelectorTool; }
        }

        public override string Description
        {
            get { return Resources.ScaleSelectorDescription; }
        }

        /// <summary>
        /// Empty, which matches GetProfiles and GetAction offering nothing for any id.
        /// </summary>
        public override IEnumerable<string> ActionIds
        {
            get { yield break; }
        }

        #endregion
    }
}
