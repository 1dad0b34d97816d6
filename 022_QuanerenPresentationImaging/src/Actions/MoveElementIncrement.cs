/*
 * Moves every selected element one step in a fixed direction. Execute maps each selected element
 * to a copy at its displaced location and hands that map to ReplaceElements with a MoveIncrement
 * report. The step size is the static Displacement times the subclass Multiplier. Subclasses fix
 * only the direction, the Id and the key profiles.
 */
using System;
using System.Linq;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Actions;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Imaging.Actions.Reports;
using Quaneren.Presentation.Imaging.States;

namespace Quaneren.Presentation.Imaging.Actions
{
    public abstract class MoveElementIncrement : Action
    {

        private readonly CardinalDirection _direction;

        protected MoveElementIncrement(IEditor editor, CardinalDirection direction) : base(editor)
        {
            _direction = direction;
        }

        /// <summary>
        /// Static, so it is shared by every direction and both step sizes; setting it changes all
        /// the nudge actions at once.
        /// </summary>
        public static double Displacement { get; set; }

        protected virtual double Multiplier => 1;

        public sealed override void Execute(ProfileData data)
        {
            // Runs only with a canvas present and in the Hovering, None or SelectMultipleElements
            // state.
            if (Editor.Canvas == null || Editor.CurrentState is not Hovering && Editor.CurrentState is not None 
                && Editor.CurrentState is not States.SelectMultipleElements) {return;}

            // With nothing selected, the map is empty but is still passed on.
            var oldAndNewElements = Editor.Elements.Selected.ToDictionary(e => e, e => e.With(e.Location + GetDisplacement()));

            Editor.ReplaceElements(oldAndNewElements, ElementChanges.MoveIncrement, Editor.GetOperationReport(OperationReportType.MoveIncrement, ElementChanges.MoveIncrement, oldAndNewElements.Values));
        }

        private Point2d GetDisplacement()
        {
            var increment = Displacement * Multiplier;

            switch (_direction)
            {
                case CardinalDirection.Left: return new Point2d(-increment, 0);
                case CardinalDirection.Right: return new Point2d(increment, 0);
                // Up adds to Y and Down subtracts. For example, Displacement 0.5 with the Far
                // multiplier 10 gives Down = (0, -5).
                case CardinalDirection.Up: return new Point2d(0, increment);
                case CardinalDirection.Down: return new Point2d(0, -increment);
                default: throw new ArgumentOutOfRangeException();
            }
        }
    }
}
