/*
 * Builds a mirrored copy of a pattern. It picks a scale from the axis, applies it to a clone that
 * has first been reversed, and re-centres the result. It then adds half a turn to every text
 * entity.
 */
using System;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;

namespace Quaneren.Core.Patterns;

public static class FlipPattern
{
    public static Pattern Flip(Pattern pattern, Axis axis)
    {
        var transform = new Transform2d();
        // X negates x coordinates and Y negates y coordinates. None and Z leave the transform as
        // identity, yet the clone is still reversed, transformed and re-centred.
        switch (axis)
        {
            case Axis.X:
                transform.Scale(-1, 1);
                break;
            case Axis.Y:
                transform.Scale(1, -1);
                break;
            case Axis.None:
            case Axis.Z:
                break;
            default: throw new ArgumentOutOfRangeException(nameof(axis), axis, null);
        }

        var flippedPattern = pattern.Clone()
                                    .FlipEntitiesForReverse()
                                    .Transform(transform, true)
                                    .CenterEntities(false, false);
        // Each text entity gets Math.PI added to its rotation, so a rotation of 0.5 becomes about
        // 3.64 radians.
        for (var index = 0; index < flippedPattern.Entities.Count; index++)
        {
            if (flippedPattern.Entities[index] is TextEntity textEntity)
                flippedPattern.Entities[index] = textEntity.WithRotation(textEntity.Rotation + Math.PI);
        }

        return flippedPattern;
    }
}
