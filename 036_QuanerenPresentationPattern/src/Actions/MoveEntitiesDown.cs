namespace Quaneren.Presentation.Pattern.Actions
{
    using System.Collections.Generic;
    using System.Windows.Input;
    using Quaneren.Presentation.Core.Editors;
    using Quaneren.Presentation.Core.Inputs;
    using Quaneren.Presentation.Core.Inputs.Profiles;
    using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;

    /// <inheritdoc />
    public class MoveEntitiesDown : MoveEntities
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MoveEntitiesDown"/> class.
        /// </summary>
        /// <param name="editor">The editor.</param>
        public MoveEntitiesDown(IEditor editor) : base(editor)
        {
        }

        /// <inheritdoc />
        public override string Id { get; } = nameof(MoveEntitiesDown);

        /// <summary>
        /// Gets the profiles that represent the inputs that are awaited to execute this
        /// action.
        /// </summary>
        public override IEnumerable<Profile> Profiles
        {
            get
            {
                // Each arrow press moves the shapes down by one grid cell.
                yield return new KeyProfile(Id, Key.Down, KeyState.Down, false);
                // The release profile lets a held key end its repeat run and commit the
                // accumulated move as a single change.
                yield return new KeyProfile(Id, Key.Down, KeyState.Up, true);
            }
        }

        /// <inheritdoc />
        public override MoveDirection Direction { get; } = MoveDirection.Down;
    }
}
