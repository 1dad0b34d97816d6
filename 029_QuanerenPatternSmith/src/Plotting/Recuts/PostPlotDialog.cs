/*
 * View model and launcher for the dialog shown after plotting. Each Can flag tells the view
 * whether one option is in the list the caller offered, and SetOptionCommand records the option
 * chosen. The static ShowDialog builds the view model and shows it modally over the main window.
 * It returns the recorded choice, or DoNothing when the dialog is disabled in the plotting
 * settings or closed without being accepted.
 */
using System.Collections.Generic;
using Quaneren.Core;
using Quaneren.Presentation.Core.Data;
using Quaneren.PatternSmith.Composition;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.PatternSmith.Plotting.Recuts
{
    public class PostPlotDialog : ObservableObject
    {
        readonly IList<PostPlotOption> _options;
        PostPlotOption _selectedOption;
        RelayCommand<PostPlotOption> _setOptionCommand;

        public PostPlotDialog(IList<PostPlotOption> options, IPlottingSettings plottingSettings)
        {
            _options = options;
            PlottingSettings = plottingSettings;
        }

        public IPlottingSettings PlottingSettings { get; }

        public bool CanRemoveNest => _options.Contains(PostPlotOption.RemoveNest);

        public bool CanRemoveCompleted => _options.Contains(PostPlotOption.RemoveCompletedIncludingRecutsFromNest);

        public bool CanRemoveCompletedExcludingRecuts => _options.Contains(PostPlotOption.RemoveCompletedExcludingRecutsFromNest);

        public bool CanMakeRecutNest => _options.Contains(PostPlotOption.MakeRecutNest);

        public bool CanMakeRecutNestWithIncomplete => _options.Contains(PostPlotOption.MakeRecutNestWithIncomplete);

        public RelayCommand<PostPlotOption> SetOptionCommand => _setOptionCommand ?? (_setOptionCommand = new RelayCommand<PostPlotOption>(SetOption));

        void SetOption(PostPlotOption option)
        {
            // Only the last option set is kept; ShowDialog reads it after the window closes.
            _selectedOption = option;
        }

        public static PostPlotOption ShowDialog(IList<PostPlotOption> options, IPlottingSettings plottingSettings)
        {
            // leave the plotter if this setting is disabled.
            if (!plottingSettings.ShowPostPlotDialog)
                return PostPlotOption.DoNothing;

            var dc = new PostPlotDialog(options, plottingSettings);
            var dlg = new PostPlotWindow
            {
                DataContext = dc,
                Owner = ApplicationContainer.MainWindow
            };
            if (dlg.ShowDialog() != true)
            {
                return PostPlotOption.DoNothing;
            }

            // If the window was accepted without any option being set, this is the enum's default
            // value.
            return dc._selectedOption;
        }
    }
}
