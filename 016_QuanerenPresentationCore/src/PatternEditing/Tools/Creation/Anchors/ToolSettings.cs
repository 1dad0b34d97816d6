/*
 * Holds the anchor creation tool's settings as observable properties. Each property has a static
 * AtomicElement that gives its XML element, its default and its version-1 read and write
 * functions. Every setter goes through the base Set helper. The chosen tool is stored as a
 * ToolReference, a process type plus an index, and is looked up in SettingsSource.ToolCollection
 * when read. AvailableTools and SelectedTool both test tools against CompatibilityMap for the
 * current AnchorEntity. Changing AnchorEntity drops the cached view and announces both properties
 * again, so the list and the selection are recomputed for the new entity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Entities.Anchors;
using Quaneren.Core.Plotting;
using Quaneren.Core.Serialization;
using Xml = Quaneren.Core.Serialization.AtomicReader;
using XmlObject = Quaneren.Core.Serialization.AtomicBuilder;
using System.Windows.Data;
using System.Reflection;
using Quaneren.Presentation.Core.Properties;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Anchors
{
	[Obfuscation(Exclude = true)]
	public class ToolSettings : ToolSettingsBase
	{
		#region Constructor

		public ToolSettings()
		{
		}

		#endregion

		#region ToolSettingsBase Abstract/Virtual Overrides

		/// <summary>
		/// Title and Category come from the generated Resources class, so the text shown follows
		/// its resource culture.
		/// </summary>
		public override string Title
		{
			get { return Resources.Anchor; }
		}

		public override Type ToolType
		{
			get { return typeof (Tool); }
		}

		public override string Category
		{
			get { return Resources.CreateGroupLabel; }
		}

		#endregion

		#region Compatibility Map

		/// <summary>
		/// Backing cache for CompatibilityMap, filled on the first read and then returned as is.
		/// </summary>
		private static Dictionary<AnchorEntityType, List<ProcessType>> _compatiabilityMap;
		public static Dictionary<AnchorEntityType, List<ProcessType>> CompatibilityMap
		{
			get
			{
				if(_compatiabilityMap != null)
					return _compatiabilityMap;
				// Only Point has an entry, and its list is empty, so as built no process type
				// counts as compatible. Every lookup by AnchorEntity needs a key present here, or
				// the Dictionary indexer throws KeyNotFoundException.
				_compatiabilityMap = new Dictionary<AnchorEntityType, List<ProcessType>>
				{
					{
						AnchorEntityType.Point,
						new List<ProcessType>
						{
						}
					}
				};
				return _compatiabilityMap;
			}
		}

		#endregion

		#region Selected Tool Member

		/// <summary>
		/// Serialization descriptor: the string matches the backing field name, it carries the
		/// default, and version 1 stores the reference under the Tool element through the
		/// ToolReferenceXml builders.
		/// </summary>
		public static readonly AtomicElement<ToolReference> SelectedToolReferenceElement = new AtomicElement<ToolReference>(
			"_selectedToolReference",
			SelectedToolReferenceDefault,
			new AtomicVersion<ToolReference>(
				1,
				ToolSettingsXmlConstants.V0001.Tool,
				ToolReferenceXml.ObjectBuilder.BuildObject,
				ToolReferenceXml.ElementBuilder.BuildElement));

		/// <summary>
		/// Backing member for <see cref="SelectedToolReference"/>.
		/// </summary>
		private ToolReference _selectedToolReference = SelectedToolReferenceDefault;

		/// <summary>
		/// Gets the default value for the <see cref="SelectedToolReference"/> property.
		/// </summary>
		public static ToolReference SelectedToolReferenceDefault
		{
			// A new ToolReference on every call, with Mark and index 0, so callers never share one
			// default instance.
			get { return new ToolReference(ProcessType.Mark, 0); }
		}

		/// <summary>
		/// Gets or sets the selected tool referece.
		/// </summary>
		public ToolReference SelectedToolReference
		{
			get { return _selectedToolReference; }
			set { Set(() => SelectedToolReference, ref _selectedToolReference, value); }
		}

		#endregion

		#region Tool Update Member

		/// <summary>
		/// Each setting below is paired with a bool companion that has its own element and a
		/// default of true; the companions are stored and notified in the same way as the values.
		/// </summary>
		public static readonly bool ToolUpdateDefault = true;

		public static readonly AtomicElement<bool> ToolUpdateElement = new AtomicElement<bool>(
			"_toolUpdate",
			ToolUpdateDefault,
			new AtomicVersion<bool>(1, ToolSettingsXmlConstants.V0001.ToolUpdate, Xml.ReadAsBoolean, XmlObject.BuildAsIs));

		/// <summary>
		/// Backing member for <see cref="ToolUpdate"/>.
		/// </summary>
		private bool _toolUpdate = ToolUpdateDefault;

		/// <summary>
		/// Gets or sets the tool update.
		/// </summary>
		public bool ToolUpdate
		{
			get { return _toolUpdate; }
			set { Set(() => ToolUpdate, ref _toolUpdate, value); }
		}

		#endregion

		#region Anchor Entity Member

		public static readonly AnchorEntityType AnchorEntityDefault = AnchorEntityType.Point;

		private AnchorEntityType _anchorEntity = AnchorEntityDefault;

		public static readonly AtomicElement<AnchorEntityType> AnchorEntityElement = new AtomicElement<AnchorEntityType>(
			"_anchorEntity",
			AnchorEntityDefault,
			new AtomicVersion<AnchorEntityType>(1, ToolSettingsXmlConstants.V0001.AnchorEntity, Xml.ReadAsEnum<AnchorEntityType>, XmlObject.BuildAsIs));

		public AnchorEntityType AnchorEntity
		{
			get { return _anchorEntity; }
			set
			{
				// The value is stored before invalidating, so the rebuilt filter and SelectedTool
				// read the new entity.
				Set(() => AnchorEntity, ref _anchorEntity, value);
				InvalidateAvailableTools();
			}
		}

		public static readonly bool AnchorEntityUpdateDefault = true;

		public static readonly AtomicElement<bool> AnchorEntityUpdateElement = new AtomicElement<bool>(
			"_anchorEntityUpdate",
			AnchorEntityUpdateDefault,
			new AtomicVersion<bool>(1, ToolSettingsXmlConstants.V0001.AnchorEntityUpdate, Xml.ReadAsBoolean, XmlObject.BuildAsIs));

		private bool _anchorEntityUpdate = AnchorEntityUpdateDefault;

		/// <summary>
		/// Gets or sets the anchor entity update.
		/// </summary>
		public bool AnchorEntityUpdate
		{
			get { return _anchorEntityUpdate; }
			set { Set(() => AnchorEntityUpdate, ref _anchorEntityUpdate, value); }
		}
		#endregion

        #region Length Member

        public static readonly double LengthDefault = 0.5;

        public static readonly AtomicElement<double> LengthElement = new AtomicElement<double>(
            "_length",
            LengthDefault,
            new AtomicVersion<double>(1, ToolSettingsXmlConstants.V0001.Length, Xml.ReadAsDouble, XmlObject.BuildAsIs));

        private double _length = LengthDefault;

        public double Length
        {
            // A stored value of zero or less reads back as LengthDefault: for example, -2 or 0
            // gives 0.5. The field itself keeps whatever was set.
            get { return _length <= 0 ? LengthDefault : _length; }
            set { Set(() => Length, ref _length, value); }
        }

        public static readonly bool LengthUpdateDefault = true;

        public static readonly AtomicElement<bool> LengthUpdateElement = new AtomicElement<bool>(
            "_lengthUpdate",
            LengthUpdateDefault,
            new AtomicVersion<bool>(1, ToolSettingsXmlConstants.V0001.LengthUpdate, Xml.ReadAsBoolean, XmlObject.BuildAsIs));

        private bool _lengthUpdate = LengthUpdateDefault;

        public bool LengthUpdate
        {
            get { return _lengthUpdate; }
            set { Set(() => LengthUpdate, ref _lengthUpdate, value); }
        }
        #endregion

        #region Radius Member

        public static readonly double RadiusDefault = 0.5;

        public static readonly AtomicElement<double> RadiusElement = new AtomicElement<double>(
            "_radius",
            RadiusDefault,
            new AtomicVersion<double>(1, ToolSettingsXmlConstants.V0001.Radius, Xml.ReadAsDouble, XmlObject.BuildAsIs));

        private double _radius = RadiusDefault;

        public double Radius
        {
            // The same rule as Length applies: a radius of zero or less reads as 0.5.
            get { return _radius <= 0 ? RadiusDefault : _radius; }
            set { Set(() => Radius, ref _radius, value); }
        }

        public static readonly bool RadiusUpdateDefault = true;

        public static readonly AtomicElement<bool> RadiusUpdateUpdateElement = new AtomicElement<bool>(
            "_radiusUpdate",
            RadiusUpdateDefault,
            new AtomicVersion<bool>(1, ToolSettingsXmlConstants.V0001.RadiusUpdate, Xml.ReadAsBoolean, XmlObject.BuildAsIs));

        private bool _radiusUpdate = RadiusUpdateDefault;

        public bool RadiusUpdate
        {
            get { return _radiusUpdate; }
            set { Set(() => RadiusUpdate, ref _radiusUpdate, value); }
        }
        #endregion

        #region DistanceFromStart Member

        public static readonly double DistanceFromStartDefault = 0;

        public static readonly AtomicElement<double> DistanceFromStartElement = new AtomicElement<double>(
            "_distanceFromStart",
            DistanceFromStartDefault,
            new AtomicVersion<double>(1, ToolSettingsXmlConstants.V0001.DistanceFromStart, Xml.ReadAsDouble, XmlObject.BuildAsIs));

        private double _distanceFromStart = DistanceFromStartDefault;

        public double DistanceFromStart
        {
            // There is no clamp here, unlike Length and Radius: zero is the default and negative
            // values pass through unchanged.
            get { return _distanceFromStart; }
            set { Set(() => DistanceFromStart, ref _distanceFromStart, value); }
        }

        public static readonly bool DistanceFromStartUpdateDefault = true;

        public static readonly AtomicElement<bool> DistanceFromStartUpdateElement = new AtomicElement<bool>(
            "_distanceFromStartUpdate",
            DistanceFromStartUpdateDefault,
            new AtomicVersion<bool>(1, ToolSettingsXmlConstants.V0001.DistanceFromStartUpdate, Xml.ReadAsBoolean, XmlObject.BuildAsIs));

        private bool _distanceFromStartUpdate = DistanceFromStartUpdateDefault;

        public bool DistanceFromStartUpdate
        {
            get { return _distanceFromStartUpdate; }
            set { Set(() => DistanceFromStartUpdate, ref _distanceFromStartUpdate, value); }
        }
        #endregion

        #region DistanceFromEnd Member
        public static readonly double DistanceFromEndDefault = 0;

        public static readonly AtomicElement<double> DistanceFromEndElement = new AtomicElement<double>(
            "_distanceFromEnd",
            DistanceFromEndDefault,
            new AtomicVersion<double>(1, ToolSettingsXmlConstants.V0001.DistanceFromEnd, Xml.ReadAsDouble, XmlObject.BuildAsIs));

        private double _distanceFromEnd = DistanceFromEndDefault;

        public double DistanceFromEnd
        {
            get { return _distanceFromEnd; }
            set { Set(() => DistanceFromEnd, ref _distanceFromEnd, value); }
        }

        public static readonly bool DistanceFromEndUpdateDefault = true;

        public static readonly AtomicElement<bool> DistanceFromEndUpdateElement = new AtomicElement<bool>(
            "_distanceFromEndUpdate",
            DistanceFromEndUpdateDefault,
            new AtomicVersion<bool>(1, ToolSettingsXmlConstants.V0001.DistanceFromEndUpdate, Xml.ReadAsBoolean, XmlObject.BuildAsIs));

        private bool _distanceFromEndUpdate = DistanceFromEndUpdateDefault;

        public bool DistanceFromEndUpdate
        {
            get { return _distanceFromEndUpdate; }
            set { Set(() => DistanceFromEndUpdate, ref _distanceFromEndUpdate, value); }
        }
        #endregion

        #region Count Member

        public static readonly int CountDefault = 4;

        public static readonly AtomicElement<int> CountElement = new AtomicElement<int>(
            "_count",
            CountDefault,
            new AtomicVersion<int>(1, ToolSettingsXmlConstants.V0001.Count, Xml.ReadAsInteger, XmlObject.BuildAsIs));

        private int _count = CountDefault;

        public int Count
        {
            // Count is not clamped either; any int that is set is returned.
            get { return _count; }
            set { Set(() => Count, ref _count, value); }
        }

        public static readonly bool CountUpdateDefault = true;

        public static readonly AtomicElement<bool> CountUpdateElement = new AtomicElement<bool>(
            "_countUpdate",
            CountUpdateDefault,
            new AtomicVersion<bool>(1, ToolSettingsXmlConstants.V0001.CountUpdate, Xml.ReadAsBoolean, XmlObject.BuildAsIs));

        private bool _countUpdate = CountUpdateDefault;

        public bool CountUpdate
        {
            get { return _countUpdate; }
            set { Set(() => CountUpdate, ref _countUpdate, value); }
        }
        #endregion

        #region Available Tools

        /// <summary>
        /// Cached filtered view over the tool collection; it is null until the first read and again
        /// after InvalidateAvailableTools.
        /// </summary>
        private CollectionView _availableTools;
		public CollectionView AvailableTools
		{
			get
			{
				// Returns null without caching while there is no tool collection, so a later read
				// tries again.
				if(SettingsSource.ToolCollection == null)
					return null;

				if(_availableTools != null)
					return _availableTools;

				// GetDefaultView returns the collection's shared default view, so the filter set
				// here applies to every binding that uses that view, not only to this property.
				_availableTools = (CollectionView)CollectionViewSource.GetDefaultView(SettingsSource.ToolCollection);
				// The lambda reads AnchorEntity each time it runs rather than capturing it.
				// Assigning Filter again after an invalidation makes the view run it again over
				// all items.
				_availableTools.Filter = i =>
				{
					var tool = (Quaneren.Core.Plotting.Tool)i;
					return CompatibilityMap[AnchorEntity].Contains(tool.ProcessType);
				};
				return _availableTools;
			}
		}

		/// <summary>
		/// Called from the AnchorEntity setter. Clearing the cache forces the next AvailableTools
		/// read to set the filter again. SelectedTool is announced as well because the current
		/// selection may not suit the new entity.
		/// </summary>
		private void InvalidateAvailableTools()
		{
			_availableTools = null;
			RaisePropertyChanged(() => AvailableTools);
			RaisePropertyChanged(() => SelectedTool);
		}
		public Quaneren.Core.Plotting.Tool SelectedTool
		{
			get
			{
				if(SettingsSource == null)
					return null;

				// Resolves the stored reference. If the referenced tool is missing, or its process
				// type is not in the list for the current entity, the getter falls back to the
				// first compatible tool.
				var selectedTool = SettingsSource.ToolCollection.GetTool(_selectedToolReference);
				if(selectedTool == null || !CompatibilityMap[AnchorEntity].Contains(selectedTool.ProcessType))
				{
					var tool = GetFirstCompatibleTool();
					// If the collection holds no compatible tool, tool is null and there is
					// nothing to select.
					if(tool == null)
						return null;
					// The getter writes the fallback back into SelectedToolReference, so merely
					// reading SelectedTool can change that property and raise its notification.
					// The index is the tool's position in the collection.
					SelectedToolReference = new ToolReference(tool.ProcessType, SettingsSource.ToolCollection.GetToolIndex(tool));
					return tool;
				}

				return SettingsSource.ToolCollection.GetTool(_selectedToolReference);
			}
			set
			{
				// A null value, or the lack of a settings source, is ignored and keeps the
				// previous reference.
				if(value == null || SettingsSource == null)
					return;

				SelectedToolReference = new ToolReference(value.ProcessType, SettingsSource.ToolCollection.GetToolIndex(value));
			}
		}

		private Quaneren.Core.Plotting.Tool GetFirstCompatibleTool()
		{
			// Walks the process types in list order and returns the first collection tool of the
			// first type that has one. For a list [A, B] where the collection holds only B tools,
			// the first B tool is returned. Returns null when nothing matches, including when the
			// list is empty.
			return (CompatibilityMap[AnchorEntity].Select(processType => SettingsSource.ToolCollection.FirstOrDefault(t => t.ProcessType == processType))).FirstOrDefault(tool => tool != null);
		}

        #endregion
    }
}
