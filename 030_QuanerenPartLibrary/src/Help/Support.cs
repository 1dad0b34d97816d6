/*
 * Support entry of the help model. It keeps the ribbon manager it is given and exposes an
 * OpenHelpManualCommand that runs OpenHelpManual.
 */
using Quaneren.Presentation.Core.RibbonInterface;
using GalaSoft.MvvmLight.CommandWpf;
using Quaneren.Common.UI.About;

namespace Quaneren.PartLibrary.Help
{
    public class Support : About
    {
        private readonly RibbonManager _ribbonManager;
        private RelayCommand _openHelpManualCommand;

        public Support(RibbonManager ribbonManager)
        {
            _ribbonManager = ribbonManager;
        }

        private void OpenHelpManual()
        {
        }

        /// <summary>
        /// The command is created on first read and then reused, so every binding gets the same
        /// command object.
        /// </summary>
        public RelayCommand OpenHelpManualCommand => _openHelpManualCommand ?? (_openHelpManualCommand = new RelayCommand(OpenHelpManual));
    }
}
