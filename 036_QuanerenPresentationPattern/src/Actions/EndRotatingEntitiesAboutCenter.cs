using System.Collections.Generic;

using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Pattern.States;

namespace Quaneren.Presentation.Pattern.Actions
{
    /// <summary>
    ///     This action ends rotating entities about the center.
    /// </summary>
    public class EndRotatingEntitiesAboutCenter : Action
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="EndRotatingEntitiesAboutCenter" /> class.
        /// </summary>
        public EndRotatingEntitiesAboutCenter(IEditor editor)
            : base(editor, false) { }

        /// <summary>
        ///     <inheritdoc cref="Action.Id" />
        /// </summary>
        public override string Id => nameof(EndRotatingEntitiesAboutCenter);

        /// <summary>
        ///     <inheritdoc cref="Action.Profiles" />
        /// </summary>
        public override IEnumerable<Profile> Profiles
        {
            get
            {
                // Releasing the left button with Alt still held ends this rotation; when Alt is
                // released first, the release of Alt itself ends it.
                yield return new ModifierMouseProfile(Id, MouseEvent.MouseUp, System.Windows.Input.MouseButton.Left, new System.Windows.Input.Key[] { System.Windows.Input.Key.LeftAlt, System.Windows.Input.Key.RightAlt }, ModifierKeyState.One);
                yield return new KeyProfile(Id, System.Windows.Input.Key.LeftAlt, KeyState.Up, false);
                yield return new KeyProfile(Id, System.Windows.Input.Key.RightAlt, KeyState.Up, false);
            }
        }

        /// <summary>
        ///     <inheritdoc cref="Action.Execute" />
        /// </summary>
        public override void Execute(ProfileData data)
        {
            // Only the center-rotation setup state is handled; other states ignore these events.
            if (!(CurrentState is SetupRotatingEntitiesAboutCenter setupRotatingEntitiesAboutCenter)) return;

            // The rotation guide is removed first, because idling does not take it off the canvas.
            Canvas.RemoveRenderDescriptions(setupRotatingEntitiesAboutCenter.RotationVisual.AllRenderDescriptions);

            Idle();
        }
    }
}
