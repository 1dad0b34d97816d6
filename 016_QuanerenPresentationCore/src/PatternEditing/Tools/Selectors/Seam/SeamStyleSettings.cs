namespace Quaneren.Presentation.Core.PatternEditing.Tools.Selectors.Seam
{
    using Quaneren.Core.Entities;
    using Quaneren.Presentation.Core.VisualModel;

    /// <summary>
    /// Represents the seam style settings for one seam corner.
    /// </summary>
    internal class SeamStyleSettings
    {
        #region Construction

        /// <summary>
        /// Holds the seam style for each end of one visual. Which value applies depends on whether
        /// the corner lies at the visual's start or its end.
        /// </summary>
        public SeamStyleSettings(EntityVisual visual, SeamStyle start, SeamStyle end)
        {
            Visual = visual;
            Start = start;
            End = end;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the entity visual.
        /// </summary>
        public EntityVisual Visual
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the settings for the start of the seam.
        /// Used if the corner is at the start of <see cref="Visual"/>.
        /// </summary>
        public SeamStyle Start
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the settings for the end of the seam.
        /// Used if the corner is at the end of <see cref="Visual"/>.
        /// </summary>
        public SeamStyle End
        {
            get;
            set;
        }

        #endregion
    }
}
