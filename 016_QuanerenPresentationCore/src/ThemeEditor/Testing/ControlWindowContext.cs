/*
 * View model for a window that exercises themed controls. It switches the application theme,
 * animates a progress value, shows each kind of message box and exports a control style to a XAML
 * file. It also serves pattern and nest image data for a project through the two image data source
 * interfaces. The constructor stores the project and starts a background task that drives
 * ProgressValue through the UI dispatcher. Message boxes take their owner window from
 * RequestWindowReferenceProxy. While no project is set, the tool and image configuration members
 * return null.
 */
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Core.Nesting;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Actions;
using Quaneren.Presentation.Core.Clipboard;
using Quaneren.Presentation.Core.Controls;
using Quaneren.Presentation.Core.Editors;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Xml;
using Forms = System.Windows.Forms;

namespace Quaneren.Presentation.Core.ThemeEditor.Testing
{
    [Obfuscation(Exclude = true)]
    public class ControlWindowContext
        : ObservableObject, IUniformPatternImageDataSource, IUniformNestImageDataSource
    {
        /// <summary>
        /// Starts the progress animation as a background task that is not awaited, so the
        /// constructor returns at once.
        /// </summary>
        public ControlWindowContext(ProjectDefinition projectDefinition)
        {
            ProjectDefinition = projectDefinition;
            Task.Factory.StartNew(UpdateValue);
        }

        /// <summary>
        /// Every message box call below asks this proxy for its owner window.
        /// </summary>
        public RequestWindowReferenceProxy RequestWindowReferenceProxy { get; } = new RequestWindowReferenceProxy();

        /// <summary>
        /// The value is read from and written to UniformThemeManager rather than held in this
        /// context, so the application theme changes as soon as this property is set.
        /// </summary>
        public UniformTheme SelectedTheme
        {
            get { return UniformThemeManager.GetCurrentTheme(); }
            set
            {
                UniformThemeManager.ChangeApplicationTheme(value);
            }
        }

        private double _progressValue;
        public double ProgressValue
        {
            get { return _progressValue; }
            set { Set(() => ProgressValue, ref _progressValue, value); }
        }

        /// <summary>
        /// Runs on the background task. Each pass posts one step to the UI thread, then sleeps 300
        /// ms. Starting from 0, it takes 100 steps to reach 100, and the 101st step resets it to 0
        /// and counts a cycle. After five cycles, about 151.5 seconds, the loop ends. The posting
        /// and the sleep happen only while Application.Current exists.
        /// </summary>
        private void UpdateValue()
        {
            int cycles = 0;

            while (cycles < 5)
            {
                if (Application.Current != null)
                {
                    // Invoke blocks until the UI thread has run the update, so the loop sees each
                    // new cycles value before testing it again, and ProgressValue changes on the
                    // dispatcher thread.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (ProgressValue >= 100)
                        {
                            ProgressValue = 0;
                            cycles++;
                        }
                        else
                            ProgressValue = ProgressValue + 1;
                    });
                    System.Threading.Thread.Sleep(300);
                }
            }
        }

        public IEnumerable<string> DataGridElements
        {
            get
            {
                return new[] { "String1", "String2", "String3" };
            }
        }

        #region TestMessageBox

        /// <summary>
        /// These strings must match the case labels in ShowMessageBox exactly; any other selection
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public IEnumerable<string> MessageBoxTypes
        {
            get
            {
                return new[] { "Error", "Warning", "Information", "Confirmation" };
            }
        }

        public string SelectedMessageBoxType { get; set; } = "Error";

        public string MessageBoxText { get; set; } = "Sample text.";

        public bool ShowDontShowAgain { get; set; }

        public bool ShowMoreInformation { get; set; }

        public MessageBoxButton SelectedMessageBoxButton { get; set; }

        private RelayCommand _showMessageBoxCommand;

        public RelayCommand ShowMessageBoxCommand
        {
            get
            {
                return _showMessageBoxCommand ?? (_showMessageBoxCommand = new RelayCommand(ShowMessageBox));
            }
        }

        /// <summary>
        /// A help link is passed only when ShowMoreInformation is set; otherwise the link argument
        /// is null. ShowDontShowAgain selects the overload that returns a flag through an out
        /// parameter, and that flag is discarded here.
        /// </summary>
        private void ShowMessageBox()
        {
            string relativeUrlString = ShowMoreInformation ? "https://help.example/docs/pattern-editor/design-tab/create-tools/lines?section=line" : null;

            switch (SelectedMessageBoxType)
            {
                case "Error":
                    UniformMessageBox.ShowError(RequestWindowReferenceProxy.GetWindowReference(), MessageBoxText, SelectedMessageBoxButton, relativeUrlString);
                    break;
                case "Warning":
                    if (ShowDontShowAgain)
                        UniformMessageBox.ShowWarning(RequestWindowReferenceProxy.GetWindowReference(), MessageBoxText, out bool ignoreAlways, SelectedMessageBoxButton, relativeUrlString);
                    else
                        UniformMessageBox.ShowWarning(RequestWindowReferenceProxy.GetWindowReference(), MessageBoxText, SelectedMessageBoxButton, relativeUrlString);
                    break;
                case "Information":
                    // Information boxes take no button choice, so SelectedMessageBoxButton is
                    // ignored for this type.
                    if (ShowDontShowAgain)
                        UniformMessageBox.ShowInformation(RequestWindowReferenceProxy.GetWindowReference(), MessageBoxText, out bool ignoreAlways2, relativeUrlString);
                    else
                        UniformMessageBox.ShowInformation(RequestWindowReferenceProxy.GetWindowReference(), MessageBoxText, relativeUrlString);
                    break;
                case "Confirmation":
                    if (ShowDontShowAgain)
                        UniformMessageBox.ShowConfirmation(RequestWindowReferenceProxy.GetWindowReference(), MessageBoxText, out bool ignoreAlways3, SelectedMessageBoxButton, relativeUrlString);
                    else
                        UniformMessageBox.ShowConfirmation(RequestWindowReferenceProxy.GetWindowReference(), MessageBoxText, SelectedMessageBoxButton, relativeUrlString);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        #endregion

        #region ControlType
        private RelayCommand _extractToFileCommand;

        private string _controlTypeName;
        public string ControlTypeName
        {
            get { return _controlTypeName; }
            set
            {
                Set(() => ControlTypeName, ref _controlTypeName, value);
                ExtractToFileCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Each enumeration of the iterator yields the same five labels afresh.
        /// </summary>
        public IEnumerable<string> ListBoxItems
        {
            get
            {
                yield return "Item 1";
                yield return "Item 2";
                yield return "Item 3";
                yield return "Item 4";
                yield return "Item 5";
            }
        }

        /// <summary>
        /// Looks up the application resource keyed by the ribbon Button type, which for a type key
        /// is its implicit style if one is defined, and writes it out as indented XAML. If the
        /// lookup finds nothing, it shows an error and stops; if the save dialog is cancelled,
        /// nothing is written.
        /// </summary>
        private void ExtractToFile()
        {
            if (!CanExtractToFile())
                return;

            var type = typeof(ActiproSoftware.Windows.Controls.Ribbon.Controls.Button);
            var contentControl = Application.Current.TryFindResource(type);

            if (contentControl == null)
            {
                UniformMessageBox.ShowError(RequestWindowReferenceProxy.GetWindowReference(), "Unable to find type.", MessageBoxButton.OK);
                return;
            }

            // Show dialog
            var dialog = new Forms.SaveFileDialog
            {
                FilterIndex = 1
            };

            dialog.Filter = FileUtilities.GetFileExtensionFilters(FileUtilities.AllFilesFilterPlacement.Last,
                    false,
                    new Dictionary<string, string[]>
                    {
                        {"XAML File", new[] {".xaml"}}
                    });

            var okButton = dialog.ShowDialog();
            if (okButton != Forms.DialogResult.OK)
                return;

            // Disposing the writer at the end of the block flushes and closes the file after
            // XamlWriter.Save has serialized the resource into it.
            using (var writer = new XmlTextWriter(dialog.FileName, Encoding.UTF8))
            {
                writer.Formatting = Formatting.Indented;
                System.Windows.Markup.XamlWriter.Save(contentControl, writer);
            }
        }

        private bool CanExtractToFile()
        {
            // Always true, so the RaiseCanExecuteChanged call in the ControlTypeName setter never
            // changes the command's enabled state.
            return true;
        }

        public RelayCommand ExtractToFileCommand
        {
            get
            {
                return _extractToFileCommand ?? (_extractToFileCommand = new RelayCommand(ExtractToFile, CanExtractToFile));
            }
        }
        #endregion
    public ProjectDefinition ProjectDefinition { get; }

    private LengthUnits _lengthUnits;

    public LengthUnits LengthUnits
    {
      get { return _lengthUnits; }
      set { Set(() => LengthUnits, ref _lengthUnits, value); }
    }

    public double LengthUnitValue { get; set; } = 1d;

    /// <summary>
    /// Both pattern image dimensions are fixed at 0 here, as are the nest image dimensions below.
    /// </summary>
    public int GeneratePatternImageWidth { get => 0; }

    public int GeneratePatternImageHeight { get => 0; }

    /// <summary>
    /// Null when no project is set; otherwise the tool collection is fetched from the project's
    /// source on every read.
    /// </summary>
    public ToolCollection ToolCollection => ProjectDefinition?.ToolCollectionSource.GetToolCollection();

    /// <summary>
    /// Builds a new ToolMap on every read, pairing the project's tool references with
    /// ToolCollection.
    /// </summary>
    public ToolMap ToolMap => ProjectDefinition == null
            ? null
            : new ToolMap(ProjectDefinition.Project.ToolReferences, ToolCollection);

    /// <summary>
    /// Created once and kept for the context's lifetime; nothing in this class adds entries to it.
    /// </summary>
    public Dictionary<Pattern, List<UniformPatternImageCache>> PatternImageDictionary { get; } = new Dictionary<Pattern, List<UniformPatternImageCache>>();
    /// <summary>
    /// Deferred query: each enumeration creates new configuration objects for every pattern, each
    /// pointing back at this context as its data source.
    /// </summary>
    public IEnumerable<UniformPatternImageConfiguration> PatternImageConfigurations 
      => ProjectDefinition?.Project.Patterns.Select(p => new UniformPatternImageConfiguration(this, p));

    public int GenerateNestImageWidth => 0;
    public int GenerateNestImageHeight => 0;
    public Dictionary<Nest, List<UniformNestImageCache>> NestImageDictionary { get; } = new Dictionary<Nest, List<UniformNestImageCache>>();
    public IEnumerable<UniformNestImageConfiguration> NestImageConfigurations 
      => ProjectDefinition?.Project.Nests.Select(n => new UniformNestImageConfiguration(this, n));
  }
}
