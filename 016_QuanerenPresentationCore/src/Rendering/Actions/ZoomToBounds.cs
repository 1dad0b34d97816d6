namespace Quaneren.Presentation.Core.Rendering.Actions
{
    /// <summary>
    /// An action that zooms to the full area represented by all current descriptions.
    /// </summary>
    public class ZoomToBounds : PrecedingAction
    {
        #region Constructors/Destructors

        /// <summary>
        /// The orientation is kept so the handler knows which way to fit the bounds of all current
        /// descriptions.
        /// </summary>
        public ZoomToBounds(ZoomOrientation orientation)
        {
            Orientation = orientation;
        }

        #endregion

        #region Properties

        public ZoomOrientation Orientation { get; }

        public override string DebugInformation
        {
            get { return string.Format("{0}: {1}", nameof(Orientation), Orientation); }
        }

        #endregion
    }
}
