/*
 * Holds a grid colour preset (name, line, origin, label and alternate label colours, and flags) as
 * observable properties with serialization metadata. Each value has a static default and a static
 * AtomicElement that pairs a key with that default and one AtomicVersion, which names the XML
 * entry for the first preset revision and the reader and builder that convert it. Backing fields
 * start at the defaults, and each setter routes through the base class Set so changes are
 * reported.
 */
using System.Windows.Media;

using Quaneren.Core;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Core.Data {
	public class GridColorPresetSettings : ObservableObject {
		public static readonly string NameDefault = "";
		/// <summary>
		/// The element key comes from nameof on the private backing field, so renaming _name
		/// changes the key; the same holds for every element below.
		/// </summary>
		public static readonly AtomicElement<string> NameElement = new AtomicElement<string>(nameof(_name), NameDefault,
			new AtomicVersion<string>(ChangeLog.Common_Preset_Rev0001_Date, GridColorPresetSettingsXml.Constants.V0001.Name, AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs)
		);

		public static readonly Color LineColorDefault = Colors.Gray;
		public static readonly AtomicElement<Color> LineColorElement = new AtomicElement<Color>(nameof(_lineColor), LineColorDefault,
			new AtomicVersion<Color>(ChangeLog.Common_Preset_Rev0001_Date, GridColorPresetSettingsXml.Constants.V0001.LineColor, AtomicReader.ReadAsMediaColor, AtomicBuilder.BuildAsIs)
		);

		public static readonly Color OriginColorDefault = Colors.Gray;
		public static readonly AtomicElement<Color> OriginColorElement = new AtomicElement<Color>(nameof(_originColor), OriginColorDefault,
			new AtomicVersion<Color>(ChangeLog.Common_Preset_Rev0001_Date, GridColorPresetSettingsXml.Constants.V0001.OriginColor, AtomicReader.ReadAsMediaColor, AtomicBuilder.BuildAsIs)
		);

		public static readonly Color LabelColorDefault = Colors.Gray;
		public static readonly AtomicElement<Color> LabelColorElement = new AtomicElement<Color>(nameof(_labelColor), LabelColorDefault,
			new AtomicVersion<Color>(ChangeLog.Common_Preset_Rev0001_Date, GridColorPresetSettingsXml.Constants.V0001.LabelColor, AtomicReader.ReadAsMediaColor, AtomicBuilder.BuildAsIs)
		);

		public static readonly Color AlternateLabelColorDefault = Colors.Gray;
		public static readonly AtomicElement<Color> AlternateLabelColorElement = new AtomicElement<Color>(nameof(_alternateLabelColor), AlternateLabelColorDefault,
			new AtomicVersion<Color>(ChangeLog.Common_Preset_Rev0001_Date, GridColorPresetSettingsXml.Constants.V0001.AlternateLabelColor, AtomicReader.ReadAsMediaColor, AtomicBuilder.BuildAsIs)
		);

		public static readonly GridColorPresetFlags FlagsDefault = GridColorPresetFlags.Default;
		/// <summary>
		/// Unlike the colour elements, flags are read through ReadAsEnum for GridColorPresetFlags.
		/// </summary>
		public static readonly AtomicElement<GridColorPresetFlags> FlagsElement = new AtomicElement<GridColorPresetFlags>(nameof(_flags), FlagsDefault,
			new AtomicVersion<GridColorPresetFlags>(ChangeLog.Common_Preset_Rev0001_Date, GridColorPresetSettingsXml.Constants.V0001.Flags, AtomicReader.ReadAsEnum<GridColorPresetFlags>, AtomicBuilder.BuildAsIs)
		);

		/// <summary>
		/// Each field starts from its matching static default, so a new instance from the empty
		/// constructor already holds the default preset.
		/// </summary>
		private string _name = NameDefault;
		private Color _lineColor = LineColorDefault;
		private Color _originColor = OriginColorDefault;
		private Color _labelColor = LabelColorDefault;
		private Color _alternateLabelColor = AlternateLabelColorDefault;
		private GridColorPresetFlags _flags = FlagsDefault;

		public GridColorPresetSettings() {
		}

		public string Name {
			get {
				return _name;
			}
			set {
				// Set receives the property expression and the field by reference, letting the
				// base class write the field and report the change for Name; the other setters
				// follow the same pattern.
				Set(() => Name, ref _name, value);
			}
		}

		public Color LineColor {
			get {
				return _lineColor;
			}
			set {
				Set(() => LineColor, ref _lineColor, value);
			}
		}

		public Color OriginColor {
			get {
				return _originColor;
			}
			set {
				Set(() => OriginColor, ref _originColor, value);
			}
		}

		public Color LabelColor {
			get {
				return _labelColor;
			}
			set {
				Set(() => LabelColor, ref _labelColor, value);
			}
		}

		public Color AlternateLabelColor {
			get {
				return _alternateLabelColor;
			}
			set {
				Set(() => AlternateLabelColor, ref _alternateLabelColor, value);
			}
		}

		public GridColorPresetFlags Flags {
			get {
				return _flags;
			}
			set {
				Set(() => Flags, ref _flags, value);
			}
		}
	}
}
