/*
 * Describes one named-pipe endpoint (computer, process id, application name and pipe name) as an
 * observable object for data binding, with those four fields and the last status check time marked
 * as data contract members. Setters go through MvvmLight Set, so changes raise PropertyChanged.
 * Static helpers build an instance for the running process and turn it into XML through the
 * element builder. Static AtomicElement descriptors tie each identity field to its empty-string or
 * zero default, its V0001 XML name, a reader and a builder.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Xml.Linq;
using Quaneren.Core.Properties;
using Quaneren.Core.Serialization;
using GalaSoft.MvvmLight;

namespace Quaneren.Core.IO
{
   [DataContract]
   public class NamedPipeClientServerInformation : ObservableObject
   {
      /// <summary>
      /// Fields keep their initializer values: empty strings, id 0 and the construction time as
      /// last status check.
      /// </summary>
      public NamedPipeClientServerInformation()
      {
      }

      public NamedPipeClientServerInformation(string computerName, int applicationId, string applicationName, string applicationPipeName)
      {
         ComputerName = computerName;
         ApplicationId = applicationId;
         ApplicationName = applicationName;
         ApplicationPipeName = applicationPipeName;
      }

      public string ComputerName
      {
         get => _computerName;
         set => Set(() => ComputerName, ref _computerName, value);
      }

      public int ApplicationId
      {
         get => _applicationId;
         set => Set(() => ApplicationId, ref _applicationId, value);
      }

      public string ApplicationName
      {
         get => _applicationName;
         set => Set(() => ApplicationName, ref _applicationName, value);
      }

      public string ApplicationPipeName
      {
         get => _applicationPipeName;
         set => Set(() => ApplicationPipeName, ref _applicationPipeName, value);
      }

      /// <summary>
      /// The descriptor ComputerNameElement refers to this field by its name, so renaming it
      /// changes the descriptor key.
      /// </summary>
      [DataMember] private string _computerName = ComputerNameDefault;

      [DataMember] private int _applicationId = ApplicationIdDefault;

      [DataMember] private string _applicationName = ApplicationNameDefault;

      [DataMember] private string _applicationPipeName = ApplicationPipeNameDefault;

      /// <summary>
      /// Local when the stored name equals this machine's name (ordinal, case-sensitive) or is ".";
      /// a non-null ComputerName is required whenever it differs from the machine name.
      /// </summary>
      public bool IsLocalConnection => Environment.MachineName.Equals(ComputerName) || ComputerName.Equals(".");

      /// <summary>
      /// Recomputed on each read from resource strings; no PropertyChanged is raised for it when
      /// ComputerName changes.
      /// </summary>
      public string ConnectionType => IsLocalConnection ? Resources.Local : Resources.Remote;

      /// <summary>
      /// Carries no DataMember, so the role is not part of the data contract.
      /// </summary>
      private string _roleName;

      public string RoleName
      {
         get => _roleName;
         set => Set(() => RoleName, ref _roleName, value);
      }

      /// <summary>
      /// Stamped with local time at construction and serialized with the contract.
      /// </summary>
      [DataMember] private DateTime _lastStatusCheckTime = DateTime.Now;

      public DateTime LastStatusCheckTime
      { 
         get => _lastStatusCheckTime;
         set => Set(() => LastStatusCheckTime , ref _lastStatusCheckTime , value);
      }

      public void RefreshStatus()
      {
         // Going through the property rather than the field makes the update raise
         // PropertyChanged.
         LastStatusCheckTime = DateTime.Now;
      }

      public object DataContext { get; set; }

      private bool _isSelected;

      public bool IsSelected
      {
         get => _isSelected;
         set
         {
            Set(() => IsSelected, ref _isSelected, value);
            // Fires on every assignment, even when the value is unchanged and Set raised nothing.
            IsSelectedChanged?.Invoke(this, EventArgs.Empty);
         }
      }

      public void ChangeSelectionState(bool state)
      {
         // Updates the selection and raises PropertyChanged without firing IsSelectedChanged.
         Set(() => IsSelected, ref _isSelected, state);
      }

      public event EventHandler IsSelectedChanged;

      public static string GetCurrentProcessDefaultPipeName()
      {
         Process currentProcess = Process.GetCurrentProcess();
         FileVersionInfo moduleInfo = currentProcess.MainModule?.FileVersionInfo;
         
         string processName = moduleInfo?.FileDescription ?? currentProcess.ProcessName;
         string processVersion = moduleInfo?.ProductVersion ?? "0.0.0.0";

         return $"{Environment.MachineName}.{processName} ({processVersion})";
      }

      public static NamedPipeClientServerInformation GetCurrentProcessInformation(string serverName = null, string pipeName = null, string applicationNameOverride = null, string suffix = null)
      {
         Process currentProcess = Process.GetCurrentProcess();
         
         // Each null argument falls back: the server to this machine's name, the name to the main
         // window title when it has non-whitespace text or else the process name, and the pipe to
         // the default pipe name; a null suffix appends nothing.
         return new NamedPipeClientServerInformation
         (
            serverName ?? Environment.MachineName,
            currentProcess.Id,
            applicationNameOverride ?? (!string.IsNullOrWhiteSpace(currentProcess.MainWindowTitle) ? currentProcess.MainWindowTitle : currentProcess.ProcessName),
            (pipeName ?? GetCurrentProcessDefaultPipeName()) + suffix
         );
      }

      public static XElement GetCurrentProcessInformationElement(string applicationNameOverride = null, string suffix = null)
      {
         // Server and pipe name are not parameters here, so the element always describes this
         // machine and the default pipe name.
         return NamedPipeClientServerInformationXml.ElementBuilder.BuildElement
         (
            NamedPipeClientServerInformationXml.Constants.Root,
            GetCurrentProcessInformation(null,null,applicationNameOverride,suffix),
            1
         );
      }

      public static readonly string ComputerNameDefault = "";

      /// <summary>
      /// Each descriptor ties a private field name to its default and to a single AtomicVersion
      /// entry holding the V0001 XML name, a reader for parsing and a builder that writes the value
      /// as is.
      /// </summary>
      public static readonly AtomicElement<string> ComputerNameElement =
         new AtomicElement<string>
         (
            nameof(_computerName),
            ComputerNameDefault,
            new AtomicVersion<string>
            (
               1,
               NamedPipeClientServerInformationXml.Constants.V0001.ComputerName,
               AtomicReader.ReadAsString,
               AtomicBuilder.BuildAsIs
            )
         );

      public static readonly int ApplicationIdDefault = 0;

      /// <summary>
      /// Uses the integer reader, unlike the three string descriptors.
      /// </summary>
      public static readonly AtomicElement<int> ApplicationIdElement = 
         new AtomicElement<int>
         (
            nameof(_applicationId),
            ApplicationIdDefault,
            new AtomicVersion<int>
            (
               1,
               NamedPipeClientServerInformationXml.Constants.V0001.ApplicationId,
               AtomicReader.ReadAsInteger,
               AtomicBuilder.BuildAsIs
            )
         );

      public static readonly string ApplicationNameDefault = "";

      public static readonly AtomicElement<string> ApplicationNameElement =
         new AtomicElement<string>
         (
            nameof(_applicationName),
            ApplicationNameDefault,
            new AtomicVersion<string>
            (
               1,
               NamedPipeClientServerInformationXml.Constants.V0001.ApplicationName,
               AtomicReader.ReadAsString,
               AtomicBuilder.BuildAsIs
            )
         );

      public static readonly string ApplicationPipeNameDefault = "";

      public static readonly AtomicElement<string> ApplicationPipeNameElement =
         new AtomicElement<string>
         (
            nameof(_applicationPipeName),
            ApplicationPipeNameDefault,
            new AtomicVersion<string>
            (
               1,
               NamedPipeClientServerInformationXml.Constants.V0001.ApplicationPipeName,
               AtomicReader.ReadAsString,
               AtomicBuilder.BuildAsIs
            )
         );
   }
}
