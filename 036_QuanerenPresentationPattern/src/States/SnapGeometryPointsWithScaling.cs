/*
 * Continuously rendered but not cancelable state that wraps a required
 * DragGeometryPointsWithScaling state and exposes that state's geometry points unchanged.
 */
using System;
using System.Collections.ObjectModel;
using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Pattern.States
{
    public sealed class SnapGeometryPointsWithScaling : State, IContinuousRenderState
    {
        public SnapGeometryPointsWithScaling(DragGeometryPointsWithScaling state)
        {
            PreviousState = state ?? throw new ArgumentNullException(nameof(state));
        }

        public DragGeometryPointsWithScaling PreviousState { get; }

        /// <summary>
        /// Read through to the wrapped state on each access, not copied.
        /// </summary>
        public ReadOnlyCollection<GeometryPoint> GeometryPoints => PreviousState.GeometryPoints;
    }
}
