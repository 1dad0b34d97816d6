/*
 * View model for the dialog that asks how many times to plot a file. The prompt shows only the
 * file's name, without its folder. The count is kept as text starting at "1"; it may be empty,
 * which turns CanAccept off. Focus requests are passed to the view through FocusRequested.
 */
using System;
using System.IO;
using GalaSoft.MvvmLight.CommandWpf;
using Quaneren.Core;
using Quaneren.Presentation.Core;
using Quaneren.PatternSmith.Properties;

namespace Quaneren.PatternSmith.Plotting.Quotas
{
    public class PlotQuotaContext : ObservableObject, IFocusable
    {
        readonly string _fileName;
        string _plotCount;

        public PlotQuotaContext(string fileName)
        {
            _fileName = Path.GetFileName(fileName);
            _plotCount = "1";
        }

        public string Prompt
        {
            get { return string.Format(Resources.PlotQuotaPrompt, _fileName); }
        }

        public bool CanAccept
        {
            get { return !string.IsNullOrEmpty(PlotCount); }
        }

        public string PlotCount
        {
            get => _plotCount;
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    _plotCount = "";

                    RaisePropertyChanged(() => CanAccept);
                    RaisePropertyChanged(() => PlotCount);
                    return;
                }

                int count;
                // Text that does not parse as an int is ignored and the previous value kept, so
                // typing "12a" after "12" leaves "12".
                if (!int.TryParse(value, out count))
                {
                    return;
                }

                _plotCount = value;

                RaisePropertyChanged(() => CanAccept);
            }
        }

        public int GetPlotCount()
        {
            // Any non-empty PlotCount has passed int.TryParse, so this throws only when the count
            // is empty, which is exactly when CanAccept is false.
            return int.Parse(PlotCount);
        }

        #region Implementation of IFocusable

        public event EventHandler FocusRequested;

        public void Focus()
        {
            FocusRequested?.Invoke(this, new EventArgs());
        }

        public void Focus(object state)
        {
            Focus();
        }
        #endregion
    }
}
