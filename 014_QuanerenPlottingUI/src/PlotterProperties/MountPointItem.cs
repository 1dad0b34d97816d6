/*
 * Holds an editable copy of one mount point's name and X and Y origin offsets for binding, raising
 * change notifications through Set. It can rebuild a MountPoint from the edited values.
 */
using System;

using Quaneren.Core;
using Quaneren.Plotting.Plotters;
using Quaneren.Plotting.UI.Properties;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Plotting.UI.PlotterProperties
{
	public class MountPointItem : ObservableObject
	{
		public MountPointItem(
			MountPoint mountPoint,
			IPresentationUnitSettings settingsSource)
		{
			MountPoint = mountPoint ?? throw new ArgumentNullException(nameof(mountPoint));
			SettingsSource = settingsSource ?? throw new ArgumentNullException(nameof(settingsSource));

			_name = mountPoint.Name;
			_originOffsetX = mountPoint.Offset.X;
			_originOffsetY = mountPoint.Offset.Y;
		}

		public MountPoint MakeMountPoint()
		{
			// Only the type is taken from the original mount point; the offsets and the name come
			// from the edited fields, and the original object is left unchanged.
			return new MountPoint(
				MountPoint.MountPointType,
				new Quaneren.Core.Geometry.Point2d(_originOffsetX, _originOffsetY),
				_name);
		}

		public MountPoint MountPoint
		{
			get;
		}

		public IPresentationUnitSettings SettingsSource
		{
			get;
		}

		public string Name
		{
			get => _name;
			// A null, empty or whitespace-only name becomes the localized unnamed text. The
			// constructor copies the original name without this check.
			set => Set(
				() => Name,
				ref _name,
				string.IsNullOrWhiteSpace(value) ? Resources.UnnamedMountPoint : value);
		}

		public double OriginOffsetX
		{
			get => _originOffsetX;
			set => Set(() => OriginOffsetX, ref _originOffsetX, value);
		}

		public double OriginOffsetY
		{
			get => _originOffsetY;
			set => Set(() => OriginOffsetY, ref _originOffsetY, value);
		}

		private string _name;
		private double _originOffsetX;
		private double _originOffsetY;
	}
}
