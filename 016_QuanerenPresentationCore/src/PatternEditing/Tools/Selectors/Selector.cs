/*
 * Assembles the general selection tool from behaviors registered with the base BehaviorTool and
 * keeps the host's side panel in step with the selection. As in the scaling tool, one
 * VisualInstance, one HandleInstance and one SnappingManager are shared by the selection, move,
 * rotate and snap behaviors. Commit is given the move, rotate and snap behaviors. The constructor
 * fills the panel for the current selection and subscribes to SelectedChanged, which repeats that
 * choice on each change, and Cleanup removes the subscription. No profiles, actions or action ids
 * are offered.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.PatternEditing.Properties;
using Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.VisualModel;
using System.Windows.Controls;

#endregion

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Selectors
{
    [Obfuscation(Exclude = true)]
    public sealed class Selector : BehaviorTool, IContentLauncherTool
    {
        #region Construction

        public Selector(IToolHost host, Branch branch)
            : base(host, branch)
        {
            VisualInstance visualInstance = new VisualInstance(host.StickyInterval);
            HandleInstance handleInstance = new HandleInstance(host.StickyInterval);
            // These behaviors come from the general Behaviors namespace, not the scaling one. This
            // snapping manager is built from the visual and handle instances instead of a preview
            // manager.
            SnappingManager snappingManager = new SnappingManager(host, visualInstance, handleInstance);
            FreeMove freeMove = new FreeMove(host, visualInstance, handleInstance);
            VectorMove alignMove = new VectorMove(host, visualInstance, handleInstance);
            Select select = new Select(host, visualInstance, handleInstance, null, null);
            SelectAll selectAll = new SelectAll(host, null);
            DeselectAll deselectAll = new DeselectAll(host);
            Multiselect multiselect = new Multiselect(host, visualInstance, null, null);
            SelectLinked selectLinked = new SelectLinked(host, visualInstance, null);
            MarqueeSelect marqueeSelect = new MarqueeSelect(host, visualInstance, handleInstance, null, null);
            Remove remove = new Remove(host);
            // Launcher gets the shared handle instance. Its static ShowElementProperties is also
            // used below to fill the panel for a single selection.
            var launcher = new Launcher(host, handleInstance);

            // The tool passes itself to FreeHandleMove while its own constructor is still running.
            FreeHandleMove freeHandle = new FreeHandleMove(host, this, snappingManager, handleInstance);
            VectorHandleMove alignHandle = new VectorHandleMove(host, snappingManager, handleInstance);

            // Both rotate behaviors get a condition that always returns true.
            Rotate rotate = new Rotate(host, handleInstance, () => true);
            RelativeRotate relativeRotate = new RelativeRotate(host, () => true);
            EnableSnapping snapLock = new EnableSnapping(host, snappingManager);

            DisableSnapping snapUnlock = new DisableSnapping(host, snappingManager, handleInstance);
            
            SnapHandle snapHandle = new SnapHandle(host, snappingManager, handleInstance);
            
            SnapEntity snapEntity = new SnapEntity(host, snappingManager, handleInstance, select);


            // Commit takes every move, rotate and snap behavior built above, so it has to be
            // created after them.
            Commit commit = new Commit(host, freeMove, alignMove, freeHandle, alignHandle, rotate, relativeRotate,snapHandle, snapEntity);

            BreakPoly breaker = new BreakPoly(host);
            JoinEntities joiner = new JoinEntities(host);
            ChangeLayer changeLayer = new ChangeLayer(host);
            AddSeam addSeam = new AddSeam(host);
            ReverseEntities reverser = new ReverseEntities(host);
            var splinePolyConversion = new SplinePolyConversion(host);

            InitializeBehavior(freeMove);
            InitializeBehavior(alignMove);
            InitializeBehavior(select);
            InitializeBehavior(selectAll);
            InitializeBehavior(deselectAll);
            InitializeBehavior(multiselect);
            InitializeBehavior(selectLinked);
            InitializeBehavior(marqueeSelect);
            InitializeBehavior(remove);

            InitializeBehavior(launcher);
            InitializeBehavior(freeHandle);
            InitializeBehavior(alignHandle);

            InitializeBehavior(rotate);
            InitializeBehavior(relativeRotate);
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


            // The panel is set once here with the same rule the handler applies, so it matches the
            // selection before the first change event.
            if (Host.Visuals.SelectedInteractable.Count() == 1)
            {
                Launcher.ShowElementProperties(Host, Host.Visuals.SelectedInteractable.First());
            }
            else
            {
                Host.PanelContent = GetOverviewPanelContent();
            }
            // The handler is attached only after the initial panel is set, and Cleanup detaches it
            // again.
            host.SelectedChanged += Host_SelectedChanged;
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Only exactly one selected item shows its properties. No selection and a multiple
        /// selection both show the overview; for example, three selected items give the element
        /// list or null.
        /// </summary>
        private void Host_SelectedChanged(object sender, EventArgs e)
        {
            switch (Host.Visuals.SelectedInteractable.Count())
            {
                case 0:
                    Host.PanelContent = GetOverviewPanelContent();
                    break;
                case 1:
                    Launcher.ShowElementProperties(Host, Host.Visuals.SelectedInteractable.First());
                    break;
                default:
                    Host.PanelContent = GetOverviewPanelContent();
                    break;
            }

        }
          /// <summary>
          /// Returns null when the pattern editor has no SelectorSettings or its element list is
          /// turned off. Otherwise it builds a new PatternElements view for the host on every call.
          /// </summary>
          private object GetOverviewPanelContent()
        {
            SelectorSettings settings = Host.EditingSource.SettingsSource.PatternEditorSettings.GetSettings<SelectorSettings>();
            if (settings == null)
            {
                return null;
            }
            if (!settings.EnableElementList)
            {
                return null;
            }
            return new PatternElements(Host);
        }

        #endregion

        #region Behavior Overrides

        /// <summary>
        /// Detaches the handler added in the constructor, so later selection changes no longer
        /// reset the host's panel through this tool.
        /// </summary>
        public override void Cleanup()
        {
            Host.SelectedChanged -= Host_SelectedChanged;
        }


        #endregion

        #region Tool Overrides

        public override string Name
        {
            get { return Resources.SelectorTool; }
        }

        public override string Description
        {
            get { return Resources.SelectorToolDescription; }
        }

        public override Action<ProfileData> GetAction(string id)
        {
            return null;
        }

        public override IEnumerable<Profile> GetProfiles(string id)
        {
            yield break;
        }

        /// <summary>
        /// Empty, which matches the null action and the empty profiles above.
        /// </summary>
        public override IEnumerable<string> ActionIds
        {
            get { yield break; }
        }

        #endregion
    }
}
