/*
 * Creates plotter objects and persists collections of them. Load and Save serialize a
 * PlotterCollection through a stream opened without sharing, and the device-pool helpers apply
 * them to Constants.DevicePoolPath, creating its folder before writing. MakePlotter switches on
 * the connection's plotter type. The first overload fills in default machine info per model when
 * none is given and derives mount points from it. The second overload passes explicit size and
 * motion limits to the model's constructor. The TCP/IP search methods delegate discovery to
 * TcpIPChannelHelpers with a fixed five-second window.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Serialization;
using Quaneren.Plotting.Channels;
using Quaneren.Plotting.Connections;
using Quaneren.Plotting.Info;
using Quaneren.Plotting.Plotters;

namespace Quaneren.Plotting
{
	public static class PlotterFactory
	{
		/// <summary>
		/// Prefix-to-namespace pairs handed to Operations.Write when saving, so the written
		/// document declares these prefixes.
		/// </summary>
		internal static readonly Dictionary<string, string> NameSpaceAttributes = new Dictionary<string, string>
		{
			{"a", "http://plotter.example/xml"},
			{"g", "http://plotter.example/xml/geometry"}
		};
		
		/// <summary>
		/// Used when no device pool file exists, so a first run starts from an empty collection.
		/// </summary>
		public static PlotterCollection CreateDefaultPlotters()
		{
			return new PlotterCollection();
		}
		
		/// <summary>Returns the previously persisted collection of plotters.</summary>
		public static PlotterCollection Load(string path)
		{
			// FileShare.None keeps other writers out while reading; the 3 and 100 are passed to
			// CallabexOpenStream as they stand.
			using (var result = path.CallabexOpenStream(FileMode.Open, FileAccess.ReadWrite, FileShare.None,
				3, 100))
			{
				return Operations.Read<PlotterCollection>(result.Stream);
			}
		}
		
		public static PlotterCollection LoadDevicePool()
		{
			var devicePoolPath = Constants.DevicePoolPath;
			// A missing file yields the default collection without writing anything; saving
			// happens only through SaveDevicePool.
			return File.Exists(devicePoolPath) ? Load(devicePoolPath) : CreateDefaultPlotters();
		}
		
		/// <summary>Saves the given collection of plotters to disk.</summary>
		public static void Save(PlotterCollection plotters, string path)
		{
			// FileMode.Create truncates an existing file, so the whole collection is rewritten on
			// each save.
			using (var result = path.CallabexOpenStream(FileMode.Create, FileAccess.ReadWrite, FileShare.None,
				3, 100))
			{
				Operations.Write(plotters, result.Stream, NameSpaceAttributes);
			}
		}
		
		public static void SaveDevicePool(PlotterCollection plotters)
		{
			// The folder is created first because Save opens the file with FileMode.Create, which
			// needs the directory to exist.
			CommonFolderAccess.CreateAppDataFolder(FileUtilities.GetDirectoryName(Constants.DevicePoolPath));
			Save(plotters, Constants.DevicePoolPath);
		}
		
		public static Task<IEnumerable<ConnectionInfo>> FindTcpIpConnectionsAsync()
		{
			// Runs with no cancellation and no progress reporting; use the other overload to get
			// either.
			return TcpIPChannelHelpers.FindConnectionsAsync(TimeSpan.FromSeconds(5), CancellationToken.None, null);
		}
		
		public static Task<IEnumerable<ConnectionInfo>> FindTcpIpConnectionsAsync(CancellationToken token, IProgress<ConnectionInfo> progress)
		{
			return TcpIPChannelHelpers.FindConnectionsAsync(TimeSpan.FromSeconds(5), token, progress);
		}
		
		static Plotter MakeM4Plotter(IEnumerable<MountPoint> mountPoints, ConnectionInfo info, QueryMachineInfoResult machineInfo, QueryControllerSettingsResult controllerSettings)
		{
			// Defaults apply only when the caller passes no machine info. This must happen before
			// the mount points are built, because BuildMountPoints reads these head counts.
			machineInfo ??= new QueryMachineInfoResult
			{
				// manually fill in machine info already known to avoid another round-trip
				MaxFreeSpeed = 45,
				MaxAccel = 160,
				SteeredHeadCount = 2,
				MarkingHeadCount = 1,
				DrillingHeadCount = 1,
				ProductName = QuanerenPlotterType.QuanerenM4.GetName(),
				InternalName = QuanerenPlotterType.QuanerenM4.GetNamePrefix()
			};
			
			// Caller-supplied mount points win. Otherwise they come from the machine info, which
			// may be the default just filled in.
			mountPoints ??= Plotter.BuildMountPoints(machineInfo, controllerSettings);
			
			return new M4Plotter(mountPoints, info, machineInfo, controllerSettings);
		}
		
		static Plotter MakeM8Plotter(IEnumerable<MountPoint> mountPoints, ConnectionInfo info, QueryMachineInfoResult machineInfo, QueryControllerSettingsResult controllerSettings)
		{
			machineInfo ??= new QueryMachineInfoResult
			{
				// manually fill in machine info already known to avoid another round-trip
				MaxFreeSpeed = 66,
				MaxAccel = 250,
				SteeredHeadCount = 2,
				MarkingHeadCount = 1,
				DrillingHeadCount = 1,
				ProductName = QuanerenPlotterType.QuanerenM8.GetName(),
				InternalName = QuanerenPlotterType.QuanerenM8.GetNamePrefix()
			};
			
			mountPoints ??= Plotter.BuildMountPoints(machineInfo, controllerSettings);
			
			return new M8Plotter(mountPoints, info, machineInfo, controllerSettings);
		}
		
		static Plotter MakeCarbonPlotter(IEnumerable<MountPoint> mountPoints, ConnectionInfo info, QueryMachineInfoResult machineInfo, QueryControllerSettingsResult controllerSettings)
		{
			// Same speed, acceleration and head counts as the Advantage defaults; only the names
			// differ, and both build an AdvantagePlotter.
			machineInfo ??= new QueryMachineInfoResult
			{
				// manually fill in machine info already known to avoid another round-trip
				MaxFreeSpeed = 25,
				MaxAccel = 100,
				SteeredHeadCount = 1,
				MarkingHeadCount = 1,
				DrillingHeadCount = 0,
				ProductName = QuanerenPlotterType.QuanerenCarbon.GetName(),
				InternalName = QuanerenPlotterType.QuanerenCarbon.GetNamePrefix()
			};
			
			mountPoints ??= Plotter.BuildMountPoints(machineInfo, controllerSettings);
			
			return new AdvantagePlotter(mountPoints, info, machineInfo, controllerSettings);
		}
		
		static Plotter MakeAdvantagePlotter(IEnumerable<MountPoint> mountPoints, ConnectionInfo info, QueryMachineInfoResult machineInfo, QueryControllerSettingsResult controllerSettings)
		{
			machineInfo ??= new QueryMachineInfoResult
			{
				// manually fill in machine info already known to avoid another round-trip
				MaxFreeSpeed = 25,
				MaxAccel = 100,
				SteeredHeadCount = 1,
				MarkingHeadCount = 1,
				DrillingHeadCount = 0,
				ProductName = QuanerenPlotterType.QuanerenAdvantage.GetName(),
				InternalName = QuanerenPlotterType.QuanerenAdvantage.GetNamePrefix()
			};
			
			mountPoints ??= Plotter.BuildMountPoints(machineInfo, controllerSettings);
			
			return new AdvantagePlotter(mountPoints, info, machineInfo, controllerSettings);
		}
		
		static Plotter MakeAdvantageRadiumPlotter(IEnumerable<MountPoint> mountPoints, ConnectionInfo info, QueryMachineInfoResult machineInfo, QueryControllerSettingsResult controllerSettings)
		{
			machineInfo ??= new QueryMachineInfoResult
			{
				// manually fill in machine info already known to avoid another round-trip
				MaxFreeSpeed = 45,
				MaxAccel = 160,
				SteeredHeadCount = 2,
				MarkingHeadCount = 1,
				DrillingHeadCount = 1,
				ProductName = QuanerenPlotterType.QuanerenAdvantageRadium.GetName(),
				InternalName = QuanerenPlotterType.QuanerenAdvantageRadium.GetNamePrefix()
			};
			
			mountPoints ??= Plotter.BuildMountPoints(machineInfo, controllerSettings);
			
			return new AdvantagePlotter(mountPoints, info, machineInfo, controllerSettings);
		}
		
		static Plotter MakeAdvantageArgonPlotter(IEnumerable<MountPoint> mountPoints, ConnectionInfo info, QueryMachineInfoResult machineInfo, QueryControllerSettingsResult controllerSettings)
		{
			machineInfo ??= new QueryMachineInfoResult
			{
				// manually fill in machine info already known to avoid another round-trip
				MaxFreeSpeed = 66,
				MaxAccel = 250,
				SteeredHeadCount = 2,
				MarkingHeadCount = 1,
				DrillingHeadCount = 1,
				ProductName = QuanerenPlotterType.QuanerenAdvantageArgon.GetName(),
				InternalName = QuanerenPlotterType.QuanerenAdvantageArgon.GetNamePrefix()
			};
			
			mountPoints ??= Plotter.BuildMountPoints(machineInfo, controllerSettings);
			
			return new AdvantagePlotter(mountPoints, info, machineInfo, controllerSettings);
		}
		
		/// <summary>
		/// X5 and 7kM3 share the M4 builder, so without machine info they get the M4 defaults,
		/// including the M4 product and internal names.
		/// </summary>
		public static Plotter MakePlotter(IEnumerable<MountPoint> mountPoints, ConnectionInfo connectionInfo, QueryMachineInfoResult machineInfo, QueryControllerSettingsResult controllerSettings)
		{
			switch (connectionInfo.PlotterType)
			{
				case QuanerenPlotterType.QuanerenX5:
				case QuanerenPlotterType.Quaneren7kM3:
				case QuanerenPlotterType.QuanerenM4:
					return MakeM4Plotter(mountPoints, connectionInfo, machineInfo, controllerSettings);
				// M8
				case QuanerenPlotterType.QuanerenM8:
					return MakeM8Plotter(mountPoints, connectionInfo, machineInfo, controllerSettings);
				case QuanerenPlotterType.QuanerenAdvantageRadium:
					return MakeAdvantageRadiumPlotter(mountPoints, connectionInfo, machineInfo, controllerSettings);
				case QuanerenPlotterType.QuanerenAdvantageArgon:
					return MakeAdvantageArgonPlotter(mountPoints, connectionInfo, machineInfo, controllerSettings);
				case QuanerenPlotterType.QuanerenAdvantage:
					return MakeAdvantagePlotter(mountPoints, connectionInfo, machineInfo, controllerSettings);
				// Carbon
				case QuanerenPlotterType.QuanerenCarbon:
					return MakeCarbonPlotter(mountPoints, connectionInfo, machineInfo, controllerSettings);
				default:
					// No speed or acceleration values are set for an unrecognized type, only head
					// counts and the Unknown names.
					machineInfo ??= new QueryMachineInfoResult
					{
						// manually fill in machine info already known to avoid another round-trip
						SteeredHeadCount = 0,
						MarkingHeadCount = 1,
						DrillingHeadCount = 0,
						ProductName = QuanerenPlotterType.Unknown.GetName(),
						InternalName = QuanerenPlotterType.Unknown.GetNamePrefix()
					};
					
					mountPoints ??= Plotter.BuildMountPoints(machineInfo, controllerSettings);
					
					return new UnknownPlotter(mountPoints, connectionInfo, machineInfo, controllerSettings);
			}
		}
		
		/// <summary>
		/// Unlike the other overload, machine info and mount points are passed on exactly as given,
		/// with no defaults filled in.
		/// </summary>
		public static Plotter MakePlotter(IEnumerable<MountPoint> mountPoints, ConnectionInfo connectionInfo, QueryMachineInfoResult machineInfo, QueryControllerSettingsResult controllerSettings, PositiveDouble width, PositiveDouble length, PositiveDouble frameLength, PositiveDouble maxFreeSpeed, PositiveDouble maxCurveSpeed, PositiveDouble maxAcceleration)
		{
			switch (connectionInfo.PlotterType)
			{
				case QuanerenPlotterType.QuanerenX5:
				case QuanerenPlotterType.Quaneren7kM3:
				case QuanerenPlotterType.QuanerenM4:
					return new M4Plotter(mountPoints, connectionInfo, machineInfo, controllerSettings, width, length, frameLength, maxFreeSpeed, maxCurveSpeed, maxAcceleration);
					
				// M8
				case QuanerenPlotterType.QuanerenM8:
					return new M8Plotter(mountPoints, connectionInfo, machineInfo, controllerSettings, width, length, frameLength, maxFreeSpeed, maxCurveSpeed, maxAcceleration);
					
				case QuanerenPlotterType.QuanerenAdvantage:
				// Carbon
				case QuanerenPlotterType.QuanerenCarbon:
				case QuanerenPlotterType.QuanerenAdvantageRadium:
				case QuanerenPlotterType.QuanerenAdvantageArgon:
					return new AdvantagePlotter(mountPoints, connectionInfo, machineInfo, controllerSettings, width, length, frameLength, maxFreeSpeed, maxCurveSpeed, maxAcceleration);
					
				default:
					// An unrecognized type ignores the width, length, frame length and speed
					// limits passed in.
					return new UnknownPlotter(mountPoints, connectionInfo, machineInfo, controllerSettings);
			}
		}
	}
}
