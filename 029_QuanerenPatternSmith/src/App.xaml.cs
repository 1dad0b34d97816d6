/*
 * Application entry point for the desktop pattern tool: the constructor wires global services and
 * settings, OnStartup runs permission, hardware and memory checks, starts background cleanup and
 * data-collection uploads and then shows the main window, and OnExit undoes the subscriptions and
 * background work that startup began. A process-wide unhandled-exception handler logs the
 * innermost exception together with a snapshot of whichever window was current (project, nest,
 * material, pattern-editor and undo/redo state). It then offers relaunch with recovery, optionally
 * builds a diagnostics file and always kills the process. Boot progress is traced through the
 * debugger output stream, or through message boxes when verbose mode is on.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;

using ActiproSoftware.Windows.Themes;

using Quaneren;
using Quaneren.Common.UI;
using Quaneren.Common.UI.Actipro;
using Quaneren.Common.UI.Security;
using Quaneren.Common.UI.Updates;
using Quaneren.Core;
using Quaneren.Core.Debugging;
using Quaneren.Core.Entities;
using Quaneren.Core.Logging;
using Quaneren.Core.Nesting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.AutoSave;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Documents;
using Quaneren.Presentation.Core.Help;
using Quaneren.Presentation.Core.MarkupExtensions;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Themes;
using Quaneren.Presentation.Core.Tools;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Project.Properties;
using Quaneren.PatternSmith.CallabexDiscovery;
using Quaneren.PatternSmith.Composition;
using Quaneren.PatternSmith.Crashing;
using Quaneren.PatternSmith.DataCollection;
using Quaneren.PatternSmith.Help;
using Quaneren.PatternSmith.PatternEditing;
using Quaneren.PatternSmith.Plotting;
using Quaneren.PatternSmith.ProjectEditing;
using Quaneren.PatternSmith.ProjectEditing.Nesting;
using Quaneren.PatternSmith.Security;
using Quaneren.Security;

using GalaSoft.MvvmLight.Threading;

using SharpDX;
using SharpDX.Direct2D1;

using Unity;

using Logger = Quaneren.Core.Logging.Logger;
using Path = System.IO.Path;

namespace Quaneren.PatternSmith;

public partial class App : Application, IApp, IUniformThemeApp
{
	/// <summary>
	/// Minimum RAM in gigabytes, used both for the memory probe at startup and as the figure shown
	/// in the warning when the probe fails.
	/// </summary>
	private const Int32 MinimumSupportedRamGb = 12;

	/// <summary>
	/// Native call that writes a string to the attached debugger's output, used for the "BOOT:"
	/// trace markers before the logger and UI are ready.
	/// </summary>
	[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
	public static extern void OutputDebugString(string message);

	/// <summary>
	/// Sets up process-wide services in a fixed order; each step is preceded by a debug trace so a
	/// hang or crash during boot can be pinned to the last marker seen.
	/// </summary>
	public App()
	{
		OutputDebugString("BOOT: Starting App Constructor\n");

		// Registered first so that failures in any of the later initialization steps reach the
		// crash handler instead of ending the process unlogged.
		AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

		OutputDebugString("BOOT: Initialize Logger\n");
		// Log path is set before anything else can log, so early exceptions land in the
		// application's default exceptions file.
		Logger.DefaultFileName = ApplicationContainer.ExceptionsFile;

		OutputDebugString("BOOT: Initialize Component\n");
		InitializeComponent();

		OutputDebugString("BOOT: Initialize Default UI Settings Values\n");
		UiSettingsDataProvider.DefaultWindowSize = new Size( 1680, 1050 );

		OutputDebugString("BOOT: Initialize Locale\n");
		AppUtilities.InitializeLocale( AppSettings.Default );

		OutputDebugString("BOOT: Actipro Custom Strings & Backstage Setup\n");
		ActiproCustomStrings.Initialize();
		ActiproBackstage.AdjustTabWidth( null );

		OutputDebugString("BOOT: DispatcherHelper.Initialize\n");
		// Captures the dispatcher of the thread running the constructor, which is the UI thread,
		// so later code can marshal work back onto it.
		DispatcherHelper.Initialize();

		OutputDebugString("BOOT: Initialize AutoSave\n");
		AutoSave.InitializeAutoSave( AppSettings.Default );

		OutputDebugString("BOOT: Setting up UniformThemeManager and BindImageExtension\n");
		UniformThemeManager.SetCurrentApp( this );
		// Three pack-URI resource folders are registered in order as search locations for image
		// bindings: shared icons, shared layouts, then this application's own resources.
		BindImageExtension.HintPaths.Add( "pack://application:,,,/Quaneren.Presentation.Core;component/Resources/Icons/" );
		BindImageExtension.HintPaths.Add( "pack://application:,,,/Quaneren.Presentation.Core;component/Resources/Layouts/" );
		BindImageExtension.HintPaths.Add( "pack://application:,,,/PatternSmith;component/Resources/" );

		OutputDebugString("BOOT: Initialize ResourceManagerHelper\n");
		ResourceManagerHelper.Initialize( "Quaneren", "PatternSmith", "Plugin" );

		OutputDebugString("BOOT: Initialize ToolTipHelper\n");
		ToolTipHelper.Initialize();
		ToolTipHelper.Default.InitialShowDelay = AppSettings.Default.ToolTipInitialShowDelay;

		OutputDebugString("BOOT: Initialize WebHelpManager\n");
		WebHelpManager.Initialize( "https://help.example/docs/patternsmith-11/", "PatternSmith" );

		OutputDebugString("BOOT: Setting Nest Defaults\n");
		// Nest defaults come from the nest child section of the persisted project settings, so new
		// nests start from the user's saved values.
		Nest.Defaults = AppSettings.Default.ProjectSettings.GetChildSettings<NestSettings>();

		OutputDebugString("BOOT: Exiting App Constructor\n");
	}

	/// <summary>
	/// Tears down what OnStartup set up: the system-theme listener, the data-collection settings
	/// subscription and the plotting-info background task, then the base exit logic, then the
	/// update manager.
	/// </summary>
	protected override void OnExit( ExitEventArgs e )
	{
		// In verbose mode the exit code is shown in a message box; otherwise it only goes to the
		// debugger output.
		if( Logger.VerboseMode )
		{
			ShowVerboseBootMessage($"Exiting Application with Error Code: {e.ApplicationExitCode}");
		}
		else
		{
			OutputDebugString( $"BOOT: App.OnExit({e.ApplicationExitCode})\n" );
		}

		UniformThemeManager.RegisterForSystemThemeChangedEvent( false );

		// Mirrors the subscription made in OnStartup so the handler is not left attached to the
		// long-lived settings object.
		AppSettings.Default.DataCollectionSettings.DataCollectionSettingsChanged -= UserPlottingInfo.DataCollectionSettings_SettingsChanged;

		UserPlottingInfo.ShutdownBackgroundTask();

		base.OnExit( e );
		UpdateManager.ShutdownUpdateManager();
	}

	/// <summary>
	/// A project saved on disk gets its own crash log in the internal logs folder, named after the
	/// project file plus ".txt", so "Shirt.proj" logs to "Shirt.proj.txt"; an unsaved project,
	/// whose file does not exist, falls back to the shared exceptions file.
	/// </summary>
	public static string GetExceptionsFile( ProjectDocument document )
	{
		if( !File.Exists( document.FileName ) )
		{
			return ApplicationContainer.ExceptionsFile;
		}

		FileInfo fileInfo = new FileInfo( document.FileName );
		string exceptionFile = Path.Combine( ApplicationContainer.InternalLogsPath, $"{fileInfo.Name}.txt" );

		return exceptionFile;
	}

	/// <summary>
	/// Picks the per-project log only when the active document is a project document; any other
	/// active document, or none, uses the shared exceptions file.
	/// </summary>
	private static string GetExceptionsFile( MainWindowContext context )
	{
		if( context.DocumentManager.ActiveDocument is ProjectDocument document )
		{
			return GetExceptionsFile( document );
		}
		else
		{
			return ApplicationContainer.ExceptionsFile;
		}
	}


	/// <summary>
	/// Appends project context to a crash log: file path, current nest and current material, each
	/// shown as "[index]: name" and indented four spaces, followed by the project's undo and redo
	/// stacks.
	/// </summary>
	public static void InjectProjectDocumentExceptionDetails( StreamWriter writer, ProjectDocument document )
	{
		writer.WriteLine( " Project File:" );
		writer.WriteLine( $"{AppUtilities.GetSpaces( 4 )}{document.FileName}" );

		writer.WriteLine( " Current Nest:" );
		// The nest index is written as the current nest number minus one, so nest number 3 appears
		// as "[2]".
		writer.WriteLine( $"{AppUtilities.GetSpaces( 4 )}[{document.Project.CurrentNestNumber - 1}]: {document.CurrentNestName}" );

		writer.WriteLine( " Current Material:" );
		writer.WriteLine( $"{AppUtilities.GetSpaces( 4 )}[{document.Project.Materials.Templates.IndexOf( document.Project.CurrentMaterialTemplate )}]: {document.Project.CurrentMaterialName}" );

		AppUtilities.WriteUndoRedoStack( writer, "Undo Stack (LIFO):", document.UndoRedoManager.UndoOperations.ToList() );
		AppUtilities.WriteUndoRedoStack( writer, "Redo Stack (LIFO):", document.UndoRedoManager.RedoOperations.ToList() );
	}

	/// <summary>
	/// Log callback for main-window crashes; it writes nothing unless the active document is a
	/// project document.
	/// </summary>
	private static void CollectMainWindowState( StreamWriter writer, MainWindowContext context )
	{
		if( context.DocumentManager.ActiveDocument is not ProjectDocument document )
		{
			return;
		}

		InjectProjectDocumentExceptionDetails( writer, document );
	}

	/// <summary>
	/// True only when at least one open project document has never been persisted; with no project
	/// documents open the result is false.
	/// </summary>
	private static bool HasUnPersistedProjectDocuments( MainWindowContext context )
	{
		var docs = context.DocumentManager.Documents.OfType<ProjectDocument>().ToList();
		if( docs.Count > 0 )
		{
			//only allow save when there are unsaved project documents
			return docs.Any( d => d.Project.PersistenceState == Project.SavedState.NotPersisted );
		}

		return false;
	}

	/// <summary>
	/// Shows the crash dialog and returns whether the user asked to relaunch. The crash text varies
	/// with whether data collection is on, and the relaunch text includes recovery when unsaved
	/// projects exist or the crash came from the pattern editor. The data-collection opt-in is
	/// offered only while collection is off, and an opt-in is saved to settings immediately.
	/// </summary>
	private static Boolean ShowRecoveryOptions( String fileName, MainWindowContext context, Boolean crashedInEditor, out Boolean createDiagnosticFile )
	{
		String exception = AppSettings.Default.DataCollectionSettings.EnableDataCollection
			? String.Format( Quaneren.Presentation.Core.Properties.Resources.AppCrashMessageDataCollectionOn, ApplicationContainer.ApplicationNameNoVersion )
			: String.Format( Quaneren.Presentation.Core.Properties.Resources.AppCrashMessage, ApplicationContainer.ApplicationNameNoVersion );

		String options = HasUnPersistedProjectDocuments( context ) || crashedInEditor
			? String.Format( Quaneren.Presentation.Core.Properties.Resources.RelaunchOptionsWithRecovery, ApplicationContainer.ApplicationNameNoVersion )
			: String.Format( Quaneren.Presentation.Core.Properties.Resources.RelaunchOptions, ApplicationContainer.ApplicationNameNoVersion );

		Boolean showMessageAgain = UniformCrashingMessageBox.Show( fileName, exception, options, !AppSettings.Default.DataCollectionSettings.EnableDataCollection, out createDiagnosticFile, out Boolean enableDataCollection );
		Boolean rebootRequested = showMessageAgain;

		if( enableDataCollection )
		{
			AppSettings.Default.DataCollectionSettings.EnableDataCollection = true;
			AppSettings.Default.Save();
		}

		return rebootRequested;
	}

	/// <summary>
	/// Main-window crash path: log with project state, offer relaunch, and on relaunch start a new
	/// process and write recovery data for the open documents with no editor context.
	/// </summary>
	private static void OnMainWindowUnhandledException( Exception exception, MainWindowContext context )
	{
		String exceptionsFile = GetExceptionsFile( context );
		Logger.LogException<MainWindowContext>( exceptionsFile, exception, CollectMainWindowState, context );

		Boolean createDiagnosticFile;

		if( ShowRecoveryOptions( exceptionsFile, context, false, out createDiagnosticFile ) )
		{
			ProcessLauncher.Open( null, false );
			ProjectRecover.CreateRecovery( context, null );
		}

		// A diagnostics file is built if the user asked for one in the dialog or if crash reports
		// are set to be sent automatically.
		if( createDiagnosticFile || AppSettings.Default.DataCollectionSettings.SendCrashReports )
		{
			CreateDiagnosticsFile( createDiagnosticFile, AppSettings.Default.DataCollectionSettings.SendCrashReports );
		}
	}

	/// <summary>
	/// Minimizes the current window and hides it from the taskbar, then starts diagnostics
	/// creation, for the user, for uploading, or both.
	/// </summary>
	private static void CreateDiagnosticsFile( Boolean createFileForUser, Boolean createFileForUploading )
	{
		ApplicationContainer.Default.CurrentWindow.WindowState = System.Windows.WindowState.Minimized;
		ApplicationContainer.Default.CurrentWindow.ShowInTaskbar = false;

		PatternSmithDiagnostics diagnostics = new PatternSmithDiagnostics();
		diagnostics.BeginDiagnosticFileCreation( true, createFileForUser, createFileForUploading, null, null );
	}

	/// <summary>
	/// Appends one pattern's identity to a crash log under the given source label, or a "was null"
	/// line, closing with a separator; a blank or whitespace pattern name is replaced by the
	/// empty-name label.
	/// </summary>
	public static void InjectPatternExceptionDetails( StreamWriter writer, String source, Pattern pattern )
	{
		writer.WriteLine( " Pattern Source:" );
		writer.WriteLine( "    {0}", source );

		if( null != pattern )
		{
			writer.WriteLine( " Pattern Name:" );
			writer.WriteLine( "    {0}", String.IsNullOrWhiteSpace( pattern.Name ) ? Quaneren.Presentation.Core.Properties.Resources.EmptyNameLabel : pattern.Name );

			writer.WriteLine( " Pattern ID:" );
			writer.WriteLine( "    {0}", pattern.Id );

			writer.WriteLine( " Persistent Pattern ID:" );
			writer.WriteLine( "    {0}", pattern.PersistentId );

			writer.WriteLine( " Entity Count:" );
			writer.WriteLine( "    {0}", pattern.Entities.Count );
		}
		else
		{
			writer.WriteLine( " Pattern was null" );
		}

		writer.WriteLine( " ─────────────────────────────────────────────" );
	}

	/// <summary>
	/// Writes a header framed by separator lines above and below, marking the start of a section in
	/// the log.
	/// </summary>
	private static void WriteSubSection( StreamWriter writer, String header )
	{
		writer.WriteLine( " ─────────────────────────────────────────────" );
		writer.WriteLine( " {0}", header );
		writer.WriteLine( " ─────────────────────────────────────────────" );
	}

	/// <summary>
	/// Records the pattern editor's interaction state: state type, modifier flags, spatial grid
	/// count and depth, assistant mode, snapping mode ("Disabled" when no mode is set), editing
	/// tool, and whether the canvas render target and the shared Direct2D and DirectWrite factories
	/// are already disposed.
	/// </summary>
	private static void WritePatternEditorState( StreamWriter writer, EditorWindowContext context )
	{
		writer.WriteLine( " Current State:" );
		writer.WriteLine( "    " + context.PatternEditor.CurrentState.GetType().Name );

		writer.WriteLine( " Current Modifiers:" );
		writer.WriteLine( $"    {context.PatternEditor.CurrentModifierFlags}" );

		writer.WriteLine( " Spatial Grid:" );
		writer.WriteLine( $"    Count: {context.PatternEditor.SelectionAssistant.SpatialGrid.AllGrids.Count()}" );
		writer.WriteLine( $"    Maximum Depth: {context.PatternEditor.SelectionAssistant.SpatialGrid.MaximumDepth}" );

		writer.WriteLine( " Selection Assistant Mode:" );
		writer.WriteLine( $"    {context.PatternEditor.SelectionAssistant.AssistantMode}" );

		writer.WriteLine( " Snapping Mode:" );
		writer.WriteLine( "    " + (context.PatternEditor.SnapController.Mode?.GetType().Name ?? "Disabled") );

		writer.WriteLine( " Canvas Render Target:" );
		// Cast to the SharpDX disposable base type so the log can show whether the graphics
		// objects were already released when the crash happened.
		writer.WriteLine( $"    Disposed: {((DisposeBase)context.PatternEditor.Canvas.RenderTarget).IsDisposed}" );

		writer.WriteLine( " Canvas Factory:" );
		writer.WriteLine( $"    Disposed: {((DisposeBase)ResourceManager.Direct2DFactory).IsDisposed}" );

		writer.WriteLine( " Canvas Direct Write Factory:" );
		writer.WriteLine( $"    Disposed: {((DisposeBase)ResourceManager.DirectWriteFactory).IsDisposed}" );

		writer.WriteLine( " Editing Tool:" );
		writer.WriteLine( "    " + context.EditingToolType.Name );

		writer.WriteLine( " ─────────────────────────────────────────────" );
	}

	/// <summary>
	/// Log callback for editor crashes: main-window project details first, then a Pattern Editor
	/// section with editor state, the original and editable patterns, and the editor's own undo and
	/// redo stacks, separate from the project's stacks.
	/// </summary>
	private static void CollectEditorWindowState( StreamWriter writer, (MainWindowContext mainWindowContext, EditorWindowContext editorWindowContext) contextPair )
	{
		CollectMainWindowState( writer, contextPair.mainWindowContext );
		WriteSubSection( writer, "Pattern Editor" );
		WritePatternEditorState( writer, contextPair.editorWindowContext );
		InjectPatternExceptionDetails( writer, "Original", contextPair.editorWindowContext.OriginalPattern );
		InjectPatternExceptionDetails( writer, "Editable", contextPair.editorWindowContext.EditablePattern );

		AppUtilities.WriteUndoRedoStack( writer, "Undo Stack:", contextPair.editorWindowContext.PatternEditor.UndoRedoManager.UndoOperations.ToList() );
		AppUtilities.WriteUndoRedoStack( writer, "Redo Stack:", contextPair.editorWindowContext.PatternEditor.UndoRedoManager.RedoOperations.ToList() );
	}

	/// <summary>
	/// Editor crash path: the log goes to the main window's project log, and crashedInEditor is
	/// passed as true so the dialog always offers recovery; recovery receives both contexts so the
	/// editor's work can be included.
	/// </summary>
	private static void OnEditorWindowUnhandledException( Exception exception, (MainWindowContext mainWindowContext, EditorWindowContext editorWindowContext) contextPair )
	{
		String exceptionsFile = GetExceptionsFile( contextPair.mainWindowContext );
		Logger.LogException( exceptionsFile, exception, CollectEditorWindowState, contextPair );

		Boolean createDiagnosticFile;

		if( ShowRecoveryOptions( exceptionsFile, contextPair.mainWindowContext, true, out createDiagnosticFile ) )
		{
			ProcessLauncher.Open( null, false );
			ProjectRecover.CreateRecovery( contextPair.mainWindowContext, contextPair.editorWindowContext );
		}

		if( createDiagnosticFile || AppSettings.Default.DataCollectionSettings.SendCrashReports )
		{
			CreateDiagnosticsFile( createDiagnosticFile, AppSettings.Default.DataCollectionSettings.SendCrashReports );
		}
	}

	//Handling this event with events causes the Compiler to allow the handling to continue to MainWindow or exit
	//App.OnStartup, in this is not what we are doing as un-releasable comobject references can exist after we
	//have closed all of our documents, border managers etc, so when the Common Language Runtime (CLR) shuts down
	//it leaves the orphan references in place that are not released and hence have to manually nuke the process.
	//This is seriously screwed up, but has been fustrating for over a year and the only way to stop is to
	//force process destruction.
	private static void CurrentDomain_UnhandledException( Object sender, UnhandledExceptionEventArgs e )
	{
		// Handling and logging use the innermost exception of the chain rather than the outer
		// wrapper.
		Exception firstEx = Logger.GetInnerMostException( (Exception)e.ExceptionObject );

		//make sure the client is disconnected from the server properly
		try
		{
			// The material library pipe client is disconnected first, and any failure there is
			// swallowed so it cannot stop the crash handling below.
			ApplicationContainer.Default.Resolve<NamedPipeClientContext>( ApplicationContainer.MaterialLibraryClientContext )?.DisconnectFromServer();
		}
		catch( Exception )
		{
			//ignore
		}

		var win = ApplicationContainer.Default.CurrentWindow;
		// Crash handling depends on the current window: the main window logs project state, an
		// editor window pairs its context with the main window's context, and any other window
		// only logs the exception to the shared exceptions file.
		switch( win )
		{
			case MainWindow mainWindow:
				if( firstEx is COMException )
				{
					Console.WriteLine( "System.Runtime.InteropServices.COMException " + firstEx.Message );
				}

				OnMainWindowUnhandledException( firstEx, (MainWindowContext)win.DataContext );
				break;
			case EditorWindow editorWindow:

				// The main window is read with a null-conditional, so when it is not available the
				// pair carries a null main-window context.
				MainWindowContext context = (MainWindowContext)ApplicationContainer.MainWindow?.DataContext;
				(MainWindowContext, EditorWindowContext) contextPair = new ( context, (EditorWindowContext)win.DataContext );

				OnEditorWindowUnhandledException( firstEx, contextPair );
				break;
			default:
				Logger.LogException( firstEx, ApplicationContainer.ExceptionsFile );
				break;
		}

		// Reached on every path, so the process always ends here once logging and the dialogs have
		// finished.
		Process.GetCurrentProcess().Kill();
	}

	/// <summary>
	/// Throws when the access check fails; inside OnStartup that exception leads to logging and
	/// shutdown.
	/// </summary>
	private static void CheckWindowsAccessRights()
	{
		if( !Rights.Management.ValidWindowsAccessRights() )
		{
			throw new InvalidProgramException();
		}
	}

	/// <summary>
	/// Deletes .txt logs in the internal logs folder whose last write is at least the retention age
	/// old; with a retention of 30 days, a file last written 31 days ago is deleted and one written
	/// 29 days ago is kept. A failure on one file shows an error and the loop continues with the
	/// next.
	/// </summary>
	private static void CleanupLogs()
	{
		foreach( var file in Directory.GetFiles( ApplicationContainer.InternalLogsPath, "*.txt" ) )
		{
			try
			{
				FileInfo fi = new FileInfo( file );
				if( (DateTime.Now - fi.LastWriteTime).TotalDays < ApplicationContainer.MaximumDaysToKeepLogs )
				{
					continue;
				}

				fi.Delete();
			}
			catch( System.Exception exc )
			{
				UniformMessageBox.ShowError( String.Format( Quaneren.Presentation.Core.Properties.Resources.LogCleanupFailure, file, exc.Message ) );
			}
		}
	}

	private static void CleanupFiles()
	{
		CleanupLogs();
		ProjectorDebugTools.CleanupArchiveFolders( Quaneren.Plotting.Constants.PlottingCommonApplicationDataPath );
	}

	private void ShowVerboseBootMessage( string message )
	{
		if( Logger.VerboseMode )
		{
			MessageBox.Show( message, ApplicationContainer.ApplicationNameNoVersion, MessageBoxButton.OK, MessageBoxImage.Information );
		}
	}

	/// <summary>
	/// Boot sequence. Verbose mode is decided from the command line first so every later step can
	/// report itself. Actipro themes are configured before the base startup and the persisted theme
	/// is applied after it. Any exception inside the try block is logged, the process launcher is
	/// closed and the application shuts down without showing a window.
	/// </summary>
	protected override void OnStartup( StartupEventArgs e )
	{
		bool hasAdequateMemorySize;

		// Determine if stack verbose boot messages should be shown.
		foreach( var args in e.Args )
		{
			// Case-insensitive prefix match; the first argument that matches turns verbose mode on
			// and the scan stops.
			if( args.StartsWith( ProcessLauncher.VerboseArgument, StringComparison.OrdinalIgnoreCase ) )
			{
				Logger.VerboseMode = true;
				break;
			}
		}

		ShowVerboseBootMessage( "Configuring Actipro theme definitions" );
		UniformThemeManager.ConfigureActiproThemes();

		ShowVerboseBootMessage( "Invoking base start up" );
		base.OnStartup( e );

		try
		{
			ShowVerboseBootMessage( "Applying Persisted Theme" );
			UniformThemeManager.ApplyPersistedTheme();
			UniformThemeManager.RegisterForSystemThemeChangedEvent( true );

			ShowVerboseBootMessage( "Checking Windows Access Rights" );
			CheckWindowsAccessRights();

			ShowVerboseBootMessage( "Checking Rendering Hardware" );
			AppUtilities.CheckRenderingHardware( ApplicationContainer.ApplicationNameNoVersion );

			ShowVerboseBootMessage( "Checking Memory Capacity" );
			// Checked here but acted on only after the main window is visible; the variable is
			// always assigned when that code is reached, because a failure before this point
			// returns from the catch.
			hasAdequateMemorySize = GraphicsProbe.GraphicsProbe.HasAdequateMemoryHardware(MinimumSupportedRamGb);

			ShowVerboseBootMessage( $"Deleting Debug Files and Logs Over {ApplicationContainer.MaximumDaysToKeepLogs} Days Old" );
			// Log and archive cleanup runs as a background task that is not awaited, so startup
			// does not wait on disk work.
			Task.Factory.StartNew( CleanupFiles );

			ShowVerboseBootMessage( "Loading Unlock Without Internet Subscription Validation" );
			Rights.Management.GetUnlock();

			ShowVerboseBootMessage( "Loading tools, plotting options, sorting options, & tool priority." );
			// Each source is resolved from the container and loaded once now, so tools, plotting
			// and sorting options and the priority list are loaded before the main window opens.
			var toolCollectionSource = ApplicationContainer.Default.Resolve<IToolCollectionSource>();
			toolCollectionSource.GetToolCollection();

			var plottingOptionsSource = ApplicationContainer.Default.Resolve<IPlottingOptionsSource>();
			plottingOptionsSource.GetOptions();

			var sortingOptionsSource = ApplicationContainer.Default.Resolve<ISortingOptionsSource>();
			sortingOptionsSource.GetOptions();

			var priorityListSource = ApplicationContainer.Default.Resolve<IPriorityListSource>();
			priorityListSource.GetPriorityList();

			// Unsubscribed again in OnExit.
			AppSettings.Default.DataCollectionSettings.DataCollectionSettingsChanged += UserPlottingInfo.DataCollectionSettings_SettingsChanged;

			if( AppSettings.Default.DataCollectionSettings.SendCrashReports )
			{
				ShowVerboseBootMessage( "Starting process to upload diagnostic files to Data Collection server" );
				// Upload tasks are not awaited; each runs only when its own data-collection
				// setting is on.
				Task.Factory.StartNew( () => { UploadDiagnosticFiles( false ); } );
			}

			if( AppSettings.Default.DataCollectionSettings.SendFaultReports )
			{
				ShowVerboseBootMessage( "Starting process to upload fault reports to Data Collection server" );
				Task.Factory.StartNew( () => UserPlottingInfo.UploadEStopInfo( false ) );
			}

			if( AppSettings.Default.DataCollectionSettings.EnableDataCollection )
			{
				if( UserPlottingInfo.HasSoftwareInfoChanged() )
				{
					ShowVerboseBootMessage( "Starting process to send updated software info to Data Collection server" );
					Task.Factory.StartNew( UserPlottingInfo.SendSoftwareInfoToDataCollection );
				}

				if( UserPlottingInfo.ShouldUploadClientSnapshot() )
				{
					ShowVerboseBootMessage( "Starting process to upload a client snapshot to Data Collection server" );
					Task.Factory.StartNew( UserPlottingInfo.UploadClientSnapshot );
				}
			}

			// The periodic data-collection timer starts only when the unlock status is Unlocked
			// and data collection is enabled; with collection disabled, old files in the uploads
			// folder are deleted instead.
			var licenseValidated = Rights.Management.GetUnlockStatus() == PermissionStatus.Unlocked;

			if( licenseValidated && AppSettings.Default.DataCollectionSettings.EnableDataCollection )
			{
				ShowVerboseBootMessage( "Starting process to periodically upload plot job summaries and/or query Data Collection server" );
				UserPlottingInfo.StartDataCollectionTimer();
			}

			if( !AppSettings.Default.DataCollectionSettings.EnableDataCollection )
			{
				ShowVerboseBootMessage( "Starting process to delete old files in the Uploads folder." );
				Task.Factory.StartNew( UserPlottingInfo.DeleteOldDataCollectionFiles );
			}

			ShowVerboseBootMessage("Starting Projection System");
			CallabexDiscoveryUtilities.StartupConnectedProjectors();
		}
		catch( Exception exc )
		{
			Logger.LogException( exc );
			ProcessLauncher.Close();
			Current.Shutdown();

			return;
		}

		ShowVerboseBootMessage( "Setting Up Main Window" );

		// The window is assigned before setup so that the same instance is shown and then
		// registered as the current window for later lookups such as the crash handler.
		MainWindow = ApplicationContainer.MainWindow;
		AppUtilities.SetupWindow( MainWindow, AppSettings.Default );
		if( MainWindow != null )
		{
			ShowVerboseBootMessage( "About to Show the Main Window" );
			MainWindow?.Show();
			ApplicationContainer.Default.RegisterCurrentWindow( MainWindow );

			if( !hasAdequateMemorySize && AppSettings.Default.ShowMemoryWarningDialog )
			{
				var message = String.Format( Quaneren.Common.UI.Properties.Resources.MemoryRequirementsNotMet, ApplicationContainer.ApplicationNameNoVersion, MinimumSupportedRamGb );
				UniformMessageBox.ShowWarning( MainWindow, message, out bool dontWarnAgain, MessageBoxButton.OK );
				// The setting is the inverse of the checkbox, so ticking "don't warn again" turns
				// the warning off for later launches.
				AppSettings.Default.ShowMemoryWarningDialog = !dontWarnAgain;
			}
		}
	}

	/// <summary>
	/// Walks the uploads folder for files matching the diagnostics name pattern. Outside test mode,
	/// a file created more than 60 days ago is deleted without uploading; every other file is
	/// uploaded and deleted. An error on one file is logged and the loop moves on, and an error
	/// enumerating the folder is logged once. A missing folder means nothing to do.
	/// </summary>
	public static void UploadDiagnosticFiles( Boolean testMode = false )
	{
		String path = Constants.QuanerenUploadsPath;
		if( !Directory.Exists( path ) )
		{
			return;
		}

		PatternSmithDiagnostics diagnostics = new PatternSmithDiagnostics();
		try
		{
			foreach( var filePath in Directory.EnumerateFiles( path, diagnostics.DiagnosticFileNameSearchPattern ) )
			{
				try
				{
					FileInfo fi = new FileInfo( filePath );
					if( DateTime.UtcNow - fi.CreationTime > TimeSpan.FromDays( 60 ) && !testMode )
					{
						File.Delete( filePath );
						continue;
					}

					DataCollectionUtilities.UploadAndDeleteDiagnosticFile( filePath, testMode );
				}
				catch( Exception exception )
				{
					Logger.LogException( exception );
				}
			}
		}
		catch( Exception exception )
		{
			Logger.LogException( exception );
		}
	}

	#region IApp Implementation

	/// <summary>
	/// Exposes the WPF main window through the application interface.
	/// </summary>
	Window IApp.MainWindow => MainWindow;

	#endregion

	#region IUniformThemeApp Implementation

	/// <summary>
	/// Theme settings are read from the application's default settings object.
	/// </summary>
	public IThemeSettings Settings
	{
		get => AppSettings.Default;
	}

	public string ThemeAssemblyName
	{
		// Assembly name used to locate this application's theme resources.
		get => "PatternSmith";
	}

	/// <summary>
	/// Hands the application's resource dictionary to the theme manager.
	/// </summary>
	ResourceDictionary IUniformThemeApp.Resources
	{
		get => Resources;
	}

	#endregion
}
