using System.Collections.Generic;
using System.Linq;

using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Pattern.States;
using Quaneren.Presentation.Pattern.Tools.Creating;
using Quaneren.Presentation.Core.Rendering.Extensions;

namespace Quaneren.Presentation.Pattern.Actions
{
    /// <summary>
    ///     This action enables scaling mode.
    /// </summary>
    public sealed class EnableModifierFlagAlt : ScalingModeBase
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="EnableModifierFlagAlt" /> class.
        /// </summary>
        public EnableModifierFlagAlt(IEditor editor)
            : base(editor) { }

        /// <summary>
        ///     <inheritdoc cref="Action.Id" />
        /// </summary>
        public override string Id => nameof(EnableModifierFlagAlt);

        /// <summary>
        ///     <inheritdoc cref="Action.Profiles" />
        /// </summary>
        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new KeyProfile(Id, System.Windows.Input.Key.LeftAlt, KeyState.Down, false);
                yield return new KeyProfile(Id, System.Windows.Input.Key.RightAlt, KeyState.Down, false);
            }
        }

        /// <summary>
        ///     <inheritdoc cref="Action.Execute" />
        /// </summary>
        public override void Execute(ProfileData data)
        {
            // Key auto-repeat sends Down again and again; the set flag makes repeats do nothing.
            if (CurrentModifierFlags.HasFlag(ModifierFlags.Alt)) return;

            CurrentModifierFlags |= ModifierFlags.Alt;

            // During creation the flag is still set, but the state is left as it is.
            if (EditingSource.EditingTool is CreationTool { IsCreating: true } || EditingSource.EditingTool is FreeHandNotchCreationTool) return;

            switch (CurrentState)
            {
                case null:
                    break;

                case Core.Editors.States.None:
                {
                    // Scaling interactive points are shown as soon as Alt is held while idle,
                    // before any drag begins.
                    SetupInteractivePoints(true);
                    SelectionAssistant.Detect();
                    break;
                }

                // Only a drag whose points are all Start or End points can switch to scaling; for
                // any other point type the plain drag goes on.
                case States.DragGeometryPoints dragGeometryPoints when dragGeometryPoints.GeometryPoints.All(p => p.PointType == GeometryPointType.Start || p.PointType == GeometryPointType.End):
                {
                    SetupInteractivePoints(true);
                    // The scaling drag takes over the same points and the pointer position, so the
                    // drag goes on without a restart.
                    CurrentState = new BypassSetupConditions(dragGeometryPoints, typeof(DragGeometryPointsWithScaling), dragGeometryPoints.GeometryPoints, InputEventManager.TrackedCanvasPoint.ToPoint());
                    Run<DragGeometryPointsWithScaling>(data);
                    break;
                }
            }
        }
    }
}
