/*
 * Exposes debugging actions as RelayCommand properties for binding. The actions force a garbage
 * collection, capture memory between two static calls, and open dialogs filled with fixed sample
 * data: theme test, issues report, auto-nesting, order processing and product import results.
 * Another action queues a sample package operation, and one saves application settings. Each
 * command is built the first time its property is read and then cached. StartMemoryCapture has to
 * run before EndMemoryCapture because they share a static baseline.
 */
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Nesting;
using static Quaneren.Nesting.AutoNest;
using Quaneren.Nesting.Forge;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using Unity;
using Workflow.Composition;
using Workflow.IssueSystem;
using Workflow.Orders;
using Workflow.Orders.Issues;
using Workflow.Orders.Views;
using Workflow.ProductCreate.Import;
using Workflow.ProductPackaging;
using Workflow.ProductPackaging.Nesting;
using Workflow.ProductPackaging.Processing;

namespace Workflow.Debug
{
	/// <summary>
	/// Container class for debugging helpers.
	/// </summary>
	/// <remarks>
	/// These helpers may be used in any debug build.
	/// </remarks>
	[Obfuscation(Exclude = true)]
	public class WorkflowDebugTools : ObservableObject
	{
		/// <summary>
		/// Backing fields for the lazily created commands. Each one stays null until its property
		/// is first read.
		/// </summary>
		private RelayCommand _runGarbageCollectionCommand;
		private RelayCommand _showThemeTestWindowCommand;
		/// <summary>
		/// This is static so the static capture methods share one baseline across instances. It
		/// holds the total heap size read after a forced collection.
		/// </summary>
		private static long _startMemory;
		private RelayCommand _showOrderProcessingIssuesCommand;
		private RelayCommand _showForgeCommand;
		private RelayCommand _showNestPresetsCommand;
		private RelayCommand _showProcessingDialogCommand;
		private RelayCommand _showProductImportDialogCommand;
		private RelayCommand _addPackageOperationCommand;
		private RelayCommand _saveSettingsCommand;

		private void RunGarbageCollection()
		{
			// Collect queues finalizable objects, and WaitForPendingFinalizers blocks until their
			// finalizers have run, so the command returns only after both steps.
			GC.Collect();
			GC.WaitForPendingFinalizers();
		}

		/// <summary>
		/// The ?? assignment creates the command once, and later reads return the same instance.
		/// </summary>
		public RelayCommand RunGarbageCollectionCommand => _runGarbageCollectionCommand ??
												  ( _runGarbageCollectionCommand = new RelayCommand( RunGarbageCollection ) );

		private static void ShowThemeTestWindow()
		{
			Quaneren.Presentation.Core.ThemeEditor.Testing.ControlDialog.ShowDialog( null );
		}

		public RelayCommand ShowThemeTestWindowCommand => _showThemeTestWindowCommand ?? ( _showThemeTestWindowCommand = new RelayCommand( ShowThemeTestWindow ) );

		/// <summary>
		/// Passing true forces a collection before reading, so the baseline excludes objects that
		/// are already unreachable.
		/// </summary>
		public static void StartMemoryCapture() => _startMemory = GC.GetTotalMemory(true);

		/// <summary>
		/// Subtracts the baseline from the current forced-collection heap size. For example,
		/// 12,500,000 now minus 10,000,000 at start gives 2,500,000 bytes. Without a prior start,
		/// the baseline is zero.
		/// </summary>
		public static void EndMemoryCapture() => _ = GC.GetTotalMemory(true) - _startMemory;

		public RelayCommand ShowOrderProcessingIssuesCommand => _showOrderProcessingIssuesCommand ?? ( _showOrderProcessingIssuesCommand = new RelayCommand( ShowOrderProcessingIssues ) );

		private void ShowOrderProcessingIssues()
		{
			// The resolved main window context owns the issue collection and later receives the
			// resolved-issue call.
			var controller = ApplicationContainer.Default.Resolve<MainWindowContext>();

			var issues = new IssueCollection( controller );

			// Adds a single PatternMissingIssue so the report has one entry.
			issues.Add( new PatternMissingIssue( "3", "", "mat", "Default", Guid.Empty ) );

			// Maps PatternMissingIssueEventArgs to the function that finds the matching issue;
			// this map is passed to the dialog together with the issues.
			var argumentFunctions = new Dictionary<Type, IssueEventArgumentFunction>
			{
				{ typeof( PatternMissingIssueEventArgs ), GetPatternMissingIssueFromEventArgs },
			};

			IssuesReportDialog.Show( issues, argumentFunctions );

			// This timer fires once after three seconds on the application dispatcher. It stops
			// itself first, so the handler runs only once, and then reports a resolved
			// pattern-missing issue to the controller.
			var timer = new System.Windows.Threading.DispatcherTimer( TimeSpan.FromSeconds( 3 ),
																	  System.Windows.Threading.DispatcherPriority.Normal,
																	  ( sender, e ) =>
																	  {
																		  ( (System.Windows.Threading.DispatcherTimer)sender ).Stop();
																		  controller.ResolvedIssue( new PatternMissingIssueEventArgs( String.Empty, Guid.Empty ) );
																	  }, System.Windows.Application.Current.Dispatcher );

			timer.Start();
		}

		/// <summary>
		/// Ignores the event args and returns the first PatternMissingIssue, or null when there is
		/// none.
		/// </summary>
		private static Issue GetPatternMissingIssueFromEventArgs( System.Collections.ObjectModel.ObservableCollection<Issue> issues, EventArgs e ) =>
			issues.OfType<PatternMissingIssue>().FirstOrDefault();

		public RelayCommand ShowForgeCommand => _showForgeCommand ?? ( _showForgeCommand = new RelayCommand( ShowForge ) );

		private void ShowForge()
		{
			// Opens the auto-nesting dialog with a newly built project, no patterns and default
			// bounds, taking its settings and units from AppSettings.Default. Results go to
			// AutonestingResult, and the final callback does nothing.
			AutoNestingDialog.ShowForgeDialog( MakeNewPresentationProject(), new List<Pattern>(), new RectangularBounds(), AppSettings.Default,
											   AppSettings.Default.GetAutoNestingSnappingAxes(), new NonnegativeDouble( 0.25, 1e-05 ),
											   new NonnegativeDouble( 0.25, 1e-05 ), new DefaultNestSettings(), AppSettings.Default.AutonestSettings,
											   AppSettings.Default.ForgeSettings, AppSettings.Default.LengthUnits, AutonestingResult, () => { } );
		}

		/// <summary>
		/// Reports a yield of zero for any result, which satisfies the out parameter.
		/// </summary>
		private static void AutonestingResult( AutoNestingResult nests, out double yield )
		{
			yield = 0;
		}



		/// <summary>
		/// Makes the new presentation project.
		/// </summary>
		private static PresentationProject MakeNewPresentationProject()
		{
			// Builds a project with one roll made from the default material template with no
			// flaws, registered in both the template and instance collections.
			var materialTemplate = Quaneren.Core.Nesting.MaterialLibrary.Library.GetDefaultMaterialTemplate();
			var material = new RollInstance( materialTemplate, new PositiveDouble( 140 ), new List<Flaw>() );
			var templateCollection = new MaterialTemplateCollection { materialTemplate };
			var materialCollection = new MaterialInstanceCollection { material };
			var materialList = new MaterialCollection( templateCollection, materialCollection );

			// The single empty nest named "Default" uses the same roll instance that is held in
			// the material collection.
			return new PresentationProject( new List<Pattern>(), materialList, new List<Nest> { new Nest( material, new List<Copy>(), "Default" ) },
											Project.DefaultToolReferenceMap, Project.SavedState.NotPersisted );
		}

		public RelayCommand ShowNestPresetsCommand => _showNestPresetsCommand ?? ( _showNestPresetsCommand = new RelayCommand( ShowNestPresets ) );

		private void ShowNestPresets()
		{
		}

		public RelayCommand ShowProcessingDialogCommand => _showProcessingDialogCommand ?? ( _showProcessingDialogCommand =
								   new RelayCommand( ShowProcessingDialog ) );

		private void ShowProcessingDialog()
		{
			// Creates a processing context with a fresh CancellationTokenSource and shows the
			// window modally, owned by the main window.
			var context = new ProcessOrderWindowContext( new System.Threading.CancellationTokenSource(), 34, 2 );

			var win = new Workflow.Orders.Views.ProcessOrderWindow
					  {
						  DataContext = context,
						  Owner = System.Windows.Application.Current.MainWindow
					  };

			win.ShowDialog();
		}

		public RelayCommand ShowProductImportDialogCommand => _showProductImportDialogCommand ?? ( _showProductImportDialogCommand =
								   new RelayCommand( ShowProductImportDialog ) );

		private void ShowProductImportDialog()
		{
			// Shows the import result window with no imported products and fifteen skipped
			// entries, one per listed LineErrorType, numbered 2 to 16.
			var productResult = new ProductImportResultWindow { Owner = ApplicationContainer.MainWindow, DataContext = new ProductImportResult( true, new Workflow.ProductCreate.Product[]{}, new[]
			{
				new SkippedProductReason(2, LineErrorType.LineNotRead),
				new SkippedProductReason(3, LineErrorType.NoProductIdEntry),
				new SkippedProductReason(4, LineErrorType.NoProductNameEntry),
				new SkippedProductReason(5, LineErrorType.NoProductTypeEntry),
				new SkippedProductReason(6, LineErrorType.NoColumnConfigNameEntry),
				new SkippedProductReason(7, LineErrorType.NoOrderIdColumnNameEntry),
				new SkippedProductReason(8, LineErrorType.NoQuantityColumnNameEntry),
				new SkippedProductReason(9, LineErrorType.NoFileNameEntry),
				new SkippedProductReason(10, LineErrorType.InvalidProductId),
				new SkippedProductReason(11, LineErrorType.InvalidProductName),
				new SkippedProductReason(12, LineErrorType.InvalidProductType),
				new SkippedProductReason(13, LineErrorType.ColumnConfigNotFound),
				new SkippedProductReason(14, LineErrorType.ProjectFileNotFound),
				new SkippedProductReason(15, LineErrorType.OrderIdColumnNotFound),
				new SkippedProductReason(16, LineErrorType.QuantityColumnNotFound),
			}) };

			productResult.ShowDialog();
		}

		public RelayCommand AddPackageOperationCommand => _addPackageOperationCommand ?? ( _addPackageOperationCommand = new RelayCommand( AddPackageOperation ) );

		private void AddPackageOperation()
		{
			// Resolves the Package from the Unity container. The operation's tree holds seven null
			// entries, and its counters are set directly to 10 total, 5 processed, 3 nested files
			// and 4 materials.
			var dispatcher = ApplicationContainer.Default.Resolve<Package>();

			var tree = new List<PackageMaterialTree> { null, null, null, null, null, null, null };

			var operation = new ProcessMaterialOperation(tree, null, new System.Threading.CancellationTokenSource(), null ) { TotalFiles = 10, ProcessedFiles = 5, NestedFiles = 3, ProcessedMaterials = 4 };

			dispatcher.AddOperation( operation );
		}

		public RelayCommand SaveSettingsCommand => _saveSettingsCommand ?? ( _saveSettingsCommand = new RelayCommand( SaveSettings ) );

		/// <summary>
		/// Writes the current AppSettings.Default values through its Save method.
		/// </summary>
		private void SaveSettings() => AppSettings.Default.Save();
	}
}
