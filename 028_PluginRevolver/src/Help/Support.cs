/*
 * Exposes the command that opens the online help manual. The constructor rejects a null ribbon
 * manager. The command is created on first access and then cached. Running it passes a fixed web
 * address to the base class's OpenWebAddress.
 */
using System;
using Quaneren.Common.UI.About;
using Quaneren.Presentation.Core.RibbonInterface;
using GalaSoft.MvvmLight.CommandWpf;

namespace Plugin.Revolver.Help
{
    public class Support : About
    {
        #region Public Interface
        public Support(RibbonManager ribbonManager)
        {
            if (ribbonManager == null)
                throw new ArgumentNullException(nameof(ribbonManager));

            _ribbonManager = ribbonManager;
        }

		public RelayCommand OpenHelpManualCommand => _openHelpManualCommand ?? (_openHelpManualCommand = new RelayCommand(this.OpenHelpManual, false));
		#endregion

		#region Support
		private void OpenHelpManual()
        {
            OpenWebAddress("https://help.example/docs/revolver/");
        }
        #endregion

        #region Fields
        private readonly RibbonManager _ribbonManager;
		private RelayCommand _openHelpManualCommand;
        #endregion
    }
}
