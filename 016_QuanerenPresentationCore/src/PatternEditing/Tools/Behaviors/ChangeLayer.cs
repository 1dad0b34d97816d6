/*
 * Moves the selected entities onto the layer of a chosen cutting, marking or reference tool, using
 * Ctrl+Shift shortcuts. Each handler picks a process type and tool index. Execute resolves that
 * pair through the host's tool map to a layer, filters the interactable selection, and replaces
 * each entity not yet on that layer with a clone carrying the new layer. All replacements made by
 * one command are wrapped between UndoRedo.Record and Stop, so they form one undo step labelled
 * with the ChangeLayer resource text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors
{
    [Obfuscation(Exclude = true)]
    public class ChangeLayer : Behavior
    {
        /// <summary>
        /// The ids come from resource strings, so their values depend on the loaded resources. They
        /// also name the profiles and are compared with == in GetAction and GetProfiles(id).
        /// </summary>
        public static readonly string Cut1Id = Resources.Cut1;
        public static readonly string Cut2Id = Resources.Cut2;
        public static readonly string PlotId = Resources.Plot;
        public static readonly string RefId = Resources.Ref;

        public ChangeLayer(IToolHost host) : base(host)
        {
        }

        public override IEnumerable<string> ActionIds
        {
            get
            {
                yield return Cut1Id;
                yield return Cut2Id;
                yield return PlotId;
                yield return RefId;
            }
        }

        /// <summary>
        /// Yields one profile per known id, fired on key down with Ctrl and Shift listed as
        /// modifiers: C for the first cut tool, D for the second, M for marking and R for
        /// reference. Unknown ids yield nothing.
        /// </summary>
        public override IEnumerable<Profile> GetProfiles(string id)
        {
            if (id == Cut1Id)
            {
                yield return new ModifierKeyProfile(Cut1Id, Key.C, KeyState.Down, false,
                    new[] {Key.LeftCtrl, Key.RightCtrl, Key.LeftShift, Key.RightShift}, ModifierKeyState.Two);
                yield break;
            }

            if (id == Cut2Id)
            {
                yield return new ModifierKeyProfile(Cut2Id, Key.D, KeyState.Down, false,
                    new[] {Key.LeftCtrl, Key.RightCtrl, Key.LeftShift, Key.RightShift}, ModifierKeyState.Two);
                yield break;
            }
            if (id == PlotId)
            {
                yield return new ModifierKeyProfile(PlotId, Key.M, KeyState.Down, false,
                    new[] {Key.LeftCtrl, Key.RightCtrl, Key.LeftShift, Key.RightShift}, ModifierKeyState.Two);
                yield break;
            }

            if (id == RefId)
            {
                yield return new ModifierKeyProfile(RefId, Key.R, KeyState.Down, false,
                    new[] {Key.LeftCtrl, Key.RightCtrl, Key.LeftShift, Key.RightShift}, ModifierKeyState.Two);
            }
        }

        private void Cut1(ProfileData data)
        {
            Execute(ProcessType.Cut, 0);
        }

        private void Cut2(ProfileData data)
        {
            Execute(ProcessType.Cut, 1);
        }

        private void Plot(ProfileData data)
        {
            Execute(ProcessType.Mark, 0);
        }

        private void Ref(ProfileData data)
        {
            Execute(ProcessType.Reference, 0);
        }

        /// <summary>
        /// Builds a ToolCollection from the map's tools and looks up the tool by process and index,
        /// for example (Cut, 1) for the second cut tool. It returns null when no such tool exists,
        /// so Execute can stop early.
        /// </summary>
        private Layer GetLayer(ProcessType process, int index)
        {
            var map = Host.ToolMap;
            var collection = new ToolCollection(map.Tools());
            var toolRef = new ToolReference(process, index);
            var tool = collection.GetTool(toolRef);
            return tool == null ? null : map.GetLayer(tool);
        }

        /// <summary>
        /// Reference and Mark accept any entity, while Cut accepts only a ContinuousEntity.
        /// </summary>
        protected static bool IsValid(EntityVisual visual, ProcessType process)
        {
            return process == ProcessType.Reference || process == ProcessType.Mark || visual.Entity is ContinuousEntity;
        }

        private IEnumerable<EntityVisual> GetVisuals(ProcessType process)
        {
            return Host.Visuals.SelectedInteractable.Where(v => IsValid(v, process));
        }

        private void Execute(ProcessType process, int index)
        {
            var layer = GetLayer(process, index);
            if (layer == null)
            {
                return;
            }

            // Copies the filtered selection once so that the emptiness check and the loop see the
            // same items.
            var visuals = new List<EntityVisual>(GetVisuals(process));
            if (!visuals.Any())
            {
                return;
            }

            // Recording starts only after both early returns, so a command with no layer or no
            // valid entity leaves no undo entry.
            Host.UndoRedo.Record();
            foreach (var entityVisual in visuals)
            {
                // Entities already on the target layer are skipped rather than replaced.
                if (entityVisual.Entity.Layer != layer)
                {
                    var transform = new LayerHostSource(entityVisual, Host, layer);
                    Host.PatternManager.Replace(transform.Visual.Entity, transform, GetTransformedEntity, AddToHost);
                }
            }

            Host.UndoRedo.Stop(Resources.ChangeLayer);
        }

        /// <summary>
        /// Callback for PatternManager.Replace. The state passed to Replace is the LayerHostSource;
        /// it is cast back here so its entity can be cloned and given the target layer.
        /// </summary>
        private static Entity GetTransformedEntity(object state)
        {
            var transform = (LayerHostSource) state;
            return transform.Visual.Entity.Clone().With(transform.Layer);
        }

        public override Action<ProfileData> GetAction(string id)
        {
            if (id == Cut1Id)
            {
                return Cut1;
            }

            if (id == Cut2Id)
            {
                return Cut2;
            }

            if (id == PlotId)
            {
                return Plot;
            }

            if (id == RefId)
            {
                return Ref;
            }

            return null;
        }

        public override IEnumerable<Profile> GetProfiles()
        {
            var profiles = new List<Profile>();
            foreach (var actionId in ActionIds)
            {
                profiles.AddRange(GetProfiles(actionId));
            }
            return profiles;
        }
    }
}
