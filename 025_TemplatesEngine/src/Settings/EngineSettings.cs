/*
 * Immutable flags passed to the distance-based solvers in ComputeResultingPosition, one flag for
 * each pairing of a distance with another distance, a vertical constraint or a horizontal
 * constraint.
 */
namespace Templates.Engine.Settings {
    public class EngineSettings {
        public EngineSettings(bool useCloserDistanceToDistance, bool useCloserDistanceToVertical, bool useCloserDistanceToHorizontal) {
            UseCloserDistanceToDistance = useCloserDistanceToDistance;
            UseCloserDistanceToHorizontal = useCloserDistanceToHorizontal;
            UseCloserDistanceToVertical = useCloserDistanceToVertical;
        }

        public bool UseCloserDistanceToDistance { get; }
        public bool UseCloserDistanceToVertical { get; }
        public bool UseCloserDistanceToHorizontal { get; }
    }
}
