using System;
using System.IO;
using System.Windows;
using Quaneren.Common.UI.WizardFramework;
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Core.Logging;
using Quaneren.Presentation.Core.Data;
using Unity;
using Unity.Injection;
using Unity.Lifetime;

namespace Quaneren.CadShotVision.Composition
{
	public class ApplicationContainer : UnityContainer
	{
		public ApplicationContainer()
		{
			// The tool collection is read from the shared PatternSmith data path.
			this.RegisterType<IToolCollectionSource, ToolCollectionFileSource>(Singleton, new InjectionConstructor(Constants.QuanerenPatternSmithDataPath));
            this.RegisterType<IScreenHost, MainWindowContext>(Singleton);

			this.RegisterType<MainWindow>(Singleton);
		}

	    /// <summary>
	    /// Prefers the container declared as an application resource so that XAML and code share a
	    /// single container. Without an application it falls back to a new, separate container.
	    /// </summary>
	    private static ApplicationContainer GetDefaultContainer()
	    {
	        if (Application.Current == null)
	            return new ApplicationContainer();

	        return (Application.Current.TryFindResource("ApplicationContainer") as ApplicationContainer) ??
	               new ApplicationContainer();
	    }


        private static ApplicationContainer _default;
        /// <summary>
        /// The container is created lazily on first access and is not thread-safe; two threads
        /// racing here could build separate containers.
        /// </summary>
        public static ApplicationContainer Default { get { return _default ?? (_default = GetDefaultContainer()); } }

		/// <summary>
		/// A new manager is required for each registration, because a lifetime manager instance
		/// cannot be shared between types.
		/// </summary>
		public static ContainerControlledLifetimeManager Singleton { get { return new ContainerControlledLifetimeManager(); } }
        /// <summary>
        /// This name, despite its field name, is the folder name used under the shared application
        /// data path.
        /// </summary>
        public static readonly string ApplicationNameWithVersion = "CadShot3";
        private const string ApplicationNameNoVersion = "CadShot";
		public const string HelpFile = @"CadShot Help.pdf";
		public const string ReleaseNotes = @"CadShot {0}.{1} Release Notes.pdf";
		public const string CadShotEntryBaseName = "pattern";
		public const string CalibrationFolderName = "Calibration";
		public const string EngineFolderName = "Engine";
		public const string TempFolderName = "Temp";
	    public const string UpdatesFolderName = "Updates";

        /// <summary>
        /// Files that are locked or undeletable are skipped silently. Subfolders are left in place.
        /// </summary>
        public static void CleanTemporaryFiles()
        {
            string tempPath = TempPath;
            if (!string.Equals(Path.GetFileName(tempPath), TempFolderName, StringComparison.OrdinalIgnoreCase))
                return;

            foreach (string file in Directory.GetFiles(tempPath, "*.*"))
            {
                try
                {
                    File.Delete(file);
                }
# pragma warning disable S108 // Nested blocks of code should not be left empty
                catch
                {
                }
# pragma warning restore S108 // Nested blocks of code should not be left empty
            }
        }

        #region Paths

        /// <summary>
        /// Gets the application data path.
        /// </summary>
        /// <value>The application data path.</value>
        public static string ApplicationDataPath
        {
            get
            {
                string path = Path.Combine(Constants.QuanerenCommonApplicationDataPath, ApplicationNameWithVersion);
                // The folder is checked first so that the common case avoids the folder-creation
                // call.
                if (Directory.Exists(path))
                    return path;

                try
                {
                    CommonFolderAccess.CreateAppDataFolders(
                        Environment.SpecialFolder.CommonApplicationData,
                        "Quaneren",
                        ApplicationNameWithVersion,
                        "",
                        "");
                }
                catch (Exception)
                {
                    // If creation fails, this falls back to the parent Quaneren folder, or failing
                    // that to Public Documents. The expected subfolder name may therefore be
                    // missing.
                    path = Directory.Exists(Constants.QuanerenCommonApplicationDataPath)
                        ? Constants.QuanerenCommonApplicationDataPath
                        : Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
                }

                // On success this is the versioned folder that was just created.
                return path;
            }
        }

        /// <summary>
        /// Gets the application module path.
        /// </summary>
        /// <param name="module">The module.</param>
        /// <returns>System.String.</returns>
        private static string GetAppModulePath(string module)
        {
            try
            {
                string path = Path.Combine(ApplicationDataPath, module);
                if (!Directory.Exists(path))
                {
                    CommonFolderAccess.CreateAppDataFolders(
                        Environment.SpecialFolder.CommonApplicationData,
                        "Quaneren",
                        ApplicationNameWithVersion,
                        module,
                        "");
                }
                return path;
            }
            catch (Exception)
            {
                return ApplicationDataPath;
            }
        }

        /// <summary>
        /// Gets the logs path.
        /// </summary>
        /// <value>The logs path.</value>
        public static string LogsPath { get { return GetAppModulePath("Logs"); } }

        /// <summary>
        /// Gets the engine path.
        /// </summary>
        /// <value>The engine path.</value>
        public static string EnginePath { get { return GetAppModulePath(EngineFolderName); } }

        /// <summary>
        /// Gets the temporary path.
        /// </summary>
        /// <value>The temporary path.</value>
        public static string TempPath { get { return GetAppModulePath(TempFolderName); } }

        /// <summary>
		/// Gets the center file path.
		/// </summary>
		/// <value>The center file path.</value>
		public static string CenterFilePath { get { return Path.Combine(EnginePath, "center.xml"); } }

		/// <summary>
		/// Gets the temporary center file path.
		/// </summary>
		/// <value>The temporary center file path.</value>
		public static string TempCenterFilePath { get { return Path.Combine(EnginePath, "center-temp.xml"); } }

		/// <summary>
		/// Gets the pattern preview file path.
		/// </summary>
		/// <value>The cadshot preview file path.</value>
		public static string CadShotPreviewPath { get { return Path.Combine(EnginePath, "preview.png"); } }

		/// <summary>
		/// Gets the layered image path.
		/// </summary>
		/// <value>The layered image path.</value>
		public static string LayeredImagePath { get { return Path.Combine(TempPath, "layered.jpg"); } }

		#endregion

		#region File Paths

		/// <summary>
		/// Gets the logger history days to keep.
		/// </summary>
		/// <value>The logger history days to keep.</value>
		public static int MaximumDaysToKeepLogs { get { return 14; } }

		/// <summary>
		/// Gets the exceptions file name.
		/// </summary>
		/// <value>The exceptions file name.</value>
		public static string ExceptionsFile { get { return Path.Combine(LogsPath, "Exceptions.txt"); } }

		/// <summary>
		/// Gets the object tracking report file name.
		/// </summary>
		/// <value>The object tracking report file name.</value>
		public static string ObjectTrackingReportFile { get { return Path.Combine(LogsPath, "ObjectTrackingReport.txt"); } }

		/// <summary>
		/// Gets the CadShot common documents path.
		/// </summary>
		/// <value>The CadShot common documents path.</value>
		public static string CadShotCommonDocumentsPath { get { return Path.Combine(Constants.QuanerenCommonDocumentsPath, ApplicationNameNoVersion); } }
	    
		/// <summary>
		/// Gets the last used image path.
		/// </summary>
		/// <value>The last used image path.</value>
		public static string LastUsedImagePath
		{
			get { return Path.Combine(ApplicationDataPath, @"PreviousImage.jpg"); }
		}

        /// <summary>
        /// Returns the path of an image file used internally by the application to use as the background of the CadShot pattern editor.
        /// </summary>
        /// <value>The image path.</value>
        public static string OutputImagePath { get { return File.Exists(LayeredImagePath) ? LayeredImagePath : LastUsedImagePath; } }

        #endregion

        #region Helpers

        /// <summary>
		/// Gets the logger.
		/// </summary>
		/// <value>The logger.</value>
		public static LogHelper LogHelper { get { return new LogHelper(ExceptionsFile); } }

        /// <summary>
        /// Resolves the singleton MainWindow, creating it on first use.
        /// </summary>
        public static MainWindow MainWindow { get { return Default.Resolve<MainWindow>(); } }
        #endregion
    }
}
