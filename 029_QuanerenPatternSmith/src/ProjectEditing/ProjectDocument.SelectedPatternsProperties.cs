/*
 * Exposes the current pattern selection to the UI as bindable properties and lazily created
 * commands. Each getter returns a neutral value when SelectedPatterns is empty (an empty string,
 * false, -1 or null); otherwise it asks the matching feature from ProjectEditor.GetFeature for the
 * combined value of the selection, or computes it directly from the patterns. Setters also stop on
 * an empty selection or on text that will not parse, then pass the value to the same feature, and
 * several raise their own change notification afterwards. Most text is parsed and formatted with
 * the invariant culture, but quotas use the current culture. A helper maps a pattern's fill style
 * to a hex colour string.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.IO.Packaging;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using System.Xml.XPath;
using ActiproSoftware.Windows.Controls.Docking;
using Quaneren.Common.UI;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Grades;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Plotting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Documents;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Nesting;
using Quaneren.Presentation.Pattern;
using Quaneren.Presentation.Project;
using Quaneren.Presentation.Project.Features;
using Quaneren.Vision;
using GalaSoft.MvvmLight.CommandWpf;
using Google.Protobuf.Collections;
using Microsoft.Win32;
using Unity;
using static System.Windows.Forms.LinkLabel;
using Colors = System.Windows.Media.Colors;
using Group = Quaneren.Core.Group;
using Path = System.IO.Path;
using System.Windows.Shapes;
using Quaneren.Presentation.Core.ExtensionMethods;
using ColorExtensions = Quaneren.Presentation.Core.ExtensionMethods.ColorExtensions;

namespace Quaneren.PatternSmith.ProjectEditing
{
    using Plugin.HideShot.Features;

    /// <summary>Document for a Pattern Smith project.</summary>
    /// <seealso cref="ProjectDocumentBase" />
    /// <seealso cref="INestDataQuerySource" />
    /// <seealso cref="IProjectFileSource" />
    /// <seealso cref="IProjectMaterialSource" />
    /// <seealso cref="IPatternOperationContainer" />
    public sealed partial class ProjectDocument :
        ProjectDocumentBase,
        INestDataQuerySource,
        IProjectFileSource,
        IProjectMaterialSource,
        IPatternOperationContainer
    {
		#region Properties

		/// <summary>
		/// The dialog hands back the group lists from before and after the edit; if it returns
		/// false, nothing is changed. Brushes for the new groups are registered before the groups
		/// are replaced. Null entries are removed only from the list given to AddGroupBrushes.
		/// </summary>
		private void ShowPlacementGroupDialog()
		{
			if (!Patterns.PlacementGroupDialog.ShowDialog(this, out var oldPatternGroups, out var newPatternGroups))
			{
				return;
			}

			ProjectEditor.AddGroupBrushes(newPatternGroups
				.Where(g => g != null)
				.ToList()
				.AsReadOnly());

			// The full old and new lists, including any null entries, go both to ReplaceGroups and
			// to the ChangePlacementGroupReport that describes the change.
			ProjectEditor.ReplaceGroups(oldPatternGroups, newPatternGroups,
				new ChangePlacementGroupReport(
					oldPatternGroups,
					newPatternGroups
				));
		}

		private bool CanShowPlacementGroupDialog() => CanEditPatterns;

		#region ArrangePatternsByGroup
		/// <summary>
		/// The ?? assignment creates the command on the first read and returns that same instance
		/// on every later read. RemovePatternGrade depends on this when it calls
		/// RaiseCanExecuteChanged on the instance the UI is bound to.
		/// </summary>
		public RelayCommand ArrangePatternsByGroupCommand
		{
			get
			{
				return _arrangePatternsByGroupCommand ??
				       (_arrangePatternsByGroupCommand = new RelayCommand(ArrangePatternsByGroup, CanArrangePatternsByGroup));
			}
		}

		private void ArrangePatternsByGroup() =>
			ProjectEditor.GetFeature<ChangePlacementGroup>()!.ArrangePatternsByGroup();

		private bool CanArrangePatternsByGroup() => CanChangePatternLocation;
		#endregion

		#region SelectAllInGroup
		public RelayCommand SelectAllInGroupCommand
		{
			get
			{
				return _selectAllInGroupCommand ??
				       (_selectAllInGroupCommand = new RelayCommand(SelectAllInGroup, CanSelectAllInGroup));
			}
		}

		/// <summary>
		/// Uses _selectedPatternsPlacementGroupIndex as an index into PatternGroups. The
		/// can-execute check only allows this when that index is not negative and there is at least
		/// one group and one project pattern.
		/// </summary>
		private void SelectAllInGroup() =>
			ProjectEditor.GetFeature<ChangePlacementGroup>()!.SelectAllInGroup(PatternGroups[_selectedPatternsPlacementGroupIndex]);

		private bool CanSelectAllInGroup() =>
			_selectedPatternsPlacementGroupIndex >= 0 && PatternGroups.Any() && Project.Patterns.Any();
		#endregion

		#region ClearPatternsPlacementGroup
		public RelayCommand ClearPatternsPlacementGroupCommand
		{
			get
			{
				return _clearPatternsPlacementGroupCommand ??
				       (_clearPatternsPlacementGroupCommand = new RelayCommand(ClearPatternsPlacementGroup, CanClearPatternsPlacementGroup));
			}
		}

		private void ClearPatternsPlacementGroup() =>
			ProjectEditor.GetFeature<ChangePlacementGroup>()!.ClearGroup(SelectedPatterns);

		/// <summary>
		/// Enabled only when patterns can be edited, something is selected, and at least one
		/// selected pattern has a Group other than Guid.Empty. The code treats Guid.Empty as "no
		/// group", so clearing already ungrouped patterns stays disabled.
		/// </summary>
		private bool CanClearPatternsPlacementGroup()
		{
			if (CanEditPatterns && SelectedPatterns.Count > 0)
			{
				return SelectedPatterns.Any(p => p.Group != Guid.Empty);
			}

			return false;
		}
		#endregion

		#region IsSelectedPatternsNestable
		/// <summary>
		/// A three-state value. An empty selection reads as false. Otherwise the getter passes
		/// through whatever bool? GetNestability returns. The setter turns null into false, so
		/// setting the indeterminate state marks every selected pattern as not nestable.
		/// </summary>
		public bool? IsSelectedPatternsNestable
		{
			get
			{
				if (SelectedPatterns.Count.Equals(0))
				{
					return false;
				}

				return ProjectEditor.GetFeature<ChangePatternNestability>().GetNestability(SelectedPatterns);
			}

			set
			{
				if (SelectedPatterns.Count.Equals(0))
				{
					return;
				}

				ProjectEditor.GetFeature<ChangePatternNestability>().SetNestability(SelectedPatterns, value ?? false);
			}
		}

		/// <summary>
		/// Gives context menu items, which need a plain bool, a two-state view. A null from
		/// IsSelectedPatternsNestable is shown as false.
		/// </summary>
		public bool IsSelectedPatternsNestableContextMenu
		{
			get => IsSelectedPatternsNestable ?? false;
			set => IsSelectedPatternsNestable = value;
		}
		#endregion

		#region SelectedPatternsCopyRotation
		/// <summary>
		/// With nothing selected, the getter returns the enum value cast from -1 as an empty
		/// marker. Otherwise the feature supplies the copy rotation type for the selection.
		/// </summary>
		public RotationType SelectedPatternsCopyRotationType
		{
			get
			{
				if (SelectedPatterns.Count == 0)
				{
					return (RotationType) (-1);
				}

				return ProjectEditor.GetFeature<ConstrainPatternInitialCopyRotation>()!
					.GetCopyRotationType(SelectedPatterns);
			}

			set
			{
				if (SelectedPatterns.Count == 0)
				{
					return;
				}

				ProjectEditor.GetFeature<ConstrainPatternInitialCopyRotation>()!
					.SetCopyRotationType(SelectedPatterns, value);
			}
		}

		/// <summary>
		/// The getter formats the feature's combined rotation value with the invariant culture. The
		/// setter parses with invariant number formatting and passes the angle through
		/// DoubleExtensions.ConstrainAngle before storing it. It then raises a change notification
		/// so the bound text re-reads the stored value, which can differ from the text that was
		/// typed.
		/// </summary>
		public string SelectedPatternsCopyRotationValue
		{
			get
			{
				if (SelectedPatterns.Count == 0)
				{
					return "";
				}

				var copyRotationValue = ProjectEditor.GetFeature<ConstrainPatternInitialCopyRotation>()!
					.GetRotationValue(SelectedPatterns);

				return copyRotationValue.ToString(CultureInfo.InvariantCulture);
			}

			set
			{
				if (SelectedPatterns.Count == 0)
				{
					return;
				}

				if (!value.TryParse(NumberFormatInfo.InvariantInfo, out var copyRotationValue))
				{
					return;
				}

				ProjectEditor.GetFeature<ConstrainPatternInitialCopyRotation>()!
					.SetCopyRotationValue(
						SelectedPatterns,
						DoubleExtensions.ConstrainAngle(
							copyRotationValue,
							true
						)
					);

				RaisePropertyChanged(() => SelectedPatternsCopyRotationValue);
			}
		}
		#endregion

		#region SelectedPatternsRotationConstraint
		/// <summary>
		/// -1 means no constraint can be shown. The setter ignores -1 as well as an empty
		/// selection, so a control that clears its selection does not write a constraint.
		/// </summary>
		public int SelectedPatternsRotationConstraintIndex
		{
			get
			{
				if (SelectedPatterns.Count == 0)
				{
					return -1;
				}

				return ProjectEditor.GetFeature<ConstrainPatternRotation>()!.GetConstraint(SelectedPatterns);
			}

			set
			{
				if (SelectedPatterns.Count == 0 || value == -1)
				{
					return;
				}

				ProjectEditor.GetFeature<ConstrainPatternRotation>()!.SetConstraint(SelectedPatterns, value);
			}
		}

		/// <summary>
		/// This and the four properties after it map constraint indices 0 to 4 onto separate
		/// radio-style booleans. Each setter acts only on true, so when a sibling button is
		/// unchecked and sends false, the constraint chosen by the checked one is not undone.
		/// </summary>
		public bool IsAnyRotationOnSelectedPatterns
		{
			get => SelectedPatternsRotationConstraintIndex == 0;

			set
			{
				if (value)
				{
					SelectedPatternsRotationConstraintIndex = 0;
				}
			}
		}

		public bool IsNoRotationOnSelectedPatterns
		{
			get => SelectedPatternsRotationConstraintIndex == 1;

			set
			{
				if (value)
				{
					SelectedPatternsRotationConstraintIndex = 1;
				}
			}
		}

		public bool IsEighthRotationOnSelectedPatterns
		{
			get => SelectedPatternsRotationConstraintIndex == 2;

			set
			{
				if (value)
				{
					SelectedPatternsRotationConstraintIndex = 2;
				}
			}
		}

		public bool IsQuarterRotationOnSelectedPatterns
		{
			get => SelectedPatternsRotationConstraintIndex == 3;

			set
			{
				if (value)
				{
					SelectedPatternsRotationConstraintIndex = 3;
				}
			}
		}

		public bool IsHalfRotationOnSelectedPatterns
		{
			get => SelectedPatternsRotationConstraintIndex == 4;

			set
			{
				if (value)
				{
					SelectedPatternsRotationConstraintIndex = 4;
				}
			}
		}
		#endregion

		#region SelectedPatternsTilt
		/// <summary>
		/// Tilt is locked only for constraint indices 0 and 1. Every other index allows tilt
		/// editing, including -1 for an empty selection.
		/// </summary>
		public bool CanEditTiltOnSelectedPatterns => SelectedPatternsRotationConstraintIndex switch
		{
			0 => false,
			1 => false,
			_ => true
		};

		/// <summary>
		/// A negative tilt from the feature is shown as an empty box rather than a number. A typed
		/// angle is parsed with invariant formatting and passed through ConstrainAngle before it is
		/// stored.
		/// </summary>
		public string SelectedPatternsTilt
		{
			get
			{
				if (SelectedPatterns.Count == 0)
				{
					return string.Empty;
				}

				var tilt = ProjectEditor.GetFeature<ConstrainPatternRotation>()!
					.GetConstraintTilt(SelectedPatterns);

				return tilt >= 0 ? tilt.ToString(CultureInfo.InvariantCulture) : string.Empty;
			}

			set
			{
				if (SelectedPatterns.Count == 0)
				{
					return;
				}

				if (!value.TryParse(NumberFormatInfo.InvariantInfo, out var angle))
				{
					return;
				}

				ProjectEditor.GetFeature<ConstrainPatternRotation>()!
					.SetConstraintTilt(
						SelectedPatterns,
						DoubleExtensions.ConstrainAngle(
							angle,
							true
						)
					);

				RaisePropertyChanged(() => SelectedPatternsTilt);
			}
		}
		#endregion

		#region SelectedPatternsQuota
		/// <summary>
		/// A quota of -1 from the feature is shown as empty. The setter parses with
		/// NumberStyles.Any in the current culture, so under en-US "1,000" becomes 1000. Negative
		/// results are ignored rather than stored.
		/// </summary>
		public string SelectedPatternsQuota
		{
			get
			{
				if (SelectedPatterns.Count == 0)
				{
					return "";
				}

				var quota = ProjectEditor.GetFeature<ConstrainPatternQuota>()!.GetConstraint(SelectedPatterns);
				return quota == -1 ? "" : quota.ToString();
			}

			set
			{
				if (SelectedPatterns.Count == 0)
				{
					return;
				}

				if (!int.TryParse(value, NumberStyles.Any, CultureInfo.CurrentCulture, out var quota))
				{
					return;
				}

				if (quota < 0)
				{
					return;
				}

				ProjectEditor.GetFeature<ConstrainPatternQuota>()!.SetConstraint(SelectedPatterns, quota);
				RaisePropertyChanged(() => SelectedPatternsQuota);
			}
		}

		/// <summary>
		/// Works like SelectedPatternsQuota, but for the quota multiplier: -1 is shown as empty,
		/// parsing uses the current culture, and negative values are ignored.
		/// </summary>
		public string SelectedPatternsQuotaMultiplier
		{
			get
			{
				if (SelectedPatterns.Count == 0)
				{
					return "";
				}

				var multiplier = ProjectEditor.GetFeature<ConstrainPatternQuotaMultiplier>()!.GetConstraint(SelectedPatterns);
				return multiplier == -1 ? "" : multiplier.ToString();
			}

			set
			{
				if (SelectedPatterns.Count == 0)
				{
					return;
				}

				if (!int.TryParse(value, NumberStyles.Any, CultureInfo.CurrentCulture, out var multiplier))
				{
					return;
				}

				if (multiplier < 0)
				{
					return;
				}

				ProjectEditor.GetFeature<ConstrainPatternQuotaMultiplier>()!.SetConstraint(SelectedPatterns, multiplier);
				RaisePropertyChanged(() => SelectedPatternsQuotaMultiplier);
			}
		}

		/// <summary>
		/// An empty selection reads as false. In the setter, a null from a three-state control is
		/// stored as false for every selected pattern.
		/// </summary>
		public bool? SelectedPatternsEnforceQuotas
		{
			get
			{
				if (SelectedPatterns.Count == 0)
				{
					return false;
				}

				return ProjectEditor.GetFeature<EnforcePatternQuotas>()!.GetConstraint(SelectedPatterns);
			}

			set
			{
				if (SelectedPatterns.Count == 0)
				{
					return;
				}

				ProjectEditor.GetFeature<EnforcePatternQuotas>()!.SetConstraint(SelectedPatterns, value ?? false);
				RaisePropertyChanged(() => SelectedPatternsEnforceQuotas);
			}
		}

		/// <summary>
		/// Read-only. Each selected pattern's count is looked up in Project.PatternCutCounts by
		/// PersistentId. A number is shown only when every count is the same: counts 2, 2, 2 show
		/// "2", and counts 2 and 3 show an empty string.
		/// </summary>
		public string SelectedPatternsCutCount
		{
			get
			{
				if (SelectedPatterns.Count == 0)
				{
					return "";
				}

				var cutCounts = SelectedPatterns.Select(p => Project.PatternCutCounts[p.PersistentId]).Distinct().ToList();

				if (cutCounts.Count != 1)
				{
					return "";
				}

				return cutCounts[0].ToString();
			}
		}
		#endregion

		#region SelectedPatternsLocation
		/// <summary>
		/// Shows X only when all selected patterns share exactly the same X, since Distinct
		/// compares the doubles exactly; otherwise it shows an empty string. The parsed value is
		/// passed to TranslatePatterns along the X axis for the whole selection.
		/// </summary>
		public string SelectedPatternsLocationX
		{
			get
			{
				if (SelectedPatterns.Count == 0)
				{
					return "";
				}

				var xValues = SelectedPatterns
					.Select(p => p.Location.X)
					.Distinct()
					.ToList();

				if (xValues.Count != 1)
				{
					return "";
				}

				return xValues.First().ToString(CultureInfo.InvariantCulture);
			}

			set
			{
				if (SelectedPatterns.Count == 0)
				{
					return;
				}

				if (!value.TryParse(NumberFormatInfo.InvariantInfo, out var newLocation))
				{
					return;
				}

				ProjectEditor.GetFeature<TranslatePatterns>()!
					.Translate(SelectedPatterns, Axis.X, newLocation);
				RaisePropertyChanged(() => SelectedPatternsLocationX);
			}
		}

		/// <summary>
		/// The Y counterpart of SelectedPatternsLocationX: a common Y is shown only when all
		/// patterns share it exactly, and the parsed value goes to TranslatePatterns along the Y
		/// axis.
		/// </summary>
		public string SelectedPatternsLocationY
		{
			get
			{
				if (SelectedPatterns.Count == 0)
				{
					return "";
				}

				var yValues = SelectedPatterns
					.Select(p => p.Location.Y)
					.Distinct()
					.ToList();

				if (yValues.Count != 1)
				{
					return "";
				}

				return yValues.First().ToString(CultureInfo.InvariantCulture);
			}

			set
			{
				if (SelectedPatterns.Count == 0)
				{
					return;
				}

				if (!value.TryParse(NumberFormatInfo.InvariantInfo, out var newLocation))
				{
					return;
				}

				ProjectEditor.GetFeature<TranslatePatterns>()!
					.Translate(SelectedPatterns, Axis.Y, newLocation);
				RaisePropertyChanged(() => SelectedPatternsLocationY);
			}
		}
		#endregion

		#region SelectedPatternsRotation
		/// <summary>
		/// A value is shown only when every selected pattern has exactly the same Rotation. In the
		/// setter, any input within 0.001 of 2π is stored as 0, so typing 6.2832 sets the rotation
		/// to 0.0.
		/// </summary>
		public string SelectedPatternsRotation
		{
			get
			{
				if (SelectedPatterns.Count == 0)
				{
					return "";
				}

				var rValues = SelectedPatterns
					.Select(p => p.Rotation)
					.Distinct()
					.ToList();

				if (rValues.Count != 1)
				{
					return "";
				}

				return rValues.First().ToString(CultureInfo.InvariantCulture);
			}

			set
			{
				if (SelectedPatterns.Count == 0)
				{
					return;
				}

				if (!value.TryParse(NumberFormatInfo.InvariantInfo, out var newRotation))
				{
					return;
				}

				if (Math.Abs(newRotation - 2 * Math.PI) < 0.001)
				{
					newRotation = 0.0;
				}

				ProjectEditor.GetFeature<RotatePatterns>()!.RotateDirectly(SelectedPatterns, newRotation);
				RaisePropertyChanged(() => SelectedPatternsRotation);
			}
		}
		#endregion

		#region SelectedPatternsPerimeter
		/// <summary>
		/// Adds up the arc length of each selected pattern's perimeter and formats the total with
		/// the invariant culture, without rounding.
		/// </summary>
		public string SelectedPatternsPerimeter
		{
			get
			{
				if (SelectedPatterns.Count == 0)
				{
					return "";
				}

				var perimeter =
					SelectedPatterns.Sum(p => p.GetPerimeter().GetArcLength());

				return perimeter.ToString(CultureInfo.InvariantCulture);
			}
		}
		#endregion

		#region SelectedPatternsArea
		/// <summary>
		/// Sums the native areas, converts the total once through the configured AreaConverter, and
		/// formats it to three decimals. "F3" uses the current culture, unlike the invariant values
		/// above.
		/// </summary>
		public string SelectedPatternsArea
		{
			get
			{
				if (SelectedPatterns.Count == 0)
				{
					return "";
				}

				var area = SelectedPatterns.Sum(p => p.GetArea());

				var converter = AppSettings.Default.AreaConverter;
				return converter.FromNative(area).ToString("F3");
			}
		}
		#endregion

		#region SelectedPatternsNetArea
		/// <summary>
		/// Same as SelectedPatternsArea, except that each pattern's net area is computed against
		/// Project.ToolReferences.
		/// </summary>
		public string SelectedPatternsNetArea
		{
			get
			{
				if (SelectedPatterns.Count == 0)
				{
					return "";
				}

				var area = SelectedPatterns.Sum(p => p.GetNetArea(Project.ToolReferences));

				var converter = AppSettings.Default.AreaConverter;
				return converter.FromNative(area).ToString("F3");
			}
		}
		#endregion

		#region SelectedPatternsSize
		/// <summary>
		/// Adds up the width of each pattern's nesting bounds instead of measuring their combined
		/// box. Two patterns 10 wide report 20 wherever they are placed.
		/// </summary>
		public string SelectedPatternsWidth
		{
			get
			{
				if (SelectedPatterns.Count == 0)
				{
					return "";
				}

				var totalWidth = SelectedPatterns.Sum(p => p.GetNestingBounds().Width);
				return totalWidth.ToString(CultureInfo.InvariantCulture);
			}
		}

		/// <summary>
		/// The height version of SelectedPatternsWidth: the heights of the nesting bounds are added
		/// up, no matter where the patterns sit.
		/// </summary>
		public string SelectedPatternsHeight
		{
			get
			{
				if (SelectedPatterns.Count == 0)
				{
					return "";
				}

				var totalHeight = SelectedPatterns.Sum(p => p.GetNestingBounds().Height);
				return totalHeight.ToString(CultureInfo.InvariantCulture);
			}
		}
		#endregion

		#region SelectedPatternsGrade
		/// <summary>
		/// Grade properties are de-duplicated with GradeQualityPropertyEqualityComparer. When
		/// exactly one non-null property remains, the grade with the same Id is returned from
		/// Grade.AvailablePatternGrades, or null if no grade there has that Id. Mixed grades, no
		/// grades, or a null property all read as null.
		/// </summary>
		public Grade SelectedPatternsGrade
		{
			get
			{
				if (SelectedPatterns.Count == 0)
				{
					return null;
				}

				var properties = SelectedPatterns
					.Select(p => p.ExtendedPatternProperties.GetProperty<PatternGradeProperty>())
					.Distinct(new PatternGradeProperty.GradeQualityPropertyEqualityComparer())
					.ToList();

				if (properties.Count == 1 && properties[0] != null) // a singular non-null grade was in the set
				{
					return Grade.AvailablePatternGrades.FirstOrDefault(g => g.Id == properties[0].Grade.Id);
				}

				return null;
			}

			set
			{
				if (SelectedPatterns.Count == 0)
				{
					return;
				}

				// The unselected patterns and the hide-shot and project settings are passed along
				// with the selection and the chosen grade.
				ProjectEditor.GetFeature<SetPatternGrade>().SetGrade(
					ProjectEditor.Patterns.Unselected,
					SelectedPatterns,
					value,
					AppSettings.Default.HideShotSettings,
					AppSettings.Default.ProjectSettings);
				RaisePropertyChanged(() => SelectedPatternsGrade);
			}
		}

		public RelayCommand RemovePatternGradeCommand
		{
			get
			{
				return _removePatternGradeCommand ??
				       (_removePatternGradeCommand = new RelayCommand(RemovePatternGrade, CanRemovePatternGrade));
			}
		}

		/// <summary>
		/// After the grade is removed, the grade display and the remove command's enabled state are
		/// both refreshed. Removal can leave no graded pattern selected, which should disable the
		/// command.
		/// </summary>
		private void RemovePatternGrade()
		{
			if (SelectedPatterns.Count == 0)
			{
				return;
			}

			ProjectEditor.GetFeature<SetPatternGrade>()
				.RemoveGrade<PatternGradeProperty>(SelectedPatterns);

			RaisePropertyChanged(() => SelectedPatternsGrade);
			RemovePatternGradeCommand.RaiseCanExecuteChanged();
		}

		/// <summary>
		/// Enabled only when patterns can be edited and at least one selected pattern has a
		/// PatternGradeProperty.
		/// </summary>
		private bool CanRemovePatternGrade()
		{
			if (CanEditPatterns)
			{
				return SelectedPatterns.Any(p => p.ExtendedPatternProperties.GetProperty<PatternGradeProperty>() != null);
			}

			return false;
		}
		#endregion

		#region PatternGradeItems
		public ReadOnlyCollection<PatternGradeItem> PatternGradeItems { get; }

		/// <summary>
		/// Does nothing for a null item or an empty selection. Unlike the SelectedPatternsGrade
		/// setter, it removes the selected patterns from the unselected set with Except before
		/// calling SetGrade.
		/// </summary>
		private void SetSelectedPatternsWithGrade(PatternGradeItem item)
		{
			if (item == null || !SelectedPatterns.Any())
			{
				return;
			}

			ProjectEditor.GetFeature<SetPatternGrade>().SetGrade(
				ProjectEditor.Patterns.Unselected.Except(SelectedPatterns),
				SelectedPatterns,
				item.Grade,
				AppSettings.Default.HideShotSettings,
				AppSettings.Default.ProjectSettings);
			RaisePropertyChanged(() => SelectedPatternsGrade);
		}
		#endregion

		#endregion

		#region Methods

		/// <summary>
		/// Gets the pattern fill hex code.
		/// </summary>
		/// <param name="pattern">The pattern to get the fill color details for.</param>
		/// <returns>The hex code of the pattern's fill color.</returns>
		/// <exception cref="ArgumentOutOfRangeException"></exception>
		private string GetPatternFillHexCode(Core.Pattern pattern)
		{
			var patternFillColorStyle = pattern.PatternFillColorStyle;

			switch (patternFillColorStyle)
			{
				case PatternFillColorStyle.None:
					return TransparentHexCode;
				// Material fill uses the current material template's colour, and is transparent
				// while no template is set.
				case PatternFillColorStyle.Material:
					if (this.CurrentMaterialTemplate == null)
					{
						return TransparentHexCode;
					}

					return $"#{this.CurrentMaterialTemplate.Color.Color.GetHexCode()}";
				case PatternFillColorStyle.Custom:
					// The "#" prefix is added here to the value that GetHexCode returns, in every
					// colour branch.
					return $"#{pattern.PatternFillColor.Color.GetHexCode()}";
				// The Group style uses the colour of the pattern's group. A pattern
				// whose Group is not in PatternGroups gets transparent.
				case PatternFillColorStyle.Group:
					if (!this.Project.PatternGroups.TryGetValue(pattern.Group, out var group))
					{
						return TransparentHexCode;
					}

					return $"#{group.Color.Color.GetHexCode()}";
				// Grade fill is transparent for a pattern that has no PatternGradeProperty.
				// Otherwise it uses that grade's colour.
				case PatternFillColorStyle.Grade:
					var patternGradeProperty = pattern.ExtendedPatternProperties.GetProperty<PatternGradeProperty>();

					if (patternGradeProperty == null)
					{
						return TransparentHexCode;
					}

					return $"#{patternGradeProperty.Grade.Color.Color.GetHexCode()}";
				// Any fill style not handled above throws instead of falling back to a colour.
				default:
					throw new ArgumentOutOfRangeException();
			}
		}
		#endregion
	}
}
