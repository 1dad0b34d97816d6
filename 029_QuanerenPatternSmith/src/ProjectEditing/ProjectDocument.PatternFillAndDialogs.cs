/*
 * Provides the pattern and copy commands of the project document. These cover fill brushes for the
 * current pattern selection, the duplicate, array and mirror dialogs, and material constraints.
 * They also cover pattern operations such as rotation, box creation, scaling, combining,
 * extraction and notch or text editing. Selection is read fresh on each access through
 * SelectedPatterns and SelectedCopies, and the other members derive their state from those two.
 * Each command is created lazily on first access and cached in its backing field, with a Can
 * method as its enabled check. The generic duplicate, array and mirror commands dispatch on the
 * active view and editor focus to a pattern or copy variant, which checks its own guard again
 * before a modal window owned by the main window opens.
 */
using GalaSoft.MvvmLight.CommandWpf;
using Quaneren.Core;
using Quaneren.Core.Logging;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Grades;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Documents;
using Quaneren.Presentation.Nesting;
using Quaneren.Core.Nesting.Materials;
using Quaneren.PatternSmith.Composition;
using Quaneren.PatternSmith.ProjectEditing.Digitizing;
using Quaneren.PatternSmith.ProjectEditing.Duplicate;
using Quaneren.PatternSmith.ProjectEditing.Nesting;
using Quaneren.PatternSmith.ProjectEditing.Patterns;
using Quaneren.PatternSmith.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Quaneren.Plotting;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Plotting;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Project.Features;
using Color = System.Windows.Media.Color;

// ReSharper disable CompareOfFloatsByEqualityOperator

namespace Quaneren.PatternSmith.ProjectEditing
{
    public sealed partial class ProjectDocument : ProjectDocumentBase, INestDataQuerySource, IProjectFileSource,
        IProjectMaterialSource, IPatternOperationContainer
    {
        #region Patterns

        /// <summary>
        /// Maps a pattern's quota fill style to a "#"-prefixed hex string. It falls back to
        /// TransparentHexCode when the style has nothing to draw from: no current material
        /// template, no group entry for the pattern's Group key, or no grade property. A style
        /// value outside the handled cases throws ArgumentOutOfRangeException.
        /// </summary>
        private string GetPatternQuotaFillHexCode(Pattern pattern)
        {
            switch (pattern.QuotaFillColorStyle)
            {
                case PatternFillColorStyle.None:
                    return TransparentHexCode;
                case PatternFillColorStyle.Material:
                    // The Material style follows the document-wide CurrentMaterialTemplate, not
                    // anything stored on the pattern, so every pattern with this style gets the
                    // same code while that template is set.
                    return CurrentMaterialTemplate != null ? "#" + CurrentMaterialTemplate.Color.Color.GetHexCode() : TransparentHexCode;
                case PatternFillColorStyle.Custom:
                    return "#" + pattern.QuotaFillColor.Color.GetHexCode();
                case PatternFillColorStyle.Group:
                    // Group resolves from the pattern's Group key.
                    return Project.PatternGroups.TryGetValue(pattern.Group, out var group)
                        ? "#" + group.Color.Color.GetHexCode()
                        : TransparentHexCode;
                case PatternFillColorStyle.Grade:
                    // The grade colour comes from the PatternGradeProperty in the pattern's
                    // extended properties, and a pattern without one falls back to transparent.
                    var gradeProperty = pattern.ExtendedPatternProperties.GetProperty<PatternGradeProperty>();
                    return gradeProperty != null ? "#" + gradeProperty.Grade.Color.Color.GetHexCode() : TransparentHexCode;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Same mapping as the quota fill, but for copy fills. CopyFillColorStyle has no Material
        /// case, so a copy fill never follows the current material template.
        /// </summary>
        private string GetPatternCopyFillHexCode(Pattern pattern)
        {
            switch (pattern.CopyFillColorStyle)
            {
                case CopyFillColorStyle.None:
                    return TransparentHexCode;
                case CopyFillColorStyle.Custom:
                    return "#" + pattern.CopyFillColor.Color.GetHexCode();
                case CopyFillColorStyle.Group:
                    return Project.PatternGroups.TryGetValue(pattern.Group, out var group)
                        ? "#" + group.Color.Color.GetHexCode()
                        : TransparentHexCode;
                case CopyFillColorStyle.Grade:
                    var gradeProperty = pattern.ExtendedPatternProperties.GetProperty<PatternGradeProperty>();
                    return gradeProperty != null ? "#" + gradeProperty.Grade.Color.Color.GetHexCode() : TransparentHexCode;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Builds a horizontal brush with one equal-width, hard-edged band per colour. For three
        /// codes A, B and C: A goes at 0; index 1 gives offset 1/3 with stops A and B both at 1/3;
        /// index 2 gives offset 2/3 with B and C at 2/3; C is added at 1. So A covers 0 to 1/3, B
        /// covers 1/3 to 2/3 and C covers 2/3 to 1. At least one code is required, since
        /// hexCodes[0] is read unguarded.
        /// </summary>
        private static Brush BuildLinearGradientBrush(List<string> hexCodes)
        {
            var brush = new LinearGradientBrush
            {
                StartPoint = new Point(0, 0),
                EndPoint = new Point(1, 0)
            };
            // A string that converts to something other than a Color yields null from the as cast
            // and falls back to transparent. Every stop uses the same fallback.
            brush.GradientStops.Add(new GradientStop(ColorConverter.ConvertFromString(hexCodes[0]) as Color? ?? Colors.Transparent, 0));
            for (var index = 1; index < hexCodes.Count; index++)
            {
                // Putting the previous colour and the next colour at the same offset makes the
                // gradient jump between bands instead of blending across them.
                var firstColor = brush.GradientStops.Last().Color;
                var secondColor = ColorConverter.ConvertFromString(hexCodes[index]) as Color? ?? Colors.Transparent;
                var offset = (double)index / hexCodes.Count;
                brush.GradientStops.Add(new GradientStop(firstColor, offset));
                brush.GradientStops.Add(new GradientStop(secondColor, offset));
            }
            // The closing stop at offset 1 makes the last band run to the right edge.
            brush.GradientStops.Add(new GradientStop(ColorConverter.ConvertFromString(hexCodes.Last()) as Color? ?? Colors.Transparent, 1));
            return brush;
        }

        /// <summary>
        /// Gives one brush that sums up a chosen fill across the whole selection. It is transparent
        /// with nothing selected and solid when every selected pattern resolves to the same code.
        /// Otherwise it is the banded gradient, with one band per distinct code in selection order.
        /// </summary>
        private Brush GetPatternFillBrush(Func<Pattern, string> hexFunction)
        {
            if (SelectedPatterns.Count == 0)
            {
                return Brushes.Transparent;
            }
            // Distinct collapses identical codes, so ten patterns sharing two colours produce a
            // two-band brush. Because the selection is non-empty here, a count other than one
            // means two or more.
            var hexCodes = SelectedPatterns.Select(hexFunction).Distinct().ToList();
            return hexCodes.Count != 1
                ? BuildLinearGradientBrush(hexCodes)
                : new SolidColorBrush(ColorConverter.ConvertFromString(hexCodes[0]) as Color? ?? Colors.Transparent);
        }

        /// <summary>
        /// These three brushes are recomputed on each read from the current selection, each with
        /// its own hex mapping.
        /// </summary>
        public Brush SelectedPatternsNormalFillBrush => GetPatternFillBrush(GetPatternFillHexCode);

        public Brush SelectedPatternsQuotaFillBrush => GetPatternFillBrush(GetPatternQuotaFillHexCode);

        public Brush SelectedPatternsCopyFillBrush => GetPatternFillBrush(GetPatternCopyFillHexCode);

        /// <summary>
        /// A snapshot of the project editor's selection, rebuilt on every access, so each read in
        /// the Can methods and getters below queries the editor again.
        /// </summary>
        public IReadOnlyList<Pattern> SelectedPatterns => ProjectEditor.Patterns.GetRealOrVirtualSelected().ToReadOnly();

        /// <summary>
        /// Copies are kept per nest. When the current nest has no entry in NestEditor.Copies, an
        /// empty collection is returned, which makes AnyCopiesSelected false and disables the copy
        /// commands.
        /// </summary>
        public ReadOnlyCollection<Copy> SelectedCopies => NestEditor.Copies.ContainsKey(Project.CurrentNest)
            ? NestEditor.Copies[Project.CurrentNest].GetRealOrVirtualSelected().ToReadOnly()
            : new ReadOnlyCollection<Copy>(new List<Copy>());

        public bool AnyCopiesSelected => SelectedCopies.Any();

        private RelayCommand _showDuplicateDeltaCommand;

        /// <summary>
        /// The RelayCommand is built on first read and the cached instance is returned afterwards,
        /// so bindings always see the same object. All commands below follow the same lazy pattern.
        /// </summary>
        public RelayCommand ShowDuplicateDeltaCommand => _showDuplicateDeltaCommand ??
                                                         (_showDuplicateDeltaCommand =
                                                             new RelayCommand(ShowDuplicateDelta,
                                                                 CanShowDuplicateDelta));

        /// <summary>
        /// Routes to the pattern or copy version depending on which editor type is the ActiveView.
        /// If that editor lacks focus, or the view is neither type, nothing happens.
        /// </summary>
        private void ShowDuplicateDelta()
        {
            switch (ActiveView)
            {
                case IProjectEditor _:
                    if (ProjectEditor.HasFocus)
                    {
                        // The dialog method rechecks its own guard, which adds the requirement of
                        // a non-empty pattern selection to what CanShowDuplicateDelta checks.
                        ShowPatternDuplicateDeltaDialog();
                    }
                    break;
                case INestEditor _:
                    if (NestEditor.HasFocus)
                    {
                        // The copy variant is gated by IsNormalNestChangingFeatureEnabled and a
                        // copy selection, which CanShowDuplicateDelta does not check, so it may
                        // return without showing anything.
                        ShowCopyDuplicateDeltaDialog();
                    }
                    break;
            }
        }

        /// <summary>
        /// The enabled state covers only the broad condition; the selection checks live in the
        /// specific dialog methods.
        /// </summary>
        private bool CanShowDuplicateDelta() =>
            CanAddPatterns && EditingMode == EditingMode.ProjectEditing;

        /// <summary>
        /// Uses CanEditPatterns, whereas the duplicate and mirror routers use CanAddPatterns.
        /// </summary>
        private bool CanShowArray()
        {
            return CanEditPatterns && EditingMode == EditingMode.ProjectEditing;
        }

        private RelayCommand _showArrayCommand;

        public RelayCommand ShowArrayCommand => _showArrayCommand ??
                                                (_showArrayCommand = new RelayCommand(ShowArray, CanShowArray));

        /// <summary>
        /// Same dispatch as ShowDuplicateDelta. The pattern array needs exactly one selected
        /// pattern, which ShowPatternArrayDialog checks.
        /// </summary>
        private void ShowArray()
        {
            switch (ActiveView)
            {
                case IProjectEditor _:
                    if (ProjectEditor.HasFocus)
                    {
                        ShowPatternArrayDialog();
                    }
                    break;
                case INestEditor _:
                    if (NestEditor.HasFocus)
                    {
                        ShowCopyArrayDialog();
                    }
                    break;
            }
        }

        private RelayCommand _showMirrorCommand;

        public RelayCommand ShowMirrorCommand => _showMirrorCommand ??
                                                 (_showMirrorCommand = new RelayCommand(ShowMirror, CanShowMirror));

        /// <summary>
        /// Same dispatch as the other routers, this time to the two mirror dialogs.
        /// </summary>
        private void ShowMirror()
        {
            switch (ActiveView)
            {
                case IProjectEditor _:
                    if (ProjectEditor.HasFocus)
                    {
                        ShowPatternMirrorDialog();
                    }
                    break;
                case INestEditor _:
                    if (NestEditor.HasFocus)
                    {
                        ShowCopyMirrorDialog();
                    }
                    break;
            }
        }

        private bool CanShowMirror()
        {
            return CanAddPatterns && EditingMode == EditingMode.ProjectEditing;
        }

        private RelayCommand _showPatternMirrorCommand;

        public RelayCommand ShowPatternMirrorCommand => _showPatternMirrorCommand ??
                                                        (_showPatternMirrorCommand =
                                                            new RelayCommand(ShowPatternMirrorDialog,
                                                                CanShowPatternMirrorDialog));

        /// <summary>
        /// The guard is repeated here because ShowMirror calls this method directly, bypassing the
        /// command's CanExecute.
        /// </summary>
        private void ShowPatternMirrorDialog()
        {
            if (!CanShowPatternMirrorDialog())
            {
                return;
            }

            // ShowDialog blocks until the window closes. The PatternMirror view model receives
            // this document as its context.
            new MirrorWindow
            {
                Owner = ApplicationContainer.MainWindow,
                DataContext = new PatternMirror(this),
                HelpUrl = "https://help.docs.example/docs/patternsmith-11/project-window/patterns-tab/duplicate?section=duplicate-mirror"
            }.ShowDialog();
        }

        private bool CanShowPatternMirrorDialog()
        {
            return CanAddPatterns && SelectedPatterns.Count > 0;
        }

        private RelayCommand _showPatternDuplicateDeltaCommand;

        public RelayCommand ShowPatternDuplicateDeltaCommand => _showPatternDuplicateDeltaCommand ??
                                                                (_showPatternDuplicateDeltaCommand =
                                                                     new RelayCommand(ShowPatternDuplicateDeltaDialog,
                                                                         CanShowPatternDuplicateDeltaDialog));

        /// <summary>
        /// Same shape as the mirror dialog: a guard, then a modal window owned by the main window,
        /// with a PatternDuplicateDelta view model bound to this document.
        /// </summary>
        private void ShowPatternDuplicateDeltaDialog()
        {
            if (!CanShowPatternDuplicateDeltaDialog())
            {
                return;
            }

            new DuplicateDeltaWindow
            {
                Owner = ApplicationContainer.MainWindow,
                DataContext = new PatternDuplicateDelta(this),
                HelpUrl = "https://help.docs.example/docs/patternsmith-11/project-window/patterns-tab/duplicate?section=duplicate-delta"
            }.ShowDialog();
        }

        private bool CanShowPatternDuplicateDeltaDialog()
        {
            return CanAddPatterns && SelectedPatterns.Count > 0;
        }

        private RelayCommand _showPatternArrayCommand;

        public RelayCommand ShowPatternArrayCommand => _showPatternArrayCommand ??
                                                       (_showPatternArrayCommand =
                                                           new RelayCommand(ShowPatternArrayDialog,
                                                               CanShowPatternArrayDialog));

        /// <summary>
        /// Unlike the mirror and delta dialogs, the array requires a single selected pattern, and
        /// no help link is set on its window.
        /// </summary>
        private void ShowPatternArrayDialog()
        {
            if (!CanShowPatternArrayDialog())
            {
                return;
            }
            new PatternArrayWindow
            {
                Owner = ApplicationContainer.MainWindow,
                DataContext = new PatternArray(this)
            }.ShowDialog();
        }

        private bool CanShowPatternArrayDialog()
        {
            // Zero selected patterns, or more than one, disable the array.
            return CanEditPatterns && SelectedPatterns.Count == 1;
        }

        private RelayCommand _showCopyMirrorCommand;

        public RelayCommand ShowCopyMirrorCommand => _showCopyMirrorCommand ??
                                                     (_showCopyMirrorCommand = new RelayCommand(ShowCopyMirrorDialog,
                                                         CanShowCopyMirrorDialog));

        /// <summary>
        /// The copy dialogs are gated on the nest feature flag and on at least one selected copy in
        /// the current nest, instead of on the pattern flags.
        /// </summary>
        private void ShowCopyMirrorDialog()
        {
            if (!CanShowCopyMirrorDialog())
            {
                return;
            }

            new MirrorWindow
            {
                Owner = ApplicationContainer.MainWindow,
                DataContext = new CopyMirror(this),
                HelpUrl = "https://help.docs.example/docs/patternsmith-11/project-window/nesting-tab/duplicate?section=duplicate-mirror"
            }.ShowDialog();
        }

        private bool CanShowCopyMirrorDialog()
        {
            return IsNormalNestChangingFeatureEnabled && AnyCopiesSelected;
        }

        private RelayCommand _showCopyArrayCommand;

        public RelayCommand ShowCopyArrayCommand =>
            _showCopyArrayCommand ??
            (_showCopyArrayCommand = new RelayCommand(ShowCopyArrayDialog, CanShowCopyArrayDialog));

        /// <summary>
        /// The copy array opens its own window type with a CopyArray view model, and no help link
        /// is set.
        /// </summary>
        private void ShowCopyArrayDialog()
        {
            if (!CanShowCopyArrayDialog())
            {
                return;
            }

            new CopyArrayWindow
            {
                Owner = ApplicationContainer.MainWindow,
                DataContext = new CopyArray(this)
            }.ShowDialog();
        }

        private bool CanShowCopyArrayDialog()
        {
            return IsNormalNestChangingFeatureEnabled && AnyCopiesSelected;
        }

        private RelayCommand _showCopyDuplicateDeltaCommand;

        public RelayCommand ShowCopyDuplicateDeltaCommand =>
            _showCopyDuplicateDeltaCommand ??
            (_showCopyDuplicateDeltaCommand =
                new RelayCommand(ShowCopyDuplicateDeltaDialog, CanShowCopyDuplicateDeltaDialog));

        /// <summary>
        /// The copy delta reuses DuplicateDeltaWindow with the copy view model, so patterns and
        /// copies share this window type.
        /// </summary>
        private void ShowCopyDuplicateDeltaDialog()
        {
            if (!CanShowCopyDuplicateDeltaDialog())
            {
                return;
            }

            new DuplicateDeltaWindow
            {
                Owner = ApplicationContainer.MainWindow,
                DataContext = new CopyDuplicateDelta(this),
                HelpUrl = "https://help.docs.example/docs/patternsmith-11/project-window/nesting-tab/duplicate?section=duplicate-delta"
            }.ShowDialog();
        }

        private bool CanShowCopyDuplicateDeltaDialog()
        {
            return IsNormalNestChangingFeatureEnabled && AnyCopiesSelected;
        }

        /// <summary>
        /// Tri-state value. The getter returns false when nothing is selected; otherwise it returns
        /// whatever the EnforcePatternMaterial feature reports for the selection, which may be
        /// null.
        /// </summary>
        public bool? SelectedPatternsEnforceMaterial
        {
            get => SelectedPatterns.Count == 0 ? (bool?)false : ProjectEditor.GetFeature<EnforcePatternMaterial>().GetConstraint(SelectedPatterns);
            set
            {
                // Writes are ignored when nothing is selected.
                if (SelectedPatterns.Count == 0)
                {
                    return;
                }
                // A null value from the UI is treated as false.
                var bValue = value ?? false;
                // Ids are captured instead of pattern objects, so the deferred handler looks the
                // patterns up in Project.Patterns when it runs. Patterns that no longer exist by
                // then are skipped.
                var patternIds = SelectedPatterns.Select(p => p.PersistentId).ToList();
                // One-shot handler. It reapplies the same value on the next NestEditor state
                // change, then unsubscribes itself. The selection is captured now by id, so the
                // value is applied to the current versions of the patterns selected when it was set.
                void OnNestCurrentStateChanged(object sender, StateEventArgs args)
                {
                    var patterns = Project.Patterns.Where(p => patternIds.Contains(p.PersistentId)).ToList();
                    ProjectEditor.GetFeature<EnforcePatternMaterial>().SetConstraint(patterns, bValue, true);
                    RaisePropertyChanged(() => SelectedPatternsEnforceMaterial);//Need this so that the pattern's enforcedmaterial state updates
                    NestEditor.CurrentStateChanged -= OnNestCurrentStateChanged;
                }
                // The value is applied twice: once immediately below, and once more by the handler
                // on the next NestEditor state change.
                NestEditor.CurrentStateChanged += OnNestCurrentStateChanged;
                ProjectEditor.GetFeature<EnforcePatternMaterial>().SetConstraint(SelectedPatterns, bValue, true);
                RaisePropertyChanged(() => SelectedPatternsEnforceMaterial);//Need this so that the pattern's enforcedmaterial state updates
            }
        }

        /// <summary>
        /// The getter returns null when nothing is selected; otherwise it returns the material the
        /// ConstrainPatternMaterial feature reports for the selection.
        /// </summary>
        public MaterialTemplate SelectedPatternsMaterial
        {
            get => SelectedPatterns.Count == 0 ? null : ProjectEditor.GetFeature<ConstrainPatternMaterial>().GetConstraint(SelectedPatterns);
            set
            {
                if (SelectedPatterns.Count == 0)
                {
                    return;
                }
                // Unlike the enforce setter, the material is applied only once, with no deferred
                // reapply.
                ProjectEditor.GetFeature<ConstrainPatternMaterial>().SetConstraint(SelectedPatterns, value, true);
                RaisePropertyChanged(() => SelectedPatternsMaterial);//Need this so that the pattern's material state updates
            }
        }

        /// <summary>
        /// The fill colour dialog receives the whole document, not just the selection.
        /// </summary>
        private void ShowFillColorsDialog() => FillColorDialog.ShowDialog(this);

        private bool CanShowFillColorsDialog() => CanEditPatterns && SelectedPatterns.Any();

        private RelayCommand _showFillColorsDialogCommand;
        public RelayCommand ShowFillColorsDialogCommand => _showFillColorsDialogCommand ?? (
            _showFillColorsDialogCommand = new RelayCommand(ShowFillColorsDialog, CanShowFillColorsDialog));

        /// <summary>
        /// Visibility follows the same condition as the command's enabled state: editable patterns
        /// and a non-empty selection.
        /// </summary>
        public Visibility ModifyFillColorsVisibility => this.GetVisibility(CanShowFillColorsDialog());

        /// <summary>
        /// Hands the current selection to the RotatePatterns feature's Reset. There is no guard
        /// here, so it relies on the command's CanExecute.
        /// </summary>
        private void ResetPatternRotation()
        {
            ProjectEditor.GetFeature<RotatePatterns>().Reset(SelectedPatterns);
        }

        private bool CanResetPatternRotation()
        {
            return CanEditPatterns && SelectedPatterns.Any();
        }

        private RelayCommand _resetPatternRotationCommand = null;
        public RelayCommand ResetPatternRotationCommand =>
            _resetPatternRotationCommand ??
            (_resetPatternRotationCommand = new RelayCommand(ResetPatternRotation, CanResetPatternRotation));

        /// <summary>
        /// The string argument is parsed with AsDouble and passed through CallabexMath.ToRadians. Only
        /// CanRotatePatterns checks it with IsDouble, so Execute itself has no guard.
        /// </summary>
        private void RotatePatterns(string angle)
        {
            ProjectEditor.GetFeature<RotatePatterns>().Rotate(SelectedPatterns, CallabexMath.ToRadians(angle.AsDouble()), true);
        }

        /// <summary>
        /// The parameter must parse as a double for the command to be enabled. For example, "90"
        /// enables it and "abc" disables it.
        /// </summary>
        private bool CanRotatePatterns(string angle)
        {
            return CanEditPatterns && SelectedPatterns.Any() && angle.IsDouble();
        }

        private RelayCommand<string> _rotatePatternsCommand = null;
        public RelayCommand<string> RotatePatternsCommand =>
            _rotatePatternsCommand ??
            (_rotatePatternsCommand = new RelayCommand<string>(RotatePatterns, CanRotatePatterns));

        private RelayCommand _digitizePatternCommand;

        public RelayCommand DigitizePatternCommand => _digitizePatternCommand ?? (_digitizePatternCommand =
            new RelayCommand(DigitizePattern, CanDigitizePattern));

        /// <summary>
        /// Needs a plotter from _plotterManager. Without one, an information message is shown and
        /// nothing else happens.
        /// </summary>
        private void DigitizePattern()
        {
            if (_plotterManager.Plotter == null)
            {
                UniformMessageBox.ShowInformation(Resources.NoPlotterMessage);
                return;
            }

            // The import runs only when the dialog returns true, and it hands the out pattern to
            // the ImportPatternsFromPlugin feature.
            if (DigitizePatternDialog.ShowDialog(_plotterManager.Plotter, ProjectDefinition, SettingsSource, out var digitizingPattern))
            {
                ProjectEditor.GetFeature<ImportPatternsFromPlugin>().ImportFromDigitizing(digitizingPattern);
            }
        }

        private bool CanDigitizePattern()
        {
            return CanAddPatterns;
        }

        /// <summary>
        /// The guard is checked in the method body as well as in the command's CanExecute.
        /// </summary>
        private void CreateBoxPattern()
        {
            if (!CanCreateBoxPattern())
            {
                return;
            }

            ProjectEditor.GetFeature<CreateBoxPattern>().CreatePattern();
        }

        private bool CanCreateBoxPattern()
        {
            return CanAddPatterns && EditingMode == EditingMode.ProjectEditing;
        }

        private RelayCommand _createBoxPatternCommand;
        public RelayCommand CreateBoxPatternCommand => _createBoxPatternCommand ?? (
            _createBoxPatternCommand = new RelayCommand(CreateBoxPattern, CanCreateBoxPattern));

        /// <summary>
        /// Requires editable patterns, project editing mode and at least one selected pattern. The
        /// same check also drives ScalePatternsVisibility and the context menu separator.
        /// </summary>
        private bool CanScalePatterns()
        {
            return CanEditPatterns && EditingMode == EditingMode.ProjectEditing && SelectedPatterns.Any();
        }

        private void ScalePatterns()
        {
            if (!CanScalePatterns())
            {
                return;
            }

            // The ScalePatterns feature shows its own dialog; this method passes it no selection.
            ProjectEditor.GetFeature<ScalePatterns>().ShowDialog();
        }

        private RelayCommand _scalePatternsCommand;
        public RelayCommand ScalePatternsCommand => _scalePatternsCommand ?? (
            _scalePatternsCommand = new RelayCommand(ScalePatterns, CanScalePatterns));

        public Visibility ScalePatternsVisibility => this.GetVisibility(CanScalePatterns());

        /// <summary>
        /// No guard here; it relies on the command's CanCombineSelectedPatterns, which requires at
        /// least two selected patterns.
        /// </summary>
        private void CombineSelectedPatterns()
        {
            ProjectEditor.GetFeature<CombinePatterns>().Combine(SelectedPatterns);
        }

        private bool CanCombineSelectedPatterns()
        {
            return CanEditPatterns && EditingMode == EditingMode.ProjectEditing &&
                   SelectedPatterns.Count > 1;
        }

        private RelayCommand _combineSelectedPatternsCommand;

        public RelayCommand CombineSelectedPatternsCommand => _combineSelectedPatternsCommand ??
                                                              (_combineSelectedPatternsCommand =
                                                                  new RelayCommand(
                                                                      CombineSelectedPatterns,
                                                                      CanCombineSelectedPatterns));

        public Visibility CombinePatternsVisibility => this.GetVisibility(CanCombineSelectedPatterns());

        /// <summary>
        /// The separator is visible when at least one of the combine or scale entries is available.
        /// </summary>
        public Visibility PatternContextMenuSeparatorVisibility =>
            this.GetVisibility(CanCombineSelectedPatterns() || CanScalePatterns());

        private void ExtractPatterns()
        {
            if (!CanExtractPatterns())
            {
                return;
            }

            // Passes only the first selected pattern to the feature, together with the main
            // window. The guard requires IsOnePatternSelected first.
            ProjectEditor.GetFeature<ExtractPatterns>().Extract(SelectedPatterns.First(), ApplicationContainer.MainWindow);
        }

        private bool CanExtractPatterns()
        {
            return CanEditPatterns && EditingMode == EditingMode.ProjectEditing &&
                   IsOnePatternSelected;
        }

        private RelayCommand _extractPatternsCommand;
        public RelayCommand ExtractPatternsCommand => _extractPatternsCommand ?? (
            _extractPatternsCommand = new RelayCommand(ExtractPatterns, CanExtractPatterns));

        private void ReplacePatternNotches()
        {
            if (!CanReplacePatternNotches())
            {
                return;
            }

            // With nothing selected, every project pattern is passed. The list is a new copy, so
            // the dialog gets its own collection.
            var patterns = new List<Pattern>(SelectedPatterns.Count > 0 ? SelectedPatterns : Project.Patterns);
            ProjectEditor.GetFeature<ReplaceNotches>() .ShowDialog(patterns);
        }

        private bool CanReplacePatternNotches()
        {
            // Enabled when the project has any pattern or any pattern is selected, which matches
            // the fallback in ReplacePatternNotches.
            return CanEditPatterns && EditingMode == EditingMode.ProjectEditing &&
                   (Project.Patterns.Count > 0 || SelectedPatterns.Any());
        }

        private RelayCommand _replacePatternNotchesCommand;

        public RelayCommand ReplacePatternNotchesCommand => _replacePatternNotchesCommand ??
                                                            (_replacePatternNotchesCommand =
                                                                new RelayCommand(
                                                                    ReplacePatternNotches,
                                                                    CanReplacePatternNotches));

        public Visibility ModifyNotchesVisibility => this.GetVisibility(CanReplacePatternNotches());

        private void ModifyPatternText()
        {
            if (!CanModifyPatternText())
            {
                return;
            }

            // Uses the same fallback to all project patterns as notch replacement, but passes the
            // collection directly without copying it, together with AppSettings.Default.
            var patterns = SelectedPatterns.Count > 0 ? SelectedPatterns : Project.Patterns;
            ProjectEditor.GetFeature<ModifyTextEntities>().ShowDialog(patterns, AppSettings.Default);
        }

        #endregion
    }
}
