/*
 * Holds one recorded preceding action (name, duration, debug text, stack trace) together with the
 * CanvasStatistics it belongs to. It exposes commands to view or copy that text, and one to clear
 * the statistics' processed actions. The view commands resolve a file path through
 * ApplicationDataPath, then GetAppModuleDataPath("Logs"), then a fixed file name. Folders are
 * created along the way when missing. They write a header plus the text into that file and hand it
 * to the shell. Each command object is built on first read and cached in its field.
 */
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Presentation.Core.Clipboard;
using Quaneren.Presentation.Core.Rendering;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Diagnostics;

namespace Quaneren.Presentation.Core.Statistics
{
    public class PrecedingActionItem : ObservableObject
    {
        /// <summary>
        /// Backing fields for the lazily created commands, so repeated reads of a command property
        /// return the same instance.
        /// </summary>
        private RelayCommand _openDebugInformationInNotepadCommand;
        private RelayCommand _openStackTraceInNotepadCommand;
        private RelayCommand _copyDebugInformationCommand;
        private RelayCommand _copyStackTraceCommand;
        private RelayCommand _clearAllCommand;

        /// <summary>
        /// Subfolder name appended to the common Quaneren application data path.
        /// </summary>
        public static readonly string ApplicationDataFolder = "PatternSmith11";
        
        public PrecedingActionItem(CanvasStatistics statistics, string name, TimeSpan duration, string debugInformation, string stackTrace)
        {
            Statistics = statistics;
            Name = name;
            Duration = duration;
            DebugInformation = debugInformation;
            StackTrace = stackTrace;
        }

        #region Properties

        public CanvasStatistics Statistics { get; }

        public string Name { get; }

        public TimeSpan Duration { get; }

        public string DebugInformation { get; }

        public string StackTrace { get; }

        #endregion

        /// <summary>
        /// Computed on every read. If the folder cannot be created, this falls back to the common
        /// Quaneren folder when it exists, otherwise to the shared Common Documents folder.
        /// </summary>
        public static string ApplicationDataPath
        {
            get
            {
                string path = Path.Combine(Constants.QuanerenCommonApplicationDataPath, ApplicationDataFolder);
                if (!Directory.Exists(path))
                {
                    try
                    {
                        CommonFolderAccess.CreateAppDataFolder(path);
                    }
                    catch (Exception)
                    {
                        if (Directory.Exists(Constants.QuanerenCommonApplicationDataPath))
                        {
                            path = Constants.QuanerenCommonApplicationDataPath;
                        }
                        else
                        {
                            path = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
                        }
                    }
                }
                return path;
            }
        }

        /// <summary>
        /// Combines the parent path with the module name and creates the folder when it is absent.
        /// Any exception makes it return ApplicationDataPath instead, so files then land in the
        /// parent folder. The catch reads ApplicationDataPath again, which repeats its own
        /// existence check and fallback.
        /// </summary>
        private static string GetAppModuleDataPath(string module)
        {
            try
            {
                string path = Path.Combine(ApplicationDataPath, module);
                if (!Directory.Exists(path))
                {
                    CommonFolderAccess.CreateFolders(path);
                }

                return path;
            }
            catch (Exception)
            {
                return ApplicationDataPath;
            }
        }

        /// <summary>
        /// Evaluated on every access, so the folder checks and creation run each time a file path
        /// is needed.
        /// </summary>
        private static string LogsPath => GetAppModuleDataPath("Logs");

        #region OpenDebugInformation

        private static string CanvasDebugInformationFile => Path.Combine(LogsPath, "CanvasDebugInformation.txt");

        private void OpenDebugInformationInNotepad()
        {
            // A horizontal rule of 160 box-drawing characters drawn under the heading.
            var separator = new string('─', 160);

            // The false argument truncates the file, so each open replaces what an earlier open
            // wrote, including one made from another item.
            using (var sw = new StreamWriter(CanvasDebugInformationFile, false))
            {
                sw.WriteLine("");
                sw.WriteLine("Rendering Canvas: Preceding Action Debug Information");
                sw.WriteLine(separator);
                sw.WriteLine("");
                // Turns each bare line feed into the writer's newline. DebugInformation must not
                // be null here.
                sw.Write(DebugInformation.Replace("\n", sw.NewLine));
            }
            
            // Runs after the using block, so the file is closed and flushed before another program
            // reads it. Passing a path makes the shell open it with the program associated with
            // its extension.
            Process.Start(CanvasDebugInformationFile);
        }
        
        public RelayCommand OpenDebugInformationInNotepadCommand =>
            _openDebugInformationInNotepadCommand ?? (_openDebugInformationInNotepadCommand = new RelayCommand(OpenDebugInformationInNotepad));
        
        #endregion
        
        #region OpenStackTrace

        private static string CanvasStackTraceFile => Path.Combine(LogsPath, "CanvasStackTrace.txt");

        private void OpenStackTraceInNotepad()
        {
            var separator = new string('─', 160);

            using (var sw = new StreamWriter(CanvasStackTraceFile, false))
            {
                sw.WriteLine("");
                sw.WriteLine("Rendering Canvas: Preceding Action Stack Trace");
                sw.WriteLine(separator);
                sw.WriteLine("");
                // StackTrace must not be null here; the same line-feed conversion as for the debug
                // text applies.
                sw.Write(StackTrace.Replace("\n", sw.NewLine));
            }
            
            Process.Start(CanvasStackTraceFile);
        }
        
        public RelayCommand OpenStackTraceInNotepadCommand =>
            _openStackTraceInNotepadCommand ?? (_openStackTraceInNotepadCommand = new RelayCommand(OpenStackTraceInNotepad));
        
        #endregion
        
        #region CopyDebugInformation

        private void CopyDebugInformation()
        {
            // Copies only the raw text, without the heading and rule that the file version adds.
            ClipboardEx.SetText(DebugInformation, TextDataFormat.Text);
        }

        public RelayCommand CopyDebugInformationCommand =>
            _copyDebugInformationCommand ?? (_copyDebugInformationCommand = new RelayCommand(CopyDebugInformation));
        
        #endregion

        #region CopyStackTrace

        private void CopyStackTrace()
        {
            ClipboardEx.SetText(StackTrace, TextDataFormat.Text);
        }

        public RelayCommand CopyStackTraceCommand =>
            _copyStackTraceCommand ?? (_copyStackTraceCommand = new RelayCommand(CopyStackTrace));
        
        #endregion
        
        #region ClearAll

        private void ClearAll()
        {
            // Checked again because Execute can be called without the UI first querying
            // CanExecute.
            if (!CanClearAll())
            {
                return;
            }

            Statistics.ClearProcessedPrecedingActions();
        }

        private bool CanClearAll()
        {
            // True only while the statistics hold at least one processed preceding action.
            return Statistics.ProcessedPrecedingActions.Any();
        }

        /// <summary>
        /// Passing CanClearAll ties the command's enabled state to whether there is anything to
        /// clear.
        /// </summary>
        public RelayCommand ClearAllCommand =>
            _clearAllCommand ?? (_clearAllCommand = new RelayCommand(ClearAll, CanClearAll));
        #endregion
    }
    
}
