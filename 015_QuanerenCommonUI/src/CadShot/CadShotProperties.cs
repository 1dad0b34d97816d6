/*
 * Serves as a bindable view model for CAD-SHOT Mobile settings. The constructor snapshots the
 * output directory, the DXF flag, the server version and the local IPv4 addresses. It also keeps
 * the directory in step with CadShotMobileOutputManager until Apply unsubscribes. Edits are held
 * in properties and in flags such as HasCadShotDirectoryChanged. Lazily created RelayCommands open
 * the server status page, the help file, a folder picker and the calibration image, package the
 * calibration files, and request a server restart. Derived classes supply the help file name,
 * rights management and the output directory label.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using Quaneren.Common.UI.About.Diagnostics;
using Quaneren.Common.UI.CadShotMobile;
using Quaneren.Common.UI.Help;
using Quaneren.Common.UI.Security;
using Quaneren.Common.UI.Updates;
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Actions;
using Quaneren.Presentation.Core.SelectFolder;
using GalaSoft.MvvmLight.CommandWpf;
using Application = System.Windows.Application;

namespace Quaneren.Common.UI.CadShot
{
	/// <summary>
	/// Manages the CAD-SHOT Mobile properties, such as the output directory, the output file type and the server tools.
	/// </summary>
	public abstract class CadShotProperties : ObservableObject
	{
		#region Type Definitions

		/// <summary>
		/// Name of the zip that PackageCalibrationFiles writes to the desktop; the same name is
		/// inserted into the success message.
		/// </summary>
		private const string CalibrationFileName = "Calibrations.zip";
		private const string CalibrationImageFileName = "CalibrationImage.png";

		#endregion

		#region Private Fields

		/// <summary>
		/// Captured once in the constructor; the status-page and restart commands are enabled only
		/// while this list holds at least one address.
		/// </summary>
		private readonly List<IPAddress> _ipAddresses;

		private string _cadShotDirectory;
		private bool _outputDxfFiles;

		private Activation _activation;
		private CadShotMobileDiagnostics _diagnostics;
		private RelayCommand _applyCommand;
		private RelayCommand _openCadShotServerStatusPageCommand;
		private RelayCommand _openHelpFileCommand;
		private RelayCommand _openFolderCommand;
		private RelayCommand _packageCalibrationCommand;
		private RelayCommand _openCalibrationImageCommand;
		private RelayCommand _restartServerCommand;

		#endregion

		#region Constructor

		protected CadShotProperties(RequestWindowReferenceProxy requestWindowReferenceProxy)
		{
			RequestWindowReference = requestWindowReferenceProxy;

			_cadShotDirectory = CadShotMobileOutputManager.GetOutputDirectory();
			// Keeps _cadShotDirectory in step with directory changes made elsewhere, until Apply
			// removes this handler.
			CadShotMobileOutputManager.OutputDirectoryChanged += CadShotMobileOutputManager_OutputDirectoryChanged;

			OutputDxfFiles = CadShotMobileIniFileUtility.OutputAsDxf;
			CadShotVersion = CadShotMobileServerUtility.GetVersionLabel();
			_ipAddresses = NetworkUtilities.GetLocalIPv4Address();
			IpAddress = BuildHostString( _ipAddresses );

			// Reading Activation here creates it, so the derived class's RightsManagement override
			// is read during base construction.
			Activation.UnlockApplied += UnlockApplied;
		}

		private void CadShotMobileOutputManager_OutputDirectoryChanged( object sender, EventArgs e )
		{
			_cadShotDirectory = CadShotMobileOutputManager.GetOutputDirectory();
			RaisePropertyChanged( () => CadShotDirectory );
			// A directory set from outside becomes the new baseline, so a pending edit in this
			// view no longer counts as changed.
			HasCadShotDirectoryChanged = false;
		}

		#endregion

		#region Properties

		protected RequestWindowReferenceProxy RequestWindowReference
		{
			get;
		}

		/// <summary>
		/// Get the Activation for this product.
		/// </summary>
		public Activation Activation => _activation ?? ( _activation = new Activation( RightsManagement, null ) );

		/// <summary>
		/// Get the Diagnostics for this product.
		/// </summary>
		public About.Diagnostics.Diagnostics Diagnostics => _diagnostics ?? ( _diagnostics = new CadShotMobileDiagnostics() );

		public string IpAddress { get; }

		public string CadShotVersion { get; }

		public virtual bool OutputTypeCanBeSelected => false;

		public bool OutputDxfFiles
		{
			get => _outputDxfFiles;
			set
			{
				// The explicit check means OutputFileType, which is derived from this flag, is
				// re-notified only on a real change.
				if ( _outputDxfFiles != value )
				{
					Set( () => OutputDxfFiles, ref _outputDxfFiles, value );
					RaisePropertyChanged( () => OutputFileType );
				}
			}
		}

		public CadShotMobileOutputType OutputFileType
		{
			get => OutputDxfFiles ? CadShotMobileOutputType.OutputDxfFile : CadShotMobileOutputType.OutputCadShotFile;
			// Any value other than OutputDxfFile selects CAD-SHOT file output.
			set => OutputDxfFiles = value == CadShotMobileOutputType.OutputDxfFile;
		}

		public string CadShotDirectory
		{
			get => _cadShotDirectory;
			set
			{
				if ( value.Equals( _cadShotDirectory ) )
				{
					return;
				}

				// The flag is set before Set, so listeners notified by Set already see it; it
				// stays true until an external directory change resets it.
				HasCadShotDirectoryChanged = true;
				Set( () => CadShotDirectory, ref _cadShotDirectory, value );
			}
		}

		public bool HasCadShotDirectoryChanged { get; private set; }

		public RelayCommand ApplyCommand =>
			_applyCommand ?? ( _applyCommand = new RelayCommand( Apply ) );

		/// <summary>
		/// The base version only detaches the directory-change handler, so after Apply this
		/// instance no longer follows the output manager.
		/// </summary>
		public virtual void Apply()
		{
			CadShotMobileOutputManager.OutputDirectoryChanged -= CadShotMobileOutputManager_OutputDirectoryChanged;
		}

		public RelayCommand OpenCadShotServerStatusPageCommand =>
			_openCadShotServerStatusPageCommand ?? ( _openCadShotServerStatusPageCommand = new RelayCommand( OpenCadShotServerStatusPage, HasAvailableIpAddress ) );

		private void OpenCadShotServerStatusPage()
		{
			foreach ( IPAddress ipAddress in _ipAddresses )
			{
				Process.Start( string.Format( "http://{0}:{1}/CadShot/", ipAddress, CadShotMobileConstants.Port ) );
			}
		}

		private bool HasAvailableIpAddress()
		{
			return _ipAddresses.Count > 0;
		}

		public RelayCommand OpenHelpFileCommand =>
			_openHelpFileCommand ?? ( _openHelpFileCommand = new RelayCommand( OpenHelpFile ) );

		private void OpenHelpFile()
		{
			ResourceHelper.OpenExternalResource( HelpFileName, System.Reflection.Assembly.GetExecutingAssembly() );
		}

		protected abstract string HelpFileName { get; }

		public RelayCommand OpenFolderCommand =>
			_openFolderCommand ?? ( _openFolderCommand = new RelayCommand( OpenFolder ) );

		private void OpenFolder()
		{
			FolderSelectDialog folderSelectDialog = new FolderSelectDialog( null ) { InitialDirectory = FileUtilities.ValidateInitialDirectory( _cadShotDirectory, CadShotMobileConstants.CadShotCommonDocumentsPath ) };
			if ( folderSelectDialog.ShowDialog( RequestWindowReference.GetWindowReference( true ) ) )
			{
				CadShotDirectory = folderSelectDialog.FolderName;
			}
		}

		public RelayCommand PackageCalibrationCommand =>
			_packageCalibrationCommand ?? ( _packageCalibrationCommand = new RelayCommand( PackageCalibrationFiles, CanPackageCalibrationFiles ) );

		private static void PackageCalibrationFiles()
		{
			try
			{
				string destinationFilePath = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.DesktopDirectory ), CalibrationFileName );
				// An existing zip is removed first because ZipFile.CreateFromDirectory throws when
				// the destination file already exists.
				FileUtilities.DeleteFileAndWait( destinationFilePath, true );
				ZipFile.CreateFromDirectory( CadShotMobileConstants.EngineCustomCalibrationPath, destinationFilePath );
				UniformMessageBox.ShowInformation( string.Format( CadShotResources.CalibrationPackageSuccess, CalibrationFileName ) );
			}
			catch
			{
				// Any failure, whether in deleting, zipping or resolving the desktop path, ends in
				// this single error message.
				UniformMessageBox.ShowError( CadShotResources.CalibrationPackageFailed, System.Windows.MessageBoxButton.OK );
			}
		}

		private static bool CanPackageCalibrationFiles()
		{
			try
			{
				// Packaging is enabled only when the calibration directory holds at least one
				// .yaml file at its top level; access errors disable the command instead of
				// throwing.
				return Directory.Exists( CadShotMobileConstants.EngineCustomCalibrationPath ) && new DirectoryInfo( CadShotMobileConstants.EngineCustomCalibrationPath ).GetFiles( "*.yaml" ).Any();
			}
			catch
			{
				return false;
			}
		}

		public RelayCommand OpenCalibrationImageCommand =>
			_openCalibrationImageCommand ?? ( _openCalibrationImageCommand = new RelayCommand( OpenCalibrationImage ) );

		private static void OpenCalibrationImage()
		{
			string imagePath = "";
			string serverPath = Path.GetDirectoryName( FileUtilities.FindCadShotMobileServerExe() );
			if ( !string.IsNullOrEmpty( serverPath ) )
			{
				imagePath = Path.Combine( serverPath, CalibrationImageFileName );
				if ( !File.Exists( imagePath ) )
				{
					// Clearing serverPath marks the image as missing, so the check below shows one
					// error both for a server that is not found and for an image that is missing.
					serverPath = "";
				}
			}

			if ( string.IsNullOrEmpty( serverPath ) )
			{
				UniformMessageBox.ShowError( string.Format( CadShotResources.CalibrationImageNotFound, CalibrationImageFileName ), System.Windows.MessageBoxButton.OK );
				return;
			}

			Process.Start( imagePath );
		}

		public RelayCommand RestartServerCommand => _restartServerCommand ?? ( _restartServerCommand = new RelayCommand( RestartServer, HasAvailableIpAddress ) );

		private static void RestartServer()
		{
			// The request is queued on the UI dispatcher, so it runs after the command returns;
			// nothing is sent if there is no dispatcher.
			Application.Current.Dispatcher?.BeginInvoke( new Action( () => CadShotMobileServerUtility.SendRestartServerRequest( true ) ) );
		}

		private void UnlockApplied( object sender, EventArgs e )
		{
			// The reload request is sent only when the unlock left the product fully unlocked.
			if ( RightsManagement.GetUnlockStatus() == Quaneren.Security.PermissionStatus.Unlocked )
			{
				Application.Current.Dispatcher?.BeginInvoke( new Action( () => CadShotMobileServerUtility.SendReloadUnlockRequest() ) );
			}
		}

		/// <summary>
		/// Joins the addresses with commas and puts OrSpaced before the last one: [a, b, c] gives
		/// a, b, then OrSpaced, then c. A single address gives just that address, and an empty list
		/// gives an empty string.
		/// </summary>
		private static string BuildHostString( IReadOnlyList<IPAddress> ipList )
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			for ( int index = 0; index < ipList.Count; index++ )
			{
				if ( index > 0 )
				{
					sb.Append( ( index + 1 ) >= ipList.Count ? CadShotResources.OrSpaced : ", " );
				}
				sb.Append( ipList[index] );
			}
			return sb.ToString();
		}

		#endregion

		#region Product-specific extensions

		/// <summary>
		/// Update UI is hidden by default and CheckForUpdates returns null; a derived class can
		/// override both.
		/// </summary>
		public virtual System.Windows.Visibility SupportsUpdates => System.Windows.Visibility.Collapsed;

		public virtual CheckForUpdates CheckForUpdates => null;

		protected abstract RightsManagementUIBase RightsManagement { get; }

		public abstract string OutputDirectoryLabel { get; }

		#endregion
	}
}
