namespace Quaneren.Presentation.Pattern.Tools.Replacing
{
    public partial class ArcOffsetToolPanelView
    {

        #region -Public Constructors-

        /// <remarks>Creates an instance of the <see cref="ArcOffsetToolPanelView"/> class.</remarks>
        public ArcOffsetToolPanelView()
        {
            // Loads the panel's markup; the control holds no logic of its own.
            this.InitializeComponent();
        }

        #endregion

    }
}
