/*
 * Base view model for the tool properties dialogs. It copies name, color and mount-point offset
 * out of a tool at construction and exposes them as change-notifying properties. Subclasses build
 * a new tool from the edits through MakeTool, which ProcessTool then passes to ReplaceWith. The
 * apply command stays disabled while the name is blank.
 */
namespace Quaneren.PatternSmith.Toolbox.Properties
{
	using System;
	using System.Linq.Expressions;
	using System.Windows;
	using System.Windows.Media;
	using GalaSoft.MvvmLight.CommandWpf;
	using Quaneren.Core;
	using Quaneren.Core.Plotting;
	using Quaneren.Presentation.Core;
	using Quaneren.Presentation.Core.Behaviors;
	using Quaneren.Presentation.Core.Data;

	public abstract class CommonToolProperties : ObservableObject, IContextWithBindImage
	{
		public readonly ToolMountConstraint InitialToolMountConstraint;
		public static readonly object ToolPropertiesValidationKey = new object();
		public static readonly object SharedSizeGroup = new object();

		public abstract string ImageName { get; }

		public abstract Tool MakeTool();

		public IPresentationSettingsSource SettingsSource => AppSettings.Default;

		protected CommonToolProperties(Tool tool)
		{
			// A null tool throws NullReferenceException rather than ArgumentNullException.
			if (tool == null)
				throw new NullReferenceException("A required dependency was null.");
			InitialToolMountConstraint = tool.ToolMountConstraint;
			Tool = tool;
			_name = tool.Name;
			_color = tool.Color;
			_mountPointOffsetOverride = tool.MountpointOffsetOverride;
			_mountPointOffsetX = tool.MountpointOffsetX;
			_mountPointOffsetY = tool.MountpointOffsetY;
			// SharedSizeGroup is static and shared by every instance, so each new properties
			// object resets that group's shared-width registration.
			SharedWidth.UnregisterGroup(SharedSizeGroup);
		}

		public Tool Tool { get; }

		public string Name
		{
			get => _name;
			// ApplyCommand and IsNameValid both depend on Name, so both are re-announced on every
			// change.
			set
			{
				Set(() => Name, ref _name, value);
				ApplyCommand.RaiseCanExecuteChanged();
				RaisePropertyChanged(() => IsNameValid);
			}
		}

		public bool IsNameValid => !string.IsNullOrWhiteSpace(Name);

		public HSLColor Color
		{
			get => _color;
			set => Set(() => Color, ref _color, value);
		}

		public Color SelectedColor
		{
			get => _color.Color;
			// The media color is converted to HSL and stored through Color; SelectedColor is
			// derived from it, so it is raised explicitly.
			set
			{
				Color = HSLColor.FromMediaColor(value);
				RaisePropertyChanged(() => SelectedColor);
			}
		}

		public bool MountPointOffsetOverride
		{
			get => _mountPointOffsetOverride;
			set => Set(() => MountPointOffsetOverride, ref _mountPointOffsetOverride, value);
		}

		public double MountPointOffsetX
		{
			get => _mountPointOffsetX;
			set => Set(() => MountPointOffsetX, ref _mountPointOffsetX, value);
		}

		public double MountPointOffsetY
		{
			get => _mountPointOffsetY;
			set => Set(() => MountPointOffsetY, ref _mountPointOffsetY, value);
		}

		public virtual int ImageWidth => 16;

		public virtual int ImageHeight => 16;

		protected virtual void Apply()
		{
		}

		/// <summary>
		/// Empty or whitespace-only names disable apply; subclasses may add more conditions.
		/// </summary>
		protected virtual bool CanApply()
		{
			return IsNameValid;
		}

		public RelayCommand ApplyCommand => _applyCommand ?? (_applyCommand = new RelayCommand(Apply, CanApply));

		private string _name;
		private HSLColor _color;
		private bool _mountPointOffsetOverride;
		private double _mountPointOffsetX;
		private double _mountPointOffsetY;
		private RelayCommand _applyCommand;
	}
}
