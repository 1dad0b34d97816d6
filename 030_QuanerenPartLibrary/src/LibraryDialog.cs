using Unity;
using Quaneren.Common.UI;
using Quaneren.Presentation.Core;
using Quaneren.PartLibrary.Composition;

namespace Quaneren.PartLibrary
{
    /// <summary>
    /// A class which can be used for showing the library window and obtaining the library context.
    /// </summary>
    public static class LibraryDialog
    {
        /// <summary>
        /// Show the library window and return the context.
        /// </summary>
        public static LibraryWindowContext Show()
        {
            // Each call makes a new context and window; the registrations below replace the ones
            // from any earlier call under the same names.
            var context = new LibraryWindowContext();
            var window = new LibraryWindow {DataContext = context};

            // Window state has to be applied before Show so the window opens with its saved size
            // and position.
            window.SetupWindow(AppSettings.Default);

            // The named registrations let other code resolve this window and context through the
            // container while the window is open.
            ((IUnityContainer)ApplicationContainer.Default).RegisterInstance(typeof(LibraryWindow), "PartLibraryWindow", window, new Unity.Lifetime.ContainerControlledLifetimeManager());
            ((IUnityContainer)ApplicationContainer.Default).RegisterInstance(typeof(LibraryWindowContext), "PartLibraryContext", context, new Unity.Lifetime.ContainerControlledLifetimeManager());
            ApplicationContainer.Default.RegisterCurrentWindow(window);

            // Returns at once without waiting for the window to close; the caller gets a context
            // that is still live.
            window.Show();
            return context;
        }


        /// <summary>
        /// Show the library window as a dialog and return the dialog result.
        /// </summary>
        public static bool ShowDialog()
        {
            var context = new LibraryWindowContext();
            var window = new LibraryWindow {DataContext = context};

            window.SetupWindow(AppSettings.Default);

            ((IUnityContainer)ApplicationContainer.Default).RegisterInstance(typeof(LibraryWindow), "PartLibraryWindow", window, new Unity.Lifetime.ContainerControlledLifetimeManager());
            ((IUnityContainer)ApplicationContainer.Default).RegisterInstance(typeof(LibraryWindowContext), "PartLibraryContext", context, new Unity.Lifetime.ContainerControlledLifetimeManager());
            ApplicationContainer.Default.RegisterCurrentWindow(window);

            // A null dialog result, which happens when the window closes without setting one, is
            // treated as false.
            return window.ShowDialog() ?? false;
        }
    }
}
