/*
 * Gathers what the help tab binds to: licence activation built on the application's rights,
 * product and company information, and a command that opens the online manual.
 */
using GalaSoft.MvvmLight.CommandWpf;
using Quaneren.Common.UI.About;
using Quaneren.Common.UI.Security;
using Workflow.Composition;
using Workflow.Security;

namespace Workflow.Help
{
    /// <summary>
    /// What the help tab shows: the product and company, the licence and the online manual.
    /// </summary>
    public class Help
    {
        private RelayCommand _openHelpManualCommand;

        public Help()
        {
            Activation = new Activation(Rights.Management);
            AboutProduct = new AboutProduct(false);
            AboutCompany = new AboutCompany();
        }

        public Activation Activation { get; }
        public AboutProduct AboutProduct { get; }
        public AboutCompany AboutCompany { get; }

        /// <summary>
        /// Created on first read and then reused, so every binding gets the same command instance.
        /// </summary>
        public RelayCommand OpenHelpManualCommand => _openHelpManualCommand ?? (_openHelpManualCommand = new RelayCommand(OpenHelpManual));

        /// <summary>
        /// Static, so it can open the manual without a Help instance.
        /// </summary>
        public static void OpenHelpManual()
        {
            About.OpenWebAddress(ApplicationContainer.HelpUrl);
        }
    }
}
