/*
 * Defines saved seam settings and their file storage. Each SeamPreset holds a name, a width kept
 * at or above a minimum, start and end seam styles as indexes, and a layer with its plotting tool,
 * and its apply command hands the preset to a callback. SeamPresetCollection writes and reads the
 * whole list as XML with a DataContractSerializer; only data members are stored, so Deserialize
 * reattaches the tool map that presets use to list tools.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.IO;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Data;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Selectors.Seam
{
	internal class SeamStyleMap : Dictionary<VisualModel.EntityVisual, SeamStyleSettings>
	{
	}

	[Obfuscation(Exclude = true)]
	[DataContract]
	public class SeamPreset : ObservableObject
	{
		private IPresentationSettingsSource _settingsSource;

		/// <summary>
		/// Rejects blank names; Tool is looked up from toolMap by the given layer so the two start
		/// paired, and width goes straight to the field, skipping the Width clamp.
		/// </summary>
		public SeamPreset(string name, double width, SeamStyle startStyle, SeamStyle endStyle, ToolMap toolMap, Layer layer, Action<SeamPreset> applyAction, IPresentationSettingsSource settingsSource)
		{
			if (string.IsNullOrWhiteSpace(name))
			{
				throw new ArgumentException("Seam preset name is empty.");
			}

			Name = name;
			_width = width;
			SelectedStartStyleIndex = (int)startStyle;
			SelectedEndStyleIndex = (int)endStyle;
			Layer = layer;
			Tool = toolMap[Layer];
			ToolMap = toolMap;
			ApplyAction = applyAction;
			_settingsSource = settingsSource;
		}

		[DataMember] public string Name { get; set; }

		[DataMember(Name = "Width")] private double _width;

		public double Width
		{
			get { return _width; }
			// Clamps to at least 0.005: setting 0 or -1 stores 0.005.
			set { Set(() => Width, ref _width, Math.Max(value, 0.005)); }
		}

		public IEnumerable<string> StartStyles => Enum.GetNames(typeof (SeamStyle));
		public IEnumerable<string> EndStyles => Enum.GetNames(typeof (SeamStyle));

		[DataMember]
		public int SelectedStartStyleIndex { get; set; }

		[DataMember]
		public int SelectedEndStyleIndex { get; set; }

		public SeamStyle StartStyle => (SeamStyle) SelectedStartStyleIndex;

		public SeamStyle EndStyle => (SeamStyle) SelectedEndStyleIndex;

		private static bool IsCuttingProcessType(KeyValuePair<Layer, Quaneren.Core.Plotting.Tool> pair) => pair.Value.ProcessType == ProcessType.Cut;
		private static bool IsMarkingProcessType(KeyValuePair<Layer, Quaneren.Core.Plotting.Tool> pair) => ProcessTypeUtilities.IsMarkingProcess(pair.Value.ProcessType);
		private static bool IsReferenceTool(KeyValuePair<Layer, Quaneren.Core.Plotting.Tool> pair) => pair.Value.ProcessType == ProcessType.Reference;
		

		private static KeyValuePair<Layer, Quaneren.Core.Plotting.Tool> ToPresentationLayerTool(KeyValuePair<Layer, Quaneren.Core.Plotting.Tool> pair) => new KeyValuePair<Layer, Quaneren.Core.Plotting.Tool>(pair.Key, pair.Value);
		

		/// <summary>
		/// Lists cutting tools first, then marking tools, then reference tools, leaving out other
		/// process types; returns null while no tool map is set.
		/// </summary>
		private IEnumerable<KeyValuePair<Layer, Quaneren.Core.Plotting.Tool>> GetFilteredLayerTools()
		{
			if (ToolMap == null)
			{
				return null;
			}

			return ToolMap
				.Where(IsCuttingProcessType)
				.Concat(ToolMap.Where(IsMarkingProcessType))
				.Concat(ToolMap.Where(IsReferenceTool))
				.Select(ToPresentationLayerTool);
		}
		
		public IEnumerable<KeyValuePair<Layer, Quaneren.Core.Plotting.Tool>> AvailableTools => GetFilteredLayerTools();
		
		/// <summary>
		/// Gets the position of Tool in the filtered list, -1 when absent; an out-of-range set is
		/// ignored, and a valid one takes Layer and Tool from the same entry so they stay matched.
		/// </summary>
		public int SelectedToolIndex
		{
			get { return GetFilteredLayerTools().Select(p => p.Value).ToList().IndexOf(Tool); }
			set
			{
				var array = GetFilteredLayerTools().ToArray();
				if (value < 0 || value >= array.Length) return;
				Layer = array[value].Key;
				Tool = array[value].Value;
			}
		}
		
		public ToolMap ToolMap { get; set; }

		[DataMember]
		public Layer Layer { get; set; }

		[DataMember]
		public Quaneren.Core.Plotting.Tool Tool { get; set; }

		public IPresentationSettingsSource SettingsSource
		{
			get { return _settingsSource; }
			set
			{
				Set(() => SettingsSource, ref _settingsSource, value);
				// Width is raised too so bindings on it refresh when the source changes.
				RaisePropertyChanged(() => Width);
			}
		}

		/// <summary>
		/// Not a data member, so it is null after deserialization until assigned, and Apply then
		/// does nothing.
		/// </summary>
		public Action<SeamPreset> ApplyAction { get; set; }

		private void Apply()
		{
			ApplyAction?.Invoke(this);
		}

		private RelayCommand _applyCommand;

		public RelayCommand ApplyCommand => _applyCommand ?? (_applyCommand = new RelayCommand(Apply));
	}

	[CollectionDataContract]
	public class SeamPresetCollection : System.Collections.ObjectModel.ObservableCollection<SeamPreset>
	{
		private static DataContractSerializer GetSerializer()
		{
			// Both directions share this root name and namespace, which a file must match to be
			// read back.
			return new DataContractSerializer(typeof (SeamPresetCollection), "SeamPresets", "http://www.patterntools.example/xml/seampresets");
		}

		public static void Serialize(string filePath, SeamPresetCollection collection)
		{
			var serializer = GetSerializer();

			using (var result = FileUtilities.CallabexOpenStream(filePath, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite, System.IO.FileShare.None, 3, 100, true))
			{
				serializer.WriteObject(result.Stream, collection);
			}
		}

		public static SeamPresetCollection Deserialize(string filePath, ToolMap toolMap)
		{
			using (var result = FileUtilities.CallabexOpenStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.None, 3, 100, true))
			{
				var serializer = GetSerializer();

				var collection = (SeamPresetCollection) serializer.ReadObject(result.Stream);

				foreach (var preset in collection)
				{
					// ToolMap is not stored in the file, so each preset gets it here before use.
					preset.ToolMap = toolMap;
				}

				return collection;
			}
		}
	}
}
