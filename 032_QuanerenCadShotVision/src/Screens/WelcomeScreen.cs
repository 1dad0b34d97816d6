/*
 * Defines a wizard screen that shows a supplied header and message and, on Forward, navigates to
 * the screen passed in at construction; it allows moving back and forward but not cancelling or
 * finishing.
 */
using Quaneren.Common.UI.WizardFramework;

namespace Quaneren.CadShotVision.Screens
{
    public sealed class WelcomeScreen : Screen
    {
        private readonly Screen _nextScreen;
        private object _view;

        public WelcomeScreen(string header, string welcomeMessage, Screen nextScreen)
        {
            Header = header;
            WelcomeMessage = welcomeMessage;
            _nextScreen = nextScreen;
        }

        /// <summary>
        /// The view is built on first access and then reused.
        /// </summary>
        public override object View => _view ?? (_view = new WelcomeView { DataContext = this });

        public override string Header { get; }

        public string WelcomeMessage { get; }

        public override bool CanNavigateBack => true;

        public override bool CanNavigateForward => true;

        public override bool CanCancel => false;

        public override bool CanFinish => false;

        protected override void Forward() => NavigateToScreen(_nextScreen);
    }
}
