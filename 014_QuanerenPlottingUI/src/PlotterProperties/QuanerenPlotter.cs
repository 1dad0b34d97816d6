/*
 * Editor for a rectangular plotter's table size, speed limits and mount points. The constructor
 * copies values from the plotter and wraps each mount point in a MountPointItem. When the plotter
 * supports machine queries, editing an item's X or Y offset recomputes table length or width
 * through the plotter, and the speed setters clamp to machine limits. MakePlotter rejects
 * duplicate mount point names and asks before continuing when all offsets are zero. It builds the
 * new plotter through PlotterFactory and turns argument errors into messages.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Plotting.Info;
using Quaneren.Plotting.Plotters;
using Quaneren.Plotting.UI.DiscoveryWizard;
using Quaneren.Plotting.UI.Properties;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Plotting.UI.PlotterProperties
{
	public class QuanerenPlotter : ObservableObject, IPlotterView
	{
		public QuanerenPlotter(
			QuanerenRectangularPlotter plotter,
			IPresentationSettingsSource settingsSource)
		{
			if (plotter == null)
			{
				throw new ArgumentNullException(nameof(plotter));
			}

			if (settingsSource == null)
			{
				throw new ArgumentNullException(nameof(settingsSource));
			}

			_plotter = plotter;
			_settingsSource = settingsSource;

			TableWidth = plotter.Width;
			TableLength = plotter.Length;
			// Starts from the plotter's frame length, but MakePlotter overwrites it with
			// TableLength.
			FrameWidth = plotter.FrameLength;

			_maximumFreeSpeed = plotter.MaxFreeSpeed;
			_maximumCurveSpeed = plotter.MaxCurveSpeed;
			_maximumAcceleration = plotter.MaxAcceleration;

			bool isQueryMachineSupported = plotter.IsQueryMachineSupported;

			MountPoints = new ObservableCollection<MountPointItem>();

			foreach (MountPoint mountPoint in plotter.MountPoints)
			{
				var mountPointItem = new MountPointItem(mountPoint, _settingsSource);

				// Handlers are attached only when machine queries are supported; MountPointChanged
				// checks this again on every call.
				if (isQueryMachineSupported)
				{
					mountPointItem.PropertyChanged += MountPointChanged;
				}

				MountPoints.Add(mountPointItem);
			}
		}

		private void MountPointChanged(object sender, PropertyChangedEventArgs e)
		{
			if (_plotter.IsQueryMachineSupported)
			{
				MountPoint[] newMountPoints = MakeMountPoints();

				// X offsets drive table length and Y offsets drive table width; changes to Name
				// leave both alone.
				if (e.PropertyName == nameof(MountPointItem.OriginOffsetX))
				{
					double newTableLength = _plotter.CalcTableLength(newMountPoints);

					if (!newTableLength.Equals(TableLength))
					{
						TableLength = newTableLength;

						// TableLength is an auto-property with no notification of its own, so the
						// change is raised here.
						RaisePropertyChanged(() => TableLength);
					}
				}
				else if (e.PropertyName == nameof(MountPointItem.OriginOffsetY))
				{
					double newTableWidth = _plotter.CalcTableWidth(newMountPoints);

					if (!newTableWidth.Equals(TableWidth))
					{
						TableWidth = newTableWidth;

						RaisePropertyChanged(() => TableWidth);
					}
				}
			}
		}

		private MountPoint[] MakeMountPoints()
		{
			return MountPoints.Select(mountPointItem => mountPointItem.MakeMountPoint()).ToArray();
		}

		/// <summary>
		/// Checks in order: the frameLength parameter, then any message containing "positive", else
		/// a general configuration error.
		/// </summary>
		private static string GetErrorMessage(ArgumentException e)
		{
			if (e.ParamName == "frameLength")
			{
				return Resources.InvalidFrameLengthPlotterProperty;
			}

			if (!e.Message.Contains("positive"))
			{
				return Resources.InvalidPlotterConfiguration;
			}

			return Resources.InvalidPositivePlotterProperty;
		}

		public Plotter MakePlotter(
			ConnectionInfo connectionInfo,
			QueryMachineInfoResult machineInfo,
			QueryControllerSettingsResult controllerSettings)
		{
			MountPoint[] mountPoints = MakeMountPoints();

			// Example: names A, B, A form one group with count 2, so A is listed and no plotter is
			// built.
			string[] duplicateNames = mountPoints
				.Select(p => p.Name)
				.GroupBy(p => p)
				.Where(g => g.Count() > 1)
				.Select(g => g.Key)
				.ToArray();

			if (duplicateNames.Length != 0)
			{
				string names = string.Join("\n", duplicateNames);

				UniformMessageBox.ShowError(
					$"{Resources.DuplicateMountPointNamesErrorMessage}\n\n{names}");

				return null;
			}

			// All is true for an empty list, so with no mount points the warning is shown too;
			// answering No cancels.
			if (mountPoints.All(p => p.Offset == Point2d.Zero) &&
				UniformMessageBox.ShowWarning(
					Resources.MissingOffsetsText,
					System.Windows.MessageBoxButton.YesNo) == System.Windows.MessageBoxResult.No)
			{
				return null;
			}

			// Frame width is forced to the table length just before building.
			FrameWidth = TableLength;

			try
			{
				// Any ArgumentException thrown while building, including from the PositiveDouble
				// wrappers, is caught below and shown as a message.
				return PlotterFactory.MakePlotter(
					mountPoints,
					connectionInfo,
					machineInfo,
					controllerSettings,
					new PositiveDouble(TableWidth),
					new PositiveDouble(TableLength),
					new PositiveDouble(FrameWidth),
					new PositiveDouble(MaximumFreeSpeed),
					new PositiveDouble(MaximumCurveSpeed),
					new PositiveDouble(MaximumAcceleration));
			}
			catch (ArgumentException e)
			{
				UniformMessageBox.ShowError(GetErrorMessage(e));
				return null;
			}
		}

		public QuanerenRectangularPlotter Plotter => _plotter;
		public IPresentationSettingsSource SettingsSource => _settingsSource;

		public double TableWidth
		{
			get;
			set;
		}

		public double TableLength
		{
			get;
			set;
		}

		public double FrameWidth
		{
			get;
			set;
		}

		public double MaximumFreeSpeed
		{
			get => _maximumFreeSpeed;
			set
			{
				// Clamping happens only when machine queries are supported; otherwise any value is
				// stored. These setters raise no change notification.
				if (_plotter.IsQueryMachineSupported)
				{
					value = ValidateSpeed(
						value,
						_plotter.MachineInfo.MaxFreeSpeed,
						Resources.FreeSpeed);
				}

				_maximumFreeSpeed = value;
			}
		}

		public double MaximumCurveSpeed
		{
			get => _maximumCurveSpeed;
			set
			{
				if (_plotter.IsQueryMachineSupported)
				{
					// The curve speed limit is the larger of the machine's acceleration limit and
					// its free speed limit.
					double maxCurveSpeed =
						Math.Max(_plotter.MachineInfo.MaxAccel, _plotter.MachineInfo.MaxFreeSpeed);

					value = ValidateSpeed(value, maxCurveSpeed, Resources.CurveSpeed);
				}

				_maximumCurveSpeed = value;
			}
		}

		public double MaximumAcceleration
		{
			get => _maximumAcceleration;
			set
			{
				if (_plotter.IsQueryMachineSupported)
				{
					value = ValidateSpeed(
						value,
						_plotter.MachineInfo.MaxAccel,
						Resources.Acceleration);
				}

				_maximumAcceleration = value;
			}
		}

		/// <summary>
		/// Clamps values above maxValue with an error message; example: 1200 with a limit of 1000
		/// stores 1000. No lower bound is applied.
		/// </summary>
		private static double ValidateSpeed(
			double value,
			double maxValue,
			string what)
		{
			if (value > maxValue)
			{
				value = maxValue;
				UniformMessageBox.ShowError(
					string.Format(Resources.TheTableDoesNotSupportThis, what, maxValue));
			}

			return value;
		}

		public ObservableCollection<MountPointItem> MountPoints
		{
			get;
			set;
		}

		private readonly QuanerenRectangularPlotter _plotter;
		private readonly IPresentationSettingsSource _settingsSource;

		private double _maximumFreeSpeed;
		private double _maximumCurveSpeed;
		private double _maximumAcceleration;
	}
}
