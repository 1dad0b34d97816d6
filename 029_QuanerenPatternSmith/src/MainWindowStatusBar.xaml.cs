using GalaSoft.MvvmLight.CommandWpf;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Quaneren.PatternSmith.Composition;
using Unity;

namespace Quaneren.PatternSmith
{
    public partial class MainWindowStatusBar
    {
        #region Constructors here
        /// <summary>
        /// Builds the status bar from its markup and binds it to the status bar context registered
        /// in the application container (not in the designer, which has no container).
        /// </summary>
        public MainWindowStatusBar()
        {
            InitializeComponent();

            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            DataContext = ApplicationContainer.Default.Resolve<MainWindowStatusBarContext>();
        }
        #endregion
    }
}
