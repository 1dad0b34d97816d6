using Quaneren.CadShotVision.Help;
using Quaneren.Common.UI.WizardFramework;

namespace Quaneren.CadShotVision.Screens
{
    /// <summary>
    /// A screen that can display help.
    /// </summary>
    public sealed class AboutScreen : Screen
    {
        #region Fields

        private readonly Help.Help _help;
        private object _view;

        #endregion

        #region Constructors

        /// <summary>
        /// Instantiates the <see cref="AboutScreen"/>.
        /// </summary>
        public AboutScreen()
        {
            // One help model per screen, shared by the view for its whole lifetime.
            _help = new global::Quaneren.CadShotVision.Help.Help();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Retrieves the view associated with the screen.
        /// </summary>
        public override object View => _view ?? (_view = new HelpView
        {
            DataContext = _help
        });

        /// <summary>
        /// Retrieves the screen's title or a null reference if a (unique)
        /// title is not available.
        /// </summary>
        public override string Header => null;

        /// <summary>
        /// <b>True</b> if the screen can navigate backwards, <b>false</b> otherwise.
        /// </summary>
        public override bool CanNavigateBack => true;

        /// <summary>
        /// <b>True</b> if the screen can navigate forwards, <b>false</b> otherwise.
        /// </summary>
        public override bool CanNavigateForward => false;

        /// <summary>
        /// <b>True</b> if the screen can finish, <b>false</b> otherwise.
        /// </summary>
        public override bool CanFinish => false;

        /// <summary>
        /// <b>True</b> if the screen can cancel, <b>false</b> otherwise.
        /// </summary>
        public override bool CanCancel => false;

        #endregion
    }
}
