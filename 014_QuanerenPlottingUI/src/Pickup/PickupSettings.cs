/*
 * Holds the pickup window's saved placement, size and maximised state, plus the two pickup
 * behaviour flags. Each setting has a static default, a private field that starts at that default,
 * and a static AtomicElement. That element pairs the field's name, given as a string, with a
 * default function and its version 1 XML name, reader and builder. A new object therefore holds
 * all defaults until values are read into it. UiCulture is the one member with no field or
 * element.
 */
using System;
using System.Windows;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Plotting.UI.Pickup
{
	/// <summary>
	/// Persisted settings of the pickup window: its placement and whether it opens by itself and
	/// follows the current copy.
	/// </summary>
	public class PickupSettings : SettingsBase, IPickupSettings
	{
		/// <summary>
		/// Infinite coordinates mean "no saved location", so the window opens at its default place.
		/// </summary>
		public static readonly Point MainWindowLocationDefault = new Point(double.PositiveInfinity, double.PositiveInfinity);
		/// <summary>
		/// The first argument is the name of the private field below, so the two must change
		/// together; version 1 reads the value as a point and builds it as it is.
		/// </summary>
		public static readonly AtomicElement<Point> MainWindowLocationElement = new AtomicElement<Point>("_mainWindowLocation", () => MainWindowLocationDefault,
			new AtomicVersion<Point>(1, PickupSettingsXml.Constants.V0001.MainWindowLocation, AtomicReader.ReadAsPoint, AtomicBuilder.BuildAsIs));

		/// <summary>
		/// The size used when none is saved: 800 wide, 600 high.
		/// </summary>
		public static readonly Size MainWindowSizeDefault = new Size(800, 600);
		public static readonly AtomicElement<Size> MainWindowSizeElement = new AtomicElement<Size>("_mainWindowSize", () => MainWindowSizeDefault,
			new AtomicVersion<Size>(1, PickupSettingsXml.Constants.V0001.MainWindowSize, AtomicReader.ReadAsSize, AtomicBuilder.BuildAsIs));

		public static readonly bool MainWindowMaximizedDefault = false;
		public static readonly AtomicElement<bool> MainWindowMaximizedElement = new AtomicElement<bool>("_mainWindowMaximized", () => MainWindowMaximizedDefault,
			new AtomicVersion<bool>(1, PickupSettingsXml.Constants.V0001.MainWindowMaximized, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

		/// <summary>
		/// True, so the window opens by itself until the user turns this off.
		/// </summary>
		public static readonly bool ShowWindowAutomaticallyDefault = true;
		public static readonly AtomicElement<bool> ShowWindowAutomaticallyElement = new AtomicElement<bool>("_showWindowAutomatically", () => ShowWindowAutomaticallyDefault,
			new AtomicVersion<bool>(1, PickupSettingsXml.Constants.V0001.ShowWindowAutomatically, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

		/// <summary>
		/// Off by default, so the view does not follow the current copy until the user turns it on.
		/// </summary>
		public static readonly bool IsZoomingToCurrentDefault = false;
		public static readonly AtomicElement<bool> IsZoomingToCurrentElement = new AtomicElement<bool>("_isZoomingToCurrent", () => IsZoomingToCurrentDefault,
			new AtomicVersion<bool>(1, PickupSettingsXml.Constants.V0001.IsZoomingToCurrent, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

		/// <summary>
		/// Every field starts at its default, so a setting missing from a file keeps its default
		/// value.
		/// </summary>
		private Point _mainWindowLocation = MainWindowLocationDefault;
		private Size _mainWindowSize = MainWindowSizeDefault;
		private bool _mainWindowMaximized = MainWindowMaximizedDefault;
		private bool _showWindowAutomatically = ShowWindowAutomaticallyDefault;
		private bool _isZoomingToCurrent = IsZoomingToCurrentDefault;

		public Point MainWindowLocation
		{
			get => _mainWindowLocation;
			set => Set(() => MainWindowLocation, ref _mainWindowLocation, value);
		}

		public Size MainWindowSize
		{
			get => _mainWindowSize;
			set => Set(() => MainWindowSize, ref _mainWindowSize, value);
		}

		public bool MainWindowMaximized
		{
			get => _mainWindowMaximized;
			set => Set(() => MainWindowMaximized, ref _mainWindowMaximized, value);
		}

		/// <summary>
		/// Always an empty string; it has no field and no AtomicElement.
		/// </summary>
		public string UiCulture => String.Empty;

		public bool ShowWindowAutomatically
		{
			get => _showWindowAutomatically;
			set => Set(() => ShowWindowAutomatically, ref _showWindowAutomatically, value);
		}

		public bool IsZoomingToCurrent
		{
			get => _isZoomingToCurrent;
			set => Set(() => IsZoomingToCurrent, ref _isZoomingToCurrent, value);
		}
	}
}
