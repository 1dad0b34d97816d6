using GalaSoft.MvvmLight.CommandWpf;
using System.Windows;
using System.Windows.Controls;

namespace Quaneren.PatternSmith
{
    public partial class MainWindowStatusBar
    {
        #region Constructors here
        /// <summary>
        /// Builds the status bar from its markup; the constructor adds no commands, bindings or
        /// handlers.
        /// </summary>
        public MainWindowStatusBar()
        {
            InitializeComponent();
        }
        #endregion
    }
}
