namespace Quaneren.Presentation.Pattern.Visuals
{
    /// <summary>
    /// Specifies the type of guide.
    /// </summary>
    public enum GuideType
    {
        /// <summary>
        /// Normal guide
        /// </summary>
        Normal,

        /// <summary>
        /// Angle guide
        /// </summary>
        Angle,

        /// <summary>
        /// Tangent guide
        /// </summary>
        Tangent,

        /// <summary>
        /// Distance guide
        /// </summary>
        Distance
    }
}
