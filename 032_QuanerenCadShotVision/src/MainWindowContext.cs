/*
 * View model for the main window, which hosts screens through ScreenHost. Its constructor reads
 * the window title from the assembly's AssemblyTitleAttribute, shows the HomeScreen, and then
 * creates the status-bar context, which subscribes to the screen-change events exposed through
 * IEditorScreenHost.
 */
using System;
using System.Windows;
using Quaneren.Common.UI.About;
using Quaneren.Common.UI.WizardFramework;
using Quaneren.Common.UI.WizardFramework.Navigation;
using Quaneren.CadShotVision.Composition;
using Quaneren.CadShotVision.Presentation;
using Quaneren.CadShotVision.Screens;

namespace Quaneren.CadShotVision
{
    public class MainWindowContext : ScreenHost, IEditorScreenHost
    {
        #region Fields
        
        /// <summary>
        /// Created once, on the first read of NavigationView, and bound to this context.
        /// </summary>
        private object _navigationView;

        #endregion

        public MainWindowContext()
            : base((Window)ApplicationContainer.MainWindow)
        {
            var assembly = System.Reflection.Assembly.GetExecutingAssembly();
            Title = About.GetAttribute<System.Reflection.AssemblyTitleAttribute>(assembly).Title;

            // Set before StatusBarContext is created, so the status bar attaches to the home
            // screen's editor if it has one.
            SetCurrentScreen(new HomeScreen(), false, true);

            StatusBarContext = new MainWindowStatusBarContext(this);
        }

        public string Title { get; }

        public MainWindowStatusBarContext StatusBarContext { get; }

        public override object NavigationView => _navigationView ?? (_navigationView = new NavigationControls
        {
            DataContext = this
        });

        /// <summary>
        /// Null whenever the current screen is not an IEditorScreen.
        /// </summary>
        public ICadShotEditor Editor => (CurrentScreen as IEditorScreen)?.Editor;
    

        /// <summary>
        /// Persists the application settings when the context is cleaned up.
        /// </summary>
        public override void Cleanup()
        {
            CadShotVision.Settings.Settings.Default.Save();
        }

        /// <summary>
        /// Explicit interface events that forward to ScreenHost's events, so subscribers using the
        /// interface are attached to the base events.
        /// </summary>
        event EventHandler IEditorScreenHost.CurrentScreenChanging
        {
            add { base.CurrentScreenChanging += value; }
            remove { base.CurrentScreenChanging -= value; }
        }

        event EventHandler IEditorScreenHost.CurrentScreenChanged
        {
            add { base.CurrentScreenChanged += value; }
            remove { base.CurrentScreenChanged -= value; }
        }
    }
}
