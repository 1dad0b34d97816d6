/*
 * Holds a previous state, a type, the interactive points involved and a screen point, all fixed at
 * construction. Two constructors accept either one point or a sequence of them. Both keep the
 * points in a new read-only list, so later changes to the caller's collection do not reach this
 * state.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering.Elements;

namespace Quaneren.Presentation.Pattern.States
{
	public class BypassSetupConditions : State
	{
		public BypassSetupConditions(State previousState, System.Type type, IInteractivePoint interactivePoint, Point point)
		{
			PreviousState = previousState;
			Type = type;
			InteractivePoints = new List<IInteractivePoint> { interactivePoint }.AsReadOnly();
			Point = point;
		}

		/// <summary>
		/// Point defaults to (0,0) when omitted. The sequence is enumerated once here, and a null
		/// sequence throws.
		/// </summary>
		public BypassSetupConditions(State previousState, System.Type type, IEnumerable<IInteractivePoint> interactivePoints, Point point = default)
		{
			PreviousState = previousState;
			Type = type;
			InteractivePoints = interactivePoints.ToList().AsReadOnly();
			Point = point;
		}


		public State PreviousState { get; }

		public System.Type Type { get; }

		public ReadOnlyCollection<IInteractivePoint> InteractivePoints { get; }

		public Point Point { get; }

	}
}
