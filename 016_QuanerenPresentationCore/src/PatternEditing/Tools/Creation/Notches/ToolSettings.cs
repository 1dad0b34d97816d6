/*
 * Holds the settings of the notch creation tool as one immutable Notch value plus several update
 * flags and a selected tool reference, all exposed as bindable properties. The static constructor
 * describes each persisted field as an AtomicElement with its field name, its default, and a
 * version-1 XML reader and builder. The style, side, unit, depth and width setters build a new
 * Notch, through its With methods or its constructor, and assign it through the Notch property.
 * They then raise change notifications for the dependent flags. CompatibilityMap links each notch
 * style to the process types it accepts, and SelectedTool, AvailableTools and the enabled flags
 * use it to keep the chosen tool matching the current style.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Quaneren.Core;
using Quaneren.Core.Entities.Notches;
using Position = Quaneren.Core.Entities.Notches.Position;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Plotting;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core.Properties;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Notches
{
	[Obfuscation(Exclude = true)]
	public class ToolSettings : ToolSettingsBase
	{
		/// <summary>
		/// Created once as a fresh object, so it is equal only to itself by reference.
		/// </summary>
		public static readonly object NotchValidationKey;
		/// <summary>
		/// Serialization descriptor for _notch, built in the static constructor from the field
		/// name, NotchDefault and a version-1 XML reader and builder.
		/// </summary>
		public static readonly AtomicElement<Notch> NotchElement;

		/// <summary>
		/// NotchDefault builds a new Notch on each read, so every instance starts with its own
		/// default value.
		/// </summary>
		private Notch _notch = NotchDefault;

		/// <summary>
		/// These Default fields have no initializers and get their values in the static
		/// constructor, which runs before any instance field initializer reads them, so every flag
		/// below starts true.
		/// </summary>
		public static readonly bool StyleUpdateDefault;
		public static readonly AtomicElement<bool> StyleUpdateElement;
		private bool _styleUpdate = StyleUpdateDefault;
		public static readonly bool PlacementUpdateDefault;
		public static readonly AtomicElement<bool> PlacementUpdateElement;
		private bool _placementUpdate = PlacementUpdateDefault;
		public static readonly bool DepthUpdateDefault;
		public static readonly AtomicElement<bool> DepthUpdateElement;
		private bool _depthUpdate = DepthUpdateDefault;
		public static readonly bool WidthUpdateDefault;
		public static readonly AtomicElement<bool> WidthUpdateElement;
		private bool _widthUpdate = WidthUpdateDefault;
		public static readonly bool LocationAsUpdateDefault;
		public static readonly AtomicElement<bool> LocationAsUpdateElement;
		private bool _locationAsUpdate = LocationAsUpdateDefault;
		public static readonly AtomicElement<ToolReference> SelectedToolReferenceElement;
		private ToolReference _selectedToolReference = SelectedToolReferenceDefault;
		public static readonly bool SelectedToolUpdateDefault;
		public static readonly AtomicElement<bool> SelectedToolUpdateElement;
		private bool _selectedToolUpdate = SelectedToolUpdateDefault;

		/// <summary>
		/// The first string of each element repeats the name of the private field it describes.
		/// Each Default must be assigned before the element that receives it, because the element
		/// gets the value at construction.
		/// </summary>
		static ToolSettings()
		{
			NotchValidationKey = new object();

			NotchElement
				= new AtomicElement<Notch>(
					"_notch",
					NotchDefault,
					new AtomicVersion<Notch>(
						1,
						ToolSettingsXmlConstants.V0001.Notch,
						NotchXmlReader.BuildObject,
						NotchXmlBuilder.BuildElement
					)
				);

			// Assigned before StyleUpdateElement is built. Swapping these two statements would
			// give the element false, the unassigned bool value, as its default.
			StyleUpdateDefault = true;
			StyleUpdateElement
				= new AtomicElement<bool>(
					"_styleUpdate",
					StyleUpdateDefault,
					new AtomicVersion<bool>(
						1,
						ToolSettingsXmlConstants.V0001.StyleUpdate,
						AtomicReader.ReadAsBoolean,
						AtomicBuilder.BuildAsIs
					)
				);

			PlacementUpdateDefault = true;
			PlacementUpdateElement
				= new AtomicElement<bool>(
					"_placementUpdate",
					PlacementUpdateDefault,
					new AtomicVersion<bool>(
						1,
						ToolSettingsXmlConstants.V0001.PlacementUpdate,
						AtomicReader.ReadAsBoolean,
						AtomicBuilder.BuildAsIs
					)
				);

			DepthUpdateDefault = true;
			DepthUpdateElement
				= new AtomicElement<bool>(
					"_depthUpdate",
					DepthUpdateDefault,
					new AtomicVersion<bool>(
						1,
						ToolSettingsXmlConstants.V0001.DepthUpdate,
						AtomicReader.ReadAsBoolean,
						AtomicBuilder.BuildAsIs
					)
				);

			WidthUpdateDefault = true;
			WidthUpdateElement
				= new AtomicElement<bool>(
					"_widthUpdate",
					WidthUpdateDefault,
					new AtomicVersion<bool>(
						1,
						ToolSettingsXmlConstants.V0001.WidthUpdate,
						AtomicReader.ReadAsBoolean,
						AtomicBuilder.BuildAsIs
					)
				);

			LocationAsUpdateDefault = true;
			LocationAsUpdateElement
				= new AtomicElement<bool>(
					"_locationAsUpdate",
					LocationAsUpdateDefault,
					new AtomicVersion<bool>(
						1,
						ToolSettingsXmlConstants.V0001.LocationAsUpdate,
						AtomicReader.ReadAsBoolean,
						AtomicBuilder.BuildAsIs
					)
				);

			SelectedToolReferenceElement
				= new AtomicElement<ToolReference>(
					"_selectedToolReference",
					SelectedToolReferenceDefault,
					new AtomicVersion<ToolReference>(
						1,
						ToolSettingsXmlConstants.V0001.SelectedToolReference,
						ToolReferenceXml.ObjectBuilder.BuildObject,
						ToolReferenceXml.ElementBuilder.BuildElement
					)
				);

			SelectedToolUpdateDefault = true;
			SelectedToolUpdateElement
				= new AtomicElement<bool>(
					"_selectedToolUpdate",
					SelectedToolUpdateDefault,
					new AtomicVersion<bool>(
						1,
						ToolSettingsXmlConstants.V0001.SelectedToolUpdate,
						AtomicReader.ReadAsBoolean,
						AtomicBuilder.BuildAsIs
					)
				);
		}

		/// <summary>
		/// Built on the first read of CompatibilityMap and returned from then on.
		/// </summary>
		private static Dictionary<Style, List<ProcessType>> _compatiabilityMap;
		public static Dictionary<Style, List<ProcessType>> CompatibilityMap
		{
			get
			{
				if (_compatiabilityMap != null)
				{
					return _compatiabilityMap;
				}

				// Each of the four styles maps only to ProcessType.Notch. Any Style outside these
				// four keys would make the indexer lookups in this class throw
				// KeyNotFoundException.
				_compatiabilityMap = new Dictionary<Style, List<ProcessType>>
				{
					{
						Style.V,
						new List<ProcessType> { ProcessType.Notch }
					},
					{
						Style.Slit,
						new List<ProcessType> { ProcessType.Notch }
					},
					{
						Style.T,
						new List<ProcessType> { ProcessType.Notch }
					},
					{
						Style.Castle,
						new List<ProcessType> { ProcessType.Notch }
					},
				};

				return _compatiabilityMap;
			}
		}

		private string _header;
		private string _description;

		public override string Title => Resources.Notches;

		public override Type ToolType => typeof(ToolBase);

		public override string Category => Resources.CreateGroupLabel;

		/// <summary>
		/// Reads the Notches resource text until a value is set. Setting null brings that fallback
		/// back, and Description behaves the same way.
		/// </summary>
		public virtual string Header
		{
			get => _header ?? Resources.Notches;
			set => Set(() => Header, ref _header, value);
		}

		public virtual string Description
		{
			get => _description ?? Resources.NotchesPresetDescription;
			set => Set(() => Description, ref _description, value);
		}

		/// <summary>
		/// Depth 0.2, width 0.2 (with the same 1e-05 argument the Width setter passes), distance 0,
		/// native units, the internal side with -1 as the last position argument, and Discrete
		/// execution. These are the same side and execution values that IsInternal sets.
		/// </summary>
		public static Notch NotchDefault =>
			new Notch(
				new Layer(),
				Style.V,
				new PositiveDouble(0.2),
				new NonnegativeDouble(0.2, 1e-05),
				new Position(
					0d,
					default(Placement),
					DistanceUnits.Native,
					Side.Internal,
					-1d
				),
				ExecutionStyle.Discrete
			);
		/// <summary>
		/// Every style, side, unit, depth and width change goes through this setter, so Notch
		/// change notifications fire for each of them.
		/// </summary>
		public Notch Notch
		{
			get => _notch;
			set
			{
				Set(() => Notch, ref _notch, value);
				RaisePropertyChanged();
			}
		}


		/// <summary>
		/// Setting false leaves the notch untouched, because another style's setter must be set
		/// true instead. Either way, external availability and the tool list are refreshed.
		/// </summary>
		public bool IsVee
		{
			get => Notch.Style == Style.V;
			set
			{
				if (value)
				{
					Notch = Notch.WithStyle(Style.V);
				}

				RaisePropertyChanged(() => IsExternalEnabled);
				InvalidateAvailableTools();
			}
		}

		public bool IsTee
		{
			get => Notch.Style == Style.T;
			set
			{
				// Unlike the other style setters, this one also swaps the tool. It needs a
				// SelectedTool, and First throws InvalidOperationException when no tool in the
				// collection has a process type that T accepts.
				if (value == true)
				{
					Notch = Notch.WithStyle(Style.T);

					if (!CompatibilityMap[Style.T].Contains(SelectedTool.ProcessType)) 
					{
						SelectedTool = SettingsSource.ToolCollection.First(t => CompatibilityMap[Style.T].Contains(t.ProcessType));
					}
				}

				RaisePropertyChanged(() => IsExternalEnabled);
				InvalidateAvailableTools();
			}
		}

		public bool IsTeeEnabled
		{
			get
			{
				// Tee is offered only for Discrete execution, which IsInternal sets and IsExternal
				// replaces with Inline.
				if (SelectedTool != null && Notch.ExecutionStyle == ExecutionStyle.Discrete)
				{
					// True once the collection holds at least one tool whose process type is
					// listed for T.
					return SettingsSource.ToolCollection.Any(t => CompatibilityMap[Style.T].Contains(t.ProcessType));
				}

				return false;
			}
		}

		public bool IsSlit
		{
			get => Notch.Style == Style.Slit;
			set
			{
				if (value)
				{
					Notch = Notch.WithStyle(Style.Slit);
				}

				RaisePropertyChanged(() => IsExternalEnabled);
				InvalidateAvailableTools();
			}
		}

		/// <summary>
		/// Depends only on execution style, so an External notch, which runs Inline, disables Slit.
		/// </summary>
		public bool IsSlitEnabled
		{
			get => Notch.ExecutionStyle == ExecutionStyle.Discrete;
		}

		public bool IsCastle
		{
			get => Notch.Style == Style.Castle;
			set
			{
				if (value)
				{
					Notch = Notch.WithStyle(Style.Castle);
				}

				RaisePropertyChanged(() => IsCastleEnabled);
				RaisePropertyChanged(() => IsExternalEnabled);
				InvalidateAvailableTools();
			}
		}

		/// <summary>
		/// False when no tool is selected or the selected tool's process type is not listed for
		/// Castle.
		/// </summary>
		public bool IsCastleEnabled
		{
			get => SelectedTool != null && CompatibilityMap[Style.Castle].Contains(SelectedTool.ProcessType);
		}

		public bool StyleUpdate
		{
			get => _styleUpdate;
			set => Set(() => StyleUpdate, ref _styleUpdate, value);
		}

		/// <summary>
		/// Setting false leaves the notch unchanged and only re-announces the side and the three
		/// style-enabled flags.
		/// </summary>
		public bool IsInternal
		{
			get => Notch.Position.Side == Side.Internal;
			set
			{
				if (value)
				{
					// Choosing the internal side also forces Discrete execution, and choosing external
					// below forces Inline, so side and execution style always change together here.
					// The final position argument is reset to -1 on every side change.
					Notch
						= new Notch(
							Notch.Layer,
							Notch.Style,
							Notch.Depth,
							Notch.Width,
							new Position(
								Notch.Position.Distance,
								Notch.Position.Placement,
								Notch.Position.DistanceUnits,
								Side.Internal,
								-1d
							),
							ExecutionStyle.Discrete
						);
				}
				else
				{
					RaisePropertyChanged(() => IsInternal);
					RaisePropertyChanged(() => IsTeeEnabled);
					RaisePropertyChanged(() => IsCastleEnabled);
					RaisePropertyChanged(() => IsSlitEnabled);
				}
			}
		}

		public bool IsExternal
		{
			get => Notch.Position.Side == Side.External;
			set
			{
				if (value)
				{
					// Switching to Inline execution makes both IsTeeEnabled and IsSlitEnabled
					// return false, because both require Discrete.
					Notch
						= new Notch(
							Notch.Layer,
							Notch.Style,
							Notch.Depth,
							Notch.Width,
							new Position(
								Notch.Position.Distance,
								Notch.Position.Placement,
								Notch.Position.DistanceUnits,
								Side.External,
								-1d
							),
							ExecutionStyle.Inline
						);
				}
				else
				{
					RaisePropertyChanged(() => IsExternal);
					RaisePropertyChanged(() => IsTeeEnabled);
					RaisePropertyChanged(() => IsCastleEnabled);
					RaisePropertyChanged(() => IsSlitEnabled);
				}
			}
		}

		/// <summary>
		/// External is offered only when the style is neither T nor Slit, for example V or Castle.
		/// </summary>
		public bool IsExternalEnabled
		{
			get => !IsTee && !IsSlit;
		}

		/// <summary>
		/// Evaluated on each enumeration, so the list reflects the style at that moment. With Slit
		/// style it yields only Internal.
		/// </summary>
		public IEnumerable<Side> Placements
		{
			get
			{
				yield return Side.Internal;
				if (IsExternalEnabled)
				{
					yield return Side.External;
				}
			}
		}

		public Side SelectedPlacement
		{
			// Any side other than Internal reads as External.
			get =>
				IsInternal
					? Side.Internal
					: Side.External;
			set
			{
				// The early return matters: going through IsInternal or IsExternal again would
				// rebuild the position and reset its last argument to -1 even though the side did
				// not change.
				if (IsExternal && value == Side.External || IsInternal && value == Side.Internal)
				{
					return;
				}

				if (value == Side.Internal)
				{
					IsInternal = true;
				}
				else
				{
					IsExternal = true;
				}
			}
		}

		public bool PlacementUpdate
		{
			get => _placementUpdate;
			set => Set(() => PlacementUpdate, ref _placementUpdate, value);
		}

		/// <summary>
		/// The value is clamped to at least 0.02, so the PositiveDouble never gets zero or a
		/// negative value. For example, 0.01 or -3 stores 0.02.
		/// </summary>
		public double Depth
		{
			get => (double)Notch.Depth;
			set
			{
				Notch = Notch.WithDepth(new PositiveDouble(Math.Max(0.02, value)));
				RaisePropertyChanged(() => Depth);
			}
		}

		public bool DepthUpdate
		{
			get => _depthUpdate;
			set => Set(() => DepthUpdate, ref _depthUpdate, value);
		}

		/// <summary>
		/// The value is clamped to at least 0.01. For example, 0 stores 0.01.
		/// </summary>
		public double Width
		{
			get => (double)Notch.Width;
			set
			{
				Notch = Notch.WithWidth(new NonnegativeDouble(Math.Max(0.01, value), 1e-05));
				RaisePropertyChanged(() => Width);
			}
		}

		public bool WidthUpdate
		{
			get => _widthUpdate;
			set => Set(() => WidthUpdate, ref _widthUpdate, value);
		}

		/// <summary>
		/// With Fractional units both this flag and IsLocationAsPercentage read false. Setting
		/// either flag false changes nothing but still raises Unit.
		/// </summary>
		public bool IsLocationAsDistance
		{
			get => Notch.Position.DistanceUnits == DistanceUnits.Native;
			set
			{
				if (value)
				{
					Notch = Notch.WithPosition(Notch.Position.WithDistanceUnits(DistanceUnits.Native));
				}
				RaisePropertyChanged(() => IsLocationAsDistance);
				RaisePropertyChanged(() => Unit);
			}
		}

		public bool IsLocationAsPercentage
		{
			get => Notch.Position.DistanceUnits == DistanceUnits.Percentage;
			set
			{
				if (value)
				{
					Notch = Notch.WithPosition(Notch.Position.WithDistanceUnits(DistanceUnits.Percentage));
				}
				RaisePropertyChanged(() => IsLocationAsPercentage);
				RaisePropertyChanged(() => Unit);
			}
		}

		public IEnumerable<DistanceUnits> DistanceUnitsCollection
		{
			get
			{
				yield return DistanceUnits.Native;
				yield return DistanceUnits.Percentage;
			}
		}

		public DistanceUnits SelectedDistanceUnits
		{
			// Any unit other than Percentage, including Fractional, reads as Native.
			get =>
				IsLocationAsPercentage
					? DistanceUnits.Percentage
					: DistanceUnits.Native;
			set
			{
				// A Fractional notch given Native passes this check, because IsLocationAsDistance
				// is false. It then switches to Native and raises the event.
				if (IsLocationAsPercentage && value == DistanceUnits.Percentage
					|| IsLocationAsDistance && value == DistanceUnits.Native)
				{
					return;
				}

				if (value == DistanceUnits.Percentage)
				{
					IsLocationAsPercentage = true;
				}
				else
				{
					IsLocationAsDistance = true;
				}

				OnSelectedDistanceUnitsChanged();
			}
		}

		/// <summary>
		/// Raised only from the SelectedDistanceUnits setter after an actual change, not when the
		/// IsLocationAs setters are used directly.
		/// </summary>
		public event EventHandler SelectedDistanceUnitsChanged;

		void OnSelectedDistanceUnitsChanged()
		{
			SelectedDistanceUnitsChanged?.Invoke(this, new EventArgs());
		}

		public bool LocationAsUpdate
		{
			get => _locationAsUpdate;
			set => Set(() => LocationAsUpdate, ref _locationAsUpdate, value);
		}

		public string Unit
		{
			get
			{
				// The Native case requires SettingsSource to implement IUnitSettings, or the cast
				// throws InvalidCastException. Any unit not listed here throws
				// ArgumentOutOfRangeException.
				switch (Notch.Position.DistanceUnits)
				{
					case DistanceUnits.Native:
						return UnitsLabels.UnitsLabelFromUnits(((IUnitSettings)SettingsSource).LengthUnits);

					case DistanceUnits.Fractional:
						return "(0,1)";

					case DistanceUnits.Percentage:
						return "(%)";

					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		public System.Windows.Data.CollectionView AvailableTools
		{
			get
			{
				// GetDefaultView returns the same view for the same collection, so the filter set
				// here applies to every binding that uses the tool collection's default view.
				_availableTools = (System.Windows.Data.CollectionView) System.Windows.Data.CollectionViewSource.GetDefaultView(SettingsSource.ToolCollection);
				_availableTools.Filter = delegate (Object i)
				{
					Tool tool = i as Tool;
					// The filter reads the style at the time the view evaluates it. With style T,
					// only tools whose ProcessType is Notch pass.
					return CompatibilityMap[Notch.Style].Contains(tool.ProcessType);
				};

				return _availableTools;
			}
		}

		private System.Windows.Data.CollectionView _availableTools;

		/// <summary>
		/// The getter rebuilds the view on every read, so the change notification is what makes
		/// bindings pick up the filter for the new style.
		/// </summary>
		private void InvalidateAvailableTools()
		{
			_availableTools = null;
			RaisePropertyChanged(() => AvailableTools);
		}

		/// <summary>
		/// Walks the style's process types in list order and returns a tool of the first type that
		/// any tool has, or null when none match. List order therefore sets the priority.
		/// </summary>
		private Tool GetFirstCompatibleTool()
		{
			return CompatibilityMap[_notch.Style]
				.Select(process => SettingsSource.ToolCollection.FirstOrDefault(t => t.ProcessType == process)).FirstOrDefault(tool => tool != null);
		}

		public Tool SelectedTool
		{
			// Reading this can write: when the stored reference resolves to no tool, or to a tool
			// the current style rejects, the first compatible tool becomes the new
			// SelectedToolReference and its notifications fire.
			get
			{
				if (SettingsSource == null)
				{
					return null;
				}

				var existingTool = SettingsSource.ToolCollection.GetTool(_selectedToolReference);
				if (existingTool == null || !CompatibilityMap[_notch.Style].Contains(existingTool.ProcessType))
				{
					var newTool = GetFirstCompatibleTool();
					if (newTool == null)
					{
						return null;
					}
					SelectedToolReference = new ToolReference(newTool.ProcessType, SettingsSource.ToolCollection.GetToolIndex(newTool));
					return newTool;
				}

				return SettingsSource.ToolCollection.GetTool(_selectedToolReference);
			}
			set
			{
				// A null value, or a missing SettingsSource, leaves the reference unchanged.
				if (value == null || SettingsSource == null)
				{
					return;
				}

				SelectedToolReference = new ToolReference(value.ProcessType, SettingsSource.ToolCollection.GetToolIndex(value));

			}
		}

		/// <summary>
		/// A new reference is built on each read. It points to the first Notch tool; SelectedTool
		/// replaces it when no such tool exists.
		/// </summary>
		public static ToolReference SelectedToolReferenceDefault =>
			new ToolReference(ProcessType.Notch, 0);

		/// <summary>
		/// Its setter raises SelectedTool. A later read of SelectedTool then finds the new
		/// reference compatible and does not write again, provided GetTool resolves a reference
		/// built from GetToolIndex back to that tool.
		/// </summary>
		public ToolReference SelectedToolReference
		{
			get => _selectedToolReference;
			set
			{
				Set(() => SelectedToolReference, ref _selectedToolReference, value);

				RaisePropertyChanged(() => SelectedTool);
				RaisePropertyChanged(() => SelectedToolBrush);
				RaisePropertyChanged(() => IsTeeEnabled);
				RaisePropertyChanged(() => IsCastleEnabled);
				RaisePropertyChanged(() => IsSlitEnabled);
			}
		}

		/// <summary>
		/// Transparent when no tool resolves. The first read of SelectedTool may rewrite the
		/// reference before the brush is taken.
		/// </summary>
		public System.Windows.Media.Brush SelectedToolBrush => SelectedTool == null ? System.Windows.Media.Brushes.Transparent : SelectedTool.Color.Brush;

		public bool SelectedToolUpdate
		{
			get => _selectedToolUpdate;
			set => Set(() => SelectedToolUpdate, ref _selectedToolUpdate, value);
		}
	}
}
