/*
 * Support page object that builds on About and exposes a cached command; the command opens the
 * online help manual through OpenWebAddress.
 */
using Quaneren.Common.UI.About;
using Quaneren.Presentation.Core.RibbonInterface;
using GalaSoft.MvvmLight.CommandWpf;
using System;

namespace Plugin.Slicer.Help
{
    public class Support : About
    {
	    private readonly RibbonManager _ribbonManager;

        private RelayCommand _openHelpManualCommand;

        public Support(RibbonManager ribbonManager)
        {
	        // Construction fails at once when the ribbon manager is null.
	        _ribbonManager = ribbonManager ?? throw new NullReferenceException("A required dependency was null.");
        }

	    private void OpenHelpManual()
	    {
		    OpenWebAddress("https://help.vendor.example/docs/slicer/");
	    }

        /// <summary>
        /// The command is created on first access and then reused.
        /// </summary>
        public RelayCommand OpenHelpManualCommand => _openHelpManualCommand ?? (_openHelpManualCommand = new RelayCommand(OpenHelpManual));
    }
}
