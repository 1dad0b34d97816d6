/*
 * Wires the main window's auto-nest and plugin commands to the active project document. Each
 * command is a RelayCommand created on first access. Its can-execute predicate inspects
 * DocumentManager.ActiveDocument, usually requiring a ProjectDocument in ProjectEditing mode. Its
 * action checks licensing through Rights.Management before doing any work. The Revolver and Slicer
 * launches switch the document to UsingExternalEditor around the plugin dialog and back
 * afterwards, and they import results and charge a trial use only when the plugin returned
 * something. Templates run through _templatesContainer instead, whose Accepted and Cancelled
 * handlers restore the editing mode, detach themselves and may build a new project from generated
 * patterns.
 */
using Quaneren.Common.UI;
using Quaneren.Common.UI.Plugins;
using Quaneren.Common.UI.Security;
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Nesting;
using Quaneren.Nesting.Scapos;
using Quaneren.PartLibrary;
using Quaneren.Plotting.Data;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Controls;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Documents;
using Quaneren.Presentation.Core.FileSystem;
using Quaneren.Presentation.Core.MarkupExtensions;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Project;
using Quaneren.Presentation.Project.Features;
using Quaneren.PatternSmith.Composition;
using Quaneren.PatternSmith.Plugins;
using Quaneren.PatternSmith.ProjectEditing;
using Quaneren.PatternSmith.Properties;
using Quaneren.PatternSmith.Security;
using Quaneren.Security;
using GalaSoft.MvvmLight.CommandWpf;
using Microsoft.Win32;
using Plugin.Revolver;
using Plugin.Slicer;
using Unity;
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;
using System.Printing;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using Plugin.Templates.UI;
using Plugin.Templates.UI.Errors;
using Plugin.Templates.UI.Generation;
using Templates.Engine;

namespace Quaneren.PatternSmith
{
	public partial class MainWindowContext : ObservableObject, IServiceProvider, IViewObtainer, IRecentItemHost, IDocumentHost
	{
        #region AutoNest

        #region AutoNestNestFabCommand

        /// <summary>
        /// Shared can-execute predicate for the three auto-nest commands. It returns false when no
        /// project document is active, when the document disallows nesting, when the project has no
        /// patterns, or when the document is in any mode other than ProjectEditing.
        /// </summary>
        private bool HasPatternsToAutonest()
        {
            if (!(this.DocumentManager.ActiveDocument is ProjectDocument doc)) return false;

            var canAutoNest = doc.CanNestPatterns;
            var hasPatterns = doc.Project.Patterns.Any();
            var isInProjectEditingMode = doc.EditingMode == EditingMode.ProjectEditing;

            return canAutoNest && hasPatterns && isInProjectEditingMode;
        }

        /// <summary>
        /// Created on first access and cached in the backing field, so bindings keep seeing the
        /// same command instance.
        /// </summary>
        public RelayCommand AutoNestNestFabCommand => _autoNestNestFabCommand ?? (_autoNestNestFabCommand = new RelayCommand(AutoNestWithNestFab, HasPatternsToAutonest));

        private bool IsNestFabInstalled()
        {
            return AutoNest.IsNestFabInstalled;
        }

        /// <summary>
        /// Installation is checked when the command runs, not in its predicate, so the command
        /// stays enabled and the user gets a message explaining why nothing happens.
        /// </summary>
        private void AutoNestWithNestFab()
        {
            if (!IsNestFabInstalled())
            {
                UniformMessageBox.ShowInformation(ApplicationContainer.MainWindow, Resources.NestFabNotAvailableMessage);
                return;
            }

            if (DocumentManager.ActiveDocument is ProjectDocument doc) doc.AutoNestWithNestFab();
        }

        #endregion

        #region AutoNestForgeCommand

        [Obfuscation(Exclude = false, Feature = "renaming", ApplyToMembers = false)]
        public RelayCommand AutoNestForgeCommand => _autoNestForgeCommand ?? (_autoNestForgeCommand = new RelayCommand(AutoNestWithForge, HasPatternsToAutonest));

        /// <summary>
        /// Shows the trial dialog if the plugin is locked. A trial use is deducted only when the
        /// document reports that the nest succeeded, so a run that returns false costs nothing.
        /// </summary>
        [Obfuscation(Exclude = false, ApplyToMembers = false)]
        private void AutoNestWithForge()
        {
            if (!(DocumentManager.ActiveDocument is ProjectDocument doc)) return;

            if (Rights.Management.IsPluginUnlocked(Rights.Forge, showPluginTrialDialog: true))
            {
                if (doc.AutoNestWithForge())
                {
                    Rights.Management.DecrementTrialUses(Rights.Forge);
                }
            }
        }

        /// <summary>
        /// Runs the same unlock query as the command action but with the trial dialog suppressed,
        /// so it can be asked without showing any UI.
        /// </summary>
        private bool IsForgeUnlocked()
        {
            return Rights.Management.IsPluginUnlocked(Rights.Forge, showPluginTrialDialog: false);
        }

        #endregion

        #region AutoNestScaposCommand

        [Obfuscation(Exclude = false, Feature = "renaming", ApplyToMembers = false)]
        public RelayCommand AutoNestScaposCommand => _autoNestScaposCommand ?? (_autoNestScaposCommand = new RelayCommand(AutoNestWithScapos, HasPatternsToAutonest));

        /// <summary>
        /// Returns false while an auto-nester is already running. Otherwise it maps the detected
        /// dongle type to a version, and only a version of zero or higher counts.
        /// </summary>
        private bool IsScaposInstalledAndNotRunning()
        {
            if (ScaposInterop.IsAutoNesterRunning) return false;

            var dongleType = AutoNest.GetScaposDongleVersion();
            var version = Rights.Management.GetScaposVersion(dongleType);
            return version >= 0;
        }

        /// <summary>
        /// Queries the dongle again on every read, and is Visible only for a dongle version of zero
        /// or higher.
        /// </summary>
        [Obfuscation(Exclude = false, ApplyToMembers = false)]
        public Visibility ScaposVisibility => GetVisibility(AutoNest.GetScaposDongleVersion() >= 0);

        [Obfuscation(Exclude = false, ApplyToMembers = false)]
        private void AutoNestWithScapos()
        {
            var dongleType = AutoNest.GetScaposDongleVersion();
            var license = Rights.Management.GetScaposLicense(dongleType);
            // The first three license outcomes stop with an error. ScaposDongleNeedsUpgrade only
            // warns and then breaks out to the nesting code, and any other value goes straight on.
            // For example, with the warning setting true and "do not show again" ticked, the
            // setting becomes false and later runs skip the message.
            switch (license)
            {
                case Rights.ScaposLicense.NoScaposAvailable:
                    UniformMessageBox.ShowError(Resources.NoScaposAvailable);
                    return;
                case Rights.ScaposLicense.UnsupportedScaposDongle:
                    UniformMessageBox.ShowError(Resources.UnsupportedScaposDongle);
                    return;
                case Rights.ScaposLicense.SubscriptionHasExpired:
                    UniformMessageBox.ShowError(Resources.ScaposSubscriptionHasExpired);
                    return;
                case Rights.ScaposLicense.ScaposDongleNeedsUpgrade:
                    if (AppSettings.Default.ShowScaposUpgradeWarning)
                    {
                        UniformMessageBox.ShowInformation(ApplicationContainer.MainWindow, Resources.ScaposDongleNeedsUpgrade, out var doNotShowAgain);
                        AppSettings.Default.ShowScaposUpgradeWarning = !doNotShowAgain;
                    }
                    break;
            }

            if (DocumentManager.ActiveDocument is ProjectDocument doc)
            {
                var scaposVersion = Rights.Management.GetScaposVersion(dongleType);

                // Compares against NT version 6.2. A version of 6.2 or 6.3 passes on the minor
                // check, 10.0 passes because its major exceeds 6, and 6.1 fails.
                bool IsWindows8OrHigher()
                {
                    var version = Environment.OSVersion.Version;
                    return version.Major > 6 || (version.Major == 6 && version.Minor >= 2);
                }

                // The save-first prompt appears only for an untitled, saveable project when both
                // the license and the permission settings allow saving. Whether the user answers
                // Yes or No, the nest below still runs.
                if (IsWindows8OrHigher() && Rights.Management.CanSaveProject && AppSettings.Default.PermissionSettings.AllowProjectSaving && doc.FileNameOnly.Equals(Quaneren.Presentation.Core.Properties.Resources.UntitledProjectName) && doc.CanSave())
                {
                    var saveFirst = UniformMessageBox.ShowWarning(Resources.ScaposCrashWarning, MessageBoxButton.YesNo);
                    if (saveFirst == MessageBoxResult.Yes)
                    {
                        SaveAs();
                    }
                }

                doc.AutoNestWithScapos(scaposVersion);
            }
        }

        #endregion

        #endregion AutoNest

        #region Plugins

        /// <summary>
        /// Builds a fresh snapshot of the culture, unit, tooltip and theme settings plus the rights
        /// manager on every call, so changes to AppSettings between plugin launches are picked up.
        /// </summary>
        private static PluginDialogSettings GetPluginSettings()
        {
            return new PluginDialogSettings(
                AppSettings.Default.UiCulture,
                AppSettings.Default.LengthUnits,
                AppSettings.Default.LengthUnitsDigitCount,
                AppSettings.Default.AngleUnits,
                AppSettings.Default.AreaUnits,
                AppSettings.Default.ToolTipInitialShowDelay,
                AppSettings.Default.SelectedThemeIndex,
                Rights.Management);
        }

        /// <summary>
        /// Removes itself on its first call, so it acts once per plugin window. Once the plugin's
        /// content has rendered, it swaps the splash banner's first text line to the "currently
        /// using" wording.
        /// </summary>
        private static void PluginWindow_ContentRendered(object sender, EventArgs e)
        {
            ((Window)sender).ContentRendered -= PluginWindow_ContentRendered;
            ApplicationContainer.Default.Resolve<UniformSplashBannerController>().Text1 = Resources.CurrentlyUsingWithColon;
        }

        #region Revolver

        [Obfuscation(Exclude = false, Feature = "renaming", ApplyToMembers = false)]
        public RelayCommand ShowRevolverCommand => _showRevolverCommand ?? (_showRevolverCommand = new RelayCommand(ShowRevolver, CanShowRevolver));

        /// <summary>
        /// Needs the project's ToolReferences and either a single-pattern project or at least one
        /// selected pattern, so ShowRevolver has a pattern to pick.
        /// </summary>
        private bool CanShowRevolver()
        {
            if (!(DocumentManager.ActiveDocument is ProjectDocument doc)) return false;
            return doc.CanAddPatterns &&
                   doc.EditingMode == EditingMode.ProjectEditing &&
                   doc.Project.ToolReferences != null &&
                   (doc.Project.Patterns.Count == 1 || doc.SelectedPatterns.Any());
        }

        private void ShowRevolver()
        {
            if (!(DocumentManager.ActiveDocument is ProjectDocument document)) return;

            // With exactly one pattern, that pattern is used even if nothing is selected.
            // Otherwise the first selected pattern is taken, and with none selected the method
            // returns.
            Pattern pattern = document.Project.Patterns.Count == 1
                ? document.Project.Patterns.FirstOrDefault()
                : document.SelectedPatterns.FirstOrDefault();

            if (pattern == null) return;
            if (!Rights.Management.IsPluginUnlocked(Rights.Revolver, showPluginTrialDialog: true)) return;

            var container = new RevolverDataContainer(
                AppSettings.Default.RevolverSettings,
                AppSettings.Default.ZoomFactor,
                document.ProjectDefinition.ToolMap);

            // The dialog is opened from the splash banner's callback. While it is open, the
            // document is in UsingExternalEditor, so every predicate here that requires
            // ProjectEditing reports false.
            ApplicationContainer.Default.Resolve<UniformSplashBannerController>().Show(
                BindImageExtension.Get("Revolver", 48, 48, null) as ImageSource,
                Resources.EnteringWithSpacedEllipsis,
                Resources.Revolver,
                new System.Action(() =>
                {
                    document.EditingMode = EditingMode.UsingExternalEditor;
                    var newPattern = RevolverDialog.Show(pattern, container, PluginWindow_ContentRendered);
                    document.EditingMode = EditingMode.ProjectEditing;

                    // A null result means there is nothing to import, so no trial use is charged.
                    if (newPattern == null) return;

                    Rights.Management.DecrementTrialUses(Rights.Revolver);

                    var importer = document.ProjectEditor.GetFeature<ImportPatternsFromPlugin>();
                    importer.ImportFromRevolver(newPattern);

                }));
        }

        #endregion

        #region Slicer

        [Obfuscation(Exclude = false, ApplyToMembers = false)]
        public RelayCommand ShowSlicerCommand => _showSlicerCommand ?? (_showSlicerCommand = new RelayCommand(ShowSlicer, CanShowSlicer));

        private bool CanShowSlicer()
        {
            if (!(DocumentManager.ActiveDocument is ProjectDocument doc)) return false;
            return doc.CanAddPatterns &&
                   doc.EditingMode == EditingMode.ProjectEditing &&
                   doc.Project.ToolReferences != null &&
                   (doc.Project.Patterns.Count == 1 || doc.SelectedPatterns.Any());
        }

        private void ShowSlicer()
        {
            // Checks the command's own can-execute condition again before touching the document,
            // and returns early if it no longer holds.
            if (!CanShowSlicer()) return;
            if (!(DocumentManager.ActiveDocument is ProjectDocument document)) return;

            var pattern = document.Project.Patterns.Count == 1
                ? document.Project.Patterns.FirstOrDefault()
                : document.SelectedPatterns.FirstOrDefault();

            if (pattern == null) return;

            if (!Rights.Management.IsPluginUnlocked(Rights.Slicer, showPluginTrialDialog: true)) return;

            var container = new SlicerDataContainer(
                AppSettings.Default.SlicerSettings,
                GetPluginSettings(),
                document.Project.ToolReferences,
                _sourcesService.ToolCollectionSource);

            // SlicerDialog supplies the pattern that is actually handed to the dialog. A null
            // result stops the launch before the banner appears and before any trial use.
            var finalPattern = SlicerDialog.GetPatternValidForSlicing(pattern, container.ToolReferences);
            if (finalPattern == null) return;

            ApplicationContainer.Default.Resolve<UniformSplashBannerController>().Show(
                BindImageExtension.Get("Slicer", 48, 48, null) as ImageSource,
                Resources.EnteringWithSpacedEllipsis,
                Resources.Slicer,
                new System.Action(() =>
                {
                    document.EditingMode = EditingMode.UsingExternalEditor;
                    var newPatterns = SlicerDialog.ShowDialog(container, finalPattern, PluginWindow_ContentRendered);
                    document.EditingMode = EditingMode.ProjectEditing;

                    // Both null and an empty result count as nothing produced, so the trial use
                    // and the import are skipped.
                    if (newPatterns == null || !newPatterns.Any()) return;

                    Rights.Management.DecrementTrialUses(Rights.Slicer);

                    var importer = document.ProjectEditor.GetFeature<ImportPatternsFromPlugin>();
                    importer.ImportFromSlicer(newPatterns);

                }));
        }

        #endregion Slicer

        #region PartLibrary

        /// <summary>
        /// Has no can-execute predicate, so the library is available whatever document is active.
        /// </summary>
        [Obfuscation(Exclude = false, ApplyToMembers = false)]
        public RelayCommand ShowPartLibraryCommand => _showPartLibraryCommand ?? (_showPartLibraryCommand = new RelayCommand(ShowPartLibrary));

        private static void ShowPartLibrary()
        {
            LibraryDialog.ShowDialog();
        }

        #endregion PartLibrary

        #region Templates

        [Obfuscation(Exclude = false, ApplyToMembers = false)]
        public RelayCommand ShowTemplatesCommand => _showTemplatesCommand ?? (_showTemplatesCommand = new RelayCommand(ShowTemplates, CanShowTemplates));

        /// <summary>
        /// Unlike Revolver and Slicer, this requires the document to allow pattern editing rather
        /// than adding. It needs at least one pattern but no selection.
        /// </summary>
        private bool CanShowTemplates()
        {
            if (!(DocumentManager.ActiveDocument is ProjectDocument doc)) return false;
            return doc.EditingMode == EditingMode.ProjectEditing &&
                   doc.Project.Patterns.Any() &&
                   doc.CanEditPatterns;
        }

        private void ShowTemplates()
        {
            if (!(DocumentManager.ActiveDocument is ProjectDocument tplDocument)) return;

            if (!Rights.Management.IsPluginUnlocked(Rights.Templates, showPluginTrialDialog: true)) return;

            Template template;
            try
            {
                // With no selection, validPatterns is null. With a selection, it holds the
                // persistent ids of the unselected patterns. In both cases the full pattern list
                // is still passed to GetTemplateFromDocument.
                var validPatterns = !tplDocument.SelectedPatterns.Any() ? null : (from pattern in tplDocument.ProjectEditor.Patterns.Unselected select pattern.PersistentId).ToList();
                template = TemplatesUtilities.GetTemplateFromDocument(tplDocument, tplDocument.Project.Patterns, out var errors, validPatterns);

                // Removed variables and pattern errors are shown, but the launch continues. An
                // exception instead shows its message and returns before the editing mode is
                // changed.
                if (errors.RemovedVariables.Any() || errors.PatternErrors.Any())
                {
                    RemovedDataDialog.ShowDialog(ApplicationContainer.MainWindow, errors);
                }
            }
            catch (Exception ex)
            {
                UniformMessageBox.ShowError(string.Format(Resources.TemplatesCouldntBeLaunchedError, ex.Message));
                return;
            }
            // From here on, the document stays in UsingExternalEditor. The mode is set back only
            // in the Accepted and Cancelled handlers below.
            tplDocument.EditingMode = EditingMode.UsingExternalEditor;

            var dataContainer = GetTemplatesDataContainer(tplDocument);

            // Held in a field so the event handlers can find and unsubscribe it.
            // CleanupTemplatesContainer sets it back to null.
            _templatesContainer = TemplatesDialog.SetupTemplatesEditingContainer(
                template,
                dataContainer,
                tplDocument.ProjectDefinition.ToolCollection,
                tplDocument.ProjectDefinition.ToolMap);

            _templatesContainer.Accepted += TemplatesContainer_Accepted;
            _templatesContainer.Cancelled += TemplatesContainer_Cancelled;

            ApplicationContainer.Default.Resolve<UniformSplashBannerController>().Show(
                BindImageExtension.Get("Templates", 48, 48, null) as ImageSource,
                Resources.EnteringWithSpacedEllipsis,
                Resources.Templates,
                new System.Action(() =>
                {
                    TemplatesDialog.Show(
                        _templatesContainer,
                        dataContainer,
                        PluginWindow_ContentRendered);
                }));
        }

        /// <summary>
        /// Pairs the document's file name with a temporary templates file path derived from the
        /// project and that file name. It then adds the shared plugin settings and the stored
        /// template settings.
        /// </summary>
        private static TemplatesDataContainer GetTemplatesDataContainer(ProjectDocumentBase document)
        {
            var info = new Plugin.Templates.UI.TemplateEditing.ProjectInfo(
                document.FileName,
                TemplatesUtilities.GetTemporaryTemplatesFilePath(document.Project, document.FileName));

            return new TemplatesDataContainer(
                info,
                GetPluginSettings(),
                AppSettings.Default.TemplatesSettings);
        }

        /// <summary>
        /// Ignores any data that is not a TemplateErrorResult. Only removed variables open the
        /// dialog; pattern errors alone do not.
        /// </summary>
        private static void HandleTplProjectEditorCompleted(object data)
        {
            if (!(data is TemplateErrorResult errorResult)) return;

            if (errorResult.RemovedVariables.Any())
            {
                RemovedDataDialog.ShowDialog(ApplicationContainer.MainWindow, errorResult);
            }
        }

        #region Templates Events

        /// <summary>
        /// Restores ProjectEditing on whichever project document is active when the event arrives,
        /// then cleans up in every case.
        /// </summary>
        private void TemplatesContainer_Cancelled(object sender, Plugin.Templates.UI.TemplateEditing.TemplatesClosedEventArgs args)
        {
            if (this.DocumentManager.ActiveDocument is ProjectDocument document)
            {
                document.EditingMode = EditingMode.ProjectEditing;
            }

            CleanupTemplatesContainer();
        }

        /// <summary>
        /// When no project document is active, cleanup still runs so the handlers are detached and
        /// the field is cleared.
        /// </summary>
        private void TemplatesContainer_Accepted(object sender, Plugin.Templates.UI.TemplateEditing.TemplatesClosedEventArgs args)
        {
            if (!(this.DocumentManager.ActiveDocument is ProjectDocument document))
            {
                CleanupTemplatesContainer();
                return;
            }

            document.EditingMode = EditingMode.ProjectEditing;
            // Marks the project as not persisted and refreshes the templates cache from the edited
            // document before the optional generation step.
            document.ProjectDefinition.Project.PersistenceState = Project.SavedState.NotPersisted;
            document.ProjectDefinition.TemplatesDataSource.UpdateCache(document);
            CleanupTemplatesContainer();

            if (args.Generate)
            {
                // Generated patterns are wrapped in a single PatternGenerationResult and placed in
                // a separate new project, leaving the current one untouched.
                CreateGeneratedTemplatePatternsProject(document.Project, new[] { new PatternGenerationResult(string.Empty, args.TemplatePatterns, null) });
            }
        }

        /// <summary>
        /// Charges a trial use, then builds a separate untitled document. The old project is only
        /// read, never changed.
        /// </summary>
        private void CreateGeneratedTemplatePatternsProject(Project oldProject, IReadOnlyCollection<PatternGenerationResult> results)
        {
            Rights.Management.DecrementTrialUses(Rights.Templates);

            MaterialCollection materials;
            // Material instances whose template is flagged IsHideMaterial are dropped. If every
            // instance is hidden, or there are none, the default material collection is used
            // instead. For example, with two instances of which one is hidden, the new collection
            // holds only the visible instance plus the non-hidden templates.
            if (oldProject.Materials.Instances.Any(i => !i.Template.IsHideMaterial))
            {
                materials = new MaterialCollection(
                    oldProject.Materials.Templates.Where(t => !t.IsHideMaterial),
                    oldProject.Materials.Instances.Where(i => !i.Template.IsHideMaterial));
            }
            else
            {
                var defaultMaterial = GetDefaultMaterialCollection(null, out _);
                materials = defaultMaterial;
            }

            // Copies the old project's groups into a new dictionary, then adds the group of each
            // result whose Group is not null. Dictionary.Add throws if an id is already present.
            var groups = new Dictionary<Guid, Group>(oldProject.PatternGroups);
            foreach (var group in results.Where(r => (r.Group != null)).Select(r => r.Group))
            {
                groups.Add(group.Id, group);
            }

            // Creates one empty nest per material instance, each named with the default resource
            // string.
            var nests = materials.Instances.Select(
                i => new Quaneren.Core.Nesting.Nest(
                    i, new List<Quaneren.Core.Nesting.Pattern.Copy>(), Quaneren.Presentation.Core.Properties.Resources.Default)).ToList();

            // Every result pattern is copied with MakePatternCopy. The first nest and its material
            // template are passed as the project's initial nest and template.
            var newProject = new PresentationProject(
                results.SelectMany(r => r.Patterns.Select(p => p.MakePatternCopy())),
                materials,
                nests,
                groups,
                oldProject.ToolReferences,
                Project.SavedState.NotPersisted,
                nests[0],
                nests[0].Material.Template);
            // Opens the built project as a new document under the untitled project name.
            CreateDocument(Quaneren.Presentation.Core.Properties.Resources.UntitledProjectName, newProject);
        }

        /// <summary>
        /// When a container exists, detaches both handlers and clears the field, so the next launch
        /// subscribes afresh. It then brings a minimized main window back as maximized.
        /// </summary>
        private void CleanupTemplatesContainer()
        {
            if (_templatesContainer != null)
            {
                _templatesContainer.Cancelled -= TemplatesContainer_Cancelled;
                _templatesContainer.Accepted -= TemplatesContainer_Accepted;
                _templatesContainer = null;
            }

            var window = ApplicationContainer.MainWindow;
            if (window.WindowState == WindowState.Minimized)
            {
                window.WindowState = WindowState.Maximized;
            }
        }

        #endregion Templates Events

        #region GenerateTemplatePatterns
        /// <summary>
        /// Created on first access and cached like the other commands, pairing the generation
        /// dialog with its own predicate.
        /// </summary>
        public RelayCommand GenerateTemplatePatternsCommand => _generateTemplatePatternsCommand ?? (_generateTemplatePatternsCommand = new RelayCommand(ShowGenerateTemplatePatternsDialog, CanShowGenerateTemplatePatternsDialog));
        #endregion GenerateTemplatePatterns

        #endregion Templates
        #endregion Plugins
	}
}
