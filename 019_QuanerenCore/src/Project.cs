/*
 * Holds one serializable project: its patterns, their groups, materials, nests and the map from
 * layers to tool references, and keeps the references between them consistent. Pattern and nest
 * edits mostly build new objects with With and swap them in through the Replace methods, which
 * also repoint nest copies at the new patterns. Most mutating members set PersistenceState to
 * NotPersisted, while the serialization callbacks set it back to Persisted. The constructor and
 * OnDeserialized both run Validate, which repairs layers, rotation steps, duplicate IDs, groups
 * and copy sources before the project is used. Group and cut-count changes are reported through
 * their own events.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Anchors;
using Quaneren.Core.Entities.Notches;
using Quaneren.Core.Exceptions;
using Quaneren.Core.Geometry;
using Quaneren.Core.Logging;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Grades;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Plotting;
using Quaneren.Core.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Media;

namespace Quaneren.Core
{
	[Obfuscation(Exclude = true)]
	[DataContract(Namespace = "http://quaneren.com/xml")]
	[KnownType("GetDerivedTypes")]
	public class Project : ObservableObject
	{
		/// <summary>
		/// Whether the current contents match what was last written or read; most mutations set
		/// NotPersisted and the serialization callbacks set Persisted.
		/// </summary>
		public enum SavedState
		{
			NotPersisted,
			Persisted
		}

		public const String DefaultPlotLayerName = "Plot";

		public const String DefaultCutLayerName = "Cut";

		public const String DefaultCut2LayerName = "Cut2";

		public const String DefaultNotchLayerName = "Notch";

		public const String DefaultDrillLayerName = "Drill";

		public const String DefaultPunchLayerName = "Punch";

		public const String DefaultReferenceLayerName = "Reference";

		public const String DefaultPrintLayerName = "Print";

		public const String DefaultCreaseLayerName = "Crease";

		public Boolean IsZipFileProject { get; set; }

		/// <summary>
		/// When true, the PersistenceState setter discards every assignment, so the state stays
		/// frozen, ignoring both the NotPersisted marks from edits and the Persisted mark after
		/// saving. It is not a data member, so a deserialized project starts with false.
		/// </summary>
		public Boolean DontMarkAsPersisted { get; set; }

		private SavedState _persistenceState;

		public SavedState PersistenceState
		{
			get => (this._persistenceState);
			set
			{
				if (DontMarkAsPersisted == false)
				{
					this._persistenceState = (value);
					// The change event is raised only when the value is stored, and it is raised
					// even when the new value equals the old one.
					this.RaisePropertyChanged(() => (this.PersistenceState));
				}
			}
		}

		/// <summary>
		/// Shared static instances that serve as the keys of DefaultToolReferenceMap.
		/// </summary>
		public static readonly Layer DefaultPlotLayer = new Layer("Plot");

		public static readonly Layer DefaultCutLayer = new Layer("Cut");

		public static readonly Layer DefaultCut2Layer = new Layer("Cut2");

		public static readonly Layer DefaultNotchLayer = new Layer("Notch");

		public static readonly Layer DefaultDrillLayer = new Layer("Drill");

		public static readonly Layer DefaultPunchLayer = new Layer("Punch");

		public static readonly Layer DefaultReferenceLayer = new Layer("Reference");

		public static readonly Layer DefaultPrintLayer = new Layer("Print");

		/// <summary>
		/// Print and Crease have layers and tool references here but are left out of DefaultLayers
		/// and DefaultToolReferences, so DefaultToolReferenceMap holds no entry for them.
		/// </summary>
		public static readonly ToolReference DefaultPrintToolReference =
			new ToolReference(ProcessType.Print, 0);

		public static readonly Layer DefaultCreaseLayer = new Layer("Crease");

		public static readonly ToolReference DefaultCreaseToolReference =
			new ToolReference(ProcessType.Crease, 0);

		/// <summary>
		/// Order matters: DefaultToolReferenceMap pairs this list with DefaultToolReferences by
		/// position, so Plot maps to Mark 0, Cut to Cut 0, Cut2 to Cut 1, Notch to Notch 0, Drill
		/// to Drill 0, Punch to Punch 0 and Reference to Reference 0.
		/// </summary>
		public static readonly ReadOnlyCollection<Layer> DefaultLayers =
			new ReadOnlyCollection<Layer>(
				new List<Layer>()
				{
					DefaultPlotLayer,
					DefaultCutLayer,
					DefaultCut2Layer,
					DefaultNotchLayer,
					DefaultDrillLayer,
					DefaultPunchLayer,
					DefaultReferenceLayer
				});

		public static readonly ReadOnlyCollection<ToolReference> DefaultToolReferences =
			new ReadOnlyCollection<ToolReference>(
				new List<ToolReference>()
				{
					new ToolReference(ProcessType.Mark, 0),
					new ToolReference(ProcessType.Cut, 0),
					new ToolReference(ProcessType.Cut, 1),
					new ToolReference(ProcessType.Notch, 0),
					new ToolReference(ProcessType.Drill, 0),
					new ToolReference(ProcessType.Punch, 0),
					new ToolReference(ProcessType.Reference, 0)
				});

		/// <summary>
		/// Zip stops at the shorter list, so an entry added to only one of the two lists is
		/// silently dropped, and reordering either list changes which layer gets which tool.
		/// ToDictionary throws if two layers compare equal.
		/// </summary>
		public static readonly ReadOnlyDictionary<Layer, ToolReference> DefaultToolReferenceMap =
			new ReadOnlyDictionary<Layer, ToolReference>(
				DefaultLayers
					.Zip(
						DefaultToolReferences,
						(toolReferenceLayer, toolReference) => new
						{
							Key = toolReferenceLayer,
							Value = toolReference
						})
					.ToDictionary(x => x.Key, x => x.Value));

		public static readonly ReadOnlyCollection<Layer> DefaultSecondaryLayers = new List<Layer>().AsReadOnly();

		/// <summary>
		/// The fields are assigned before AddPatterns because adding a pattern corrects its layers
		/// against _toolReferenceMap and records it in _patternGroups. The patternGroups dictionary
		/// is stored by reference, so the caller's instance receives the groups built here.
		/// Validate then runs over the full set. persistenceState is written to the field last,
		/// which overrides the NotPersisted marks left by AddPattern without raising a change event
		/// and regardless of DontMarkAsPersisted.
		/// </summary>
		public Project(
			IEnumerable<Pattern> patterns,
			MaterialCollection materials,
			IEnumerable<Nest> nests,
			ReadOnlyDictionary<Layer, ToolReference> toolMap,
			Dictionary<Guid, Group> patternGroups,
			SavedState persistenceState = SavedState.NotPersisted)
		{
			// The field initializer leaves Guid.Empty, so every constructed project gets a fresh
			// ID here.
			this._id = Guid.NewGuid();
			this._patterns = new ObservableCollection<Pattern>();
			this._patternsReadOnly = new ReadOnlyObservableCollection<Pattern>(this._patterns);
			_patternGroups = patternGroups;
			this._materials = materials;
			this._nests = new NestCollection(nests);
			this._toolReferenceMap = new ToolReferenceMap(toolMap);
			AddPatterns(patterns);
			Validate();
			_persistenceState = persistenceState;
		}

		/// <summary>
		/// Referenced by KnownType so serialization accepts subclasses of Project from assemblies
		/// whose name contains "Quaneren".
		/// </summary>
		internal static IEnumerable<Type> GetDerivedTypes()
		{
			Type type = typeof(Project);
			// ToList snapshots the matching assemblies before their types are read.
			// IsAssignableFrom also admits indirect subclasses, and the p != type test excludes
			// Project itself. Only assemblies already loaded into the AppDomain are searched.
			return AppDomain.CurrentDomain.GetAssemblies()
				.Where(r => r.GetName().Name.Contains("Quaneren"))
				.ToList()
				.SelectMany(s => s.GetTypes())
				.Where(p => type.IsAssignableFrom(p) && p != type);
		}

		/// <summary>
		/// The Order values fix the element order in the serialized form: patterns, then groups,
		/// materials, tool references, nests and the nest length request.
		/// </summary>
		[DataMember(Name = "Patterns", Order = 10)]
		protected readonly ObservableCollection<Pattern> _patterns;

		/// <summary>
		/// Not serialized: the constructor and OnDeserialized each create it over _patterns, and it
		/// reflects later changes to that collection.
		/// </summary>
		private ReadOnlyObservableCollection<Pattern> _patternsReadOnly;

		[DataMember(Name = "PatternGroups", Order = 11)]
		private Dictionary<Guid, Group> _patternGroups;

		[DataMember(Name = "Layers", Order = 0, IsRequired = false)]
		[IgnoreDataMember]
		private readonly LayerCollection _layers;

        [DataMember(Name = "Materials", Order = 20)]
		private MaterialCollection _materials;

		[DataMember(Name = "Nests", Order = 50)]
		private NestCollection _nests;

		[DataMember(Name = "RequestNestLengthAdaptation", Order = 51)]
		private NestLengthAdaptation _requestNestLengthAdaptation;

		[DataMember(Name = "ToolReferences", Order = 40)]
		private ToolReferenceMap _toolReferenceMap;

		/// <summary>
		/// Deserialization runs neither constructors nor field initializers, so a file without this
		/// member leaves it Guid.Empty until Id assigns a value.
		/// </summary>
		[DataMember]
		private Guid _id = Guid.Empty;

		/// <summary>
		/// Defaults to true for new projects. On load, a stored false, or a missing member (because
		/// initializers are skipped), makes OnDeserialized fix rectangles once and then set the
		/// flag to true so the next save records it.
		/// </summary>
		[DataMember]
		public Boolean HasRectangleFix = true;

        /// <summary>
        /// Uses the same scheme as HasRectangleFix, gating the one-time RescaleFonts pass.
        /// </summary>
        [DataMember]
        public Boolean HasNewFontLoading = true;

		/// <summary>
		/// Not serialized, so unlike Id it differs for each in-memory object, including each load
		/// of the same file.
		/// </summary>
		private Guid _instanceId = Guid.Empty;

        #region Accessible collections

        public Guid Id
		{
			get
			{
				// Assigns a new ID on first access when none was set, e.g. for older files without
				// a stored ID.
				if (this._id == Guid.Empty)
				{
					return (this._id = Guid.NewGuid());
				}
				return (this._id);
			}
		}

		public Guid InstanceId
		{
			get
			{
				if (this._instanceId == Guid.Empty)
				{
					return (this._instanceId = Guid.NewGuid());
				}
				return (this._instanceId);
			}
		}

		public ReadOnlyObservableCollection<Pattern> Patterns
		{
			get => (this._patternsReadOnly);
		}

		/// <summary>
		/// Returns the live dictionary, so edits made through it raise no PatternGroupsChanged
		/// event and leave PersistenceState untouched.
		/// </summary>
		public Dictionary<Guid, Group> PatternGroups
		{
			get => (this._patternGroups);
		}

		public event EventHandler PatternGroupsChanged;

		private void OnPatternGroupsChanged()
		{
			PatternGroupsChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Derived from the tool reference keys, so a layer appears only while it has a tool
		/// reference.
		/// </summary>
		public IEnumerable<Layer> Layers
		{
			get => (this._toolReferenceMap.Keys);
		}

		public MaterialCollection Materials
		{
			get => this._materials;
			
			// Assigned only inside this class; each assignment marks the project unsaved and
			// raises a change event.
			private set
			{
				this._materials = (value);
				this.PersistenceState = (SavedState.NotPersisted);
				this.RaisePropertyChanged(() => (this.Materials));
			}
		}

		public ReadOnlyCollection<Nest> Nests
		{
			get => (this._nests.AsReadOnly());
		}

		/// <summary>
		/// Keyed by pattern PersistentId and not serialized. AddPattern sets new entries to zero
		/// and OnDeserialized rebuilds the dictionary with a zero for each loaded pattern. Removing
		/// a pattern leaves its entry in place.
		/// </summary>
		private Dictionary<Guid, Int32> _patternCutCounts = new Dictionary<Guid, Int32>();

		public IReadOnlyDictionary<Guid, Int32> PatternCutCounts
		{
			get => (this._patternCutCounts);
		}

		/// <summary>
		/// Overwrites the stored count and reports the one changed ID; PersistenceState is not
		/// touched.
		/// </summary>
		public void SetPatternCutCount(Pattern pattern, Int32 amount)
		{
			this._patternCutCounts[pattern.PersistentId] = amount;
			OnPatternCutCountsChanged(new[] {pattern.PersistentId});
		}

		/// <summary>
		/// Each value replaces the stored count rather than adding to it: a count of 3 with an
		/// entry of 2 becomes 2. One event reports all keys of the argument, including ones whose
		/// value did not change.
		/// </summary>
		public void SetPatternCutCounts(IReadOnlyDictionary<Guid, Int32> increments)
		{
			foreach(var entry in increments)
			{
				this._patternCutCounts[entry.Key] = entry.Value;
			}
			OnPatternCutCountsChanged(increments.Keys.ToList());
		}
		
		public event EventHandler<IReadOnlyList<Guid>> PatternCutCountsChanged;

		private void OnPatternCutCountsChanged(IReadOnlyList<Guid> changedPatterns)
		{
			PatternCutCountsChanged?.Invoke(this, changedPatterns);
		}

		/// <summary>
		/// The setter neither marks the project unsaved nor raises a change event.
		/// </summary>
		public NestLengthAdaptation RequestNestLengthAdaptation
		{
			get => this._requestNestLengthAdaptation;
			set { this._requestNestLengthAdaptation = value; }
		}

		public ReadOnlyDictionary<Layer, ToolReference> ToolReferences
		{
			// Wraps the live map without copying it, and creates a new wrapper on each access.
			get => new ReadOnlyDictionary<Layer, ToolReference>(this._toolReferenceMap);
		}

        #endregion

        #region Method Calls

		/// <summary>
		/// Returns the tools in toolCollection that are not among the values of a ToolMap built
		/// from the current references. The filter is lazy and runs when the result is enumerated.
		/// </summary>
		private IEnumerable<Tool> GetUnreferencedTools(ToolCollection toolCollection)
		{
			ToolMap toolMap = new ToolMap(this.ToolReferences, toolCollection);
			return (toolCollection.Where((t) => !toolMap.Values.Contains(t)));
		}

		/// <summary>
		/// Adds a reference for each unreferenced tool, using the tool's position among tools of
		/// the same process type as the index. With tools [Cut A, Drill B, Cut C] and C
		/// unreferenced, C gets index 1 and a Cut 1 reference on a new layer named Cut. The saved
		/// PersistenceState is restored at the end, so these placeholders do not mark the project
		/// unsaved.
		/// </summary>
		public void AddToolReferencePlaceHolders(ToolCollection toolCollection)
		{
			SavedState savedState = PersistenceState;
			foreach (Tool tool in GetUnreferencedTools(toolCollection))
			{
				int index = toolCollection.Where((t) => t.ProcessType == tool.ProcessType).IndexOf(tool);
				// IndexOf yields -1 when the tool is not among those of its process type.
				if (index == -1)
				{
					throw new InvalidOperationException(
						"A specified unreferenced tool does not exist in the tool collection.");
				}

				AddToolReference(tool, index);
			}
			this.PersistenceState = savedState;
		}

		/// <summary>
		/// Returns the existing layer when a reference with the same process type and index is
		/// already mapped. When nothing matches, FirstOrDefault yields a default pair whose Key is
		/// null, and a new layer named after the process type is mapped instead, such as Cut for
		/// ProcessType.Cut.
		/// </summary>
		public Layer AddToolReference(Tool tool, Int32 index)
		{
			Layer existingLayer = this.ToolReferences.FirstOrDefault((t) => (t.Value.ProcessType == tool.ProcessType && t.Value.Index == index)).Key;
			if (existingLayer != null)
			{
				return (existingLayer);
			}

			Layer newLayer = new Layer(tool.ProcessType.ToString());
			this._toolReferenceMap.Add(newLayer, new ToolReference(tool.ProcessType, index));
			PersistenceState = SavedState.NotPersisted;
			return (newLayer);
		}

		/// <summary>
		/// Uses the same lookup as the overload above, but a missing reference is mapped on the
		/// caller's layer instead of a new one. The caller's layer is ignored when a match already
		/// exists.
		/// </summary>
		public Layer AddToolReference(Layer layer, Tool tool, Int32 index)
		{
			Layer existingLayer = this.ToolReferences.FirstOrDefault((t) => (t.Value.ProcessType == tool.ProcessType && t.Value.Index == index)).Key;
			if (existingLayer != null)
			{
				return (existingLayer);
			}

			this._toolReferenceMap.Add(layer, new ToolReference(tool.ProcessType, index));
			PersistenceState = SavedState.NotPersisted;
			return (layer);
		}
        
		/// <summary>
		/// Removes the mapping without checking whether entities still use the layer and without
		/// raising a Layers change event.
		/// </summary>
		public void RemoveToolReference(Layer layer)
		{
			this._toolReferenceMap.Remove(layer);
			PersistenceState = SavedState.NotPersisted;
		}

		/// <summary>
		/// Chooses a project layer for a layer that may not be in the map. It returns the layer
		/// itself if mapped, else the first mapped layer whose name matches ignoring case (an
		/// entity on cut lands on Cut), else the layer mapped to the Reference process type. First
		/// throws InvalidOperationException when no Reference mapping exists, so callers rely on
		/// the map keeping one.
		/// </summary>
		private Layer GetBestProjectLayer(Layer layer)
		{
			if (this._toolReferenceMap.ContainsKey(layer))
			{
				return (layer);
			}

			Layer quisacloseLayer =
				this._toolReferenceMap.Keys.FirstOrDefault(l => (l.Name.Equals(layer.Name, StringComparison.OrdinalIgnoreCase)));
			if (quisacloseLayer != null)
			{
				return (quisacloseLayer);
			}

			return (this._toolReferenceMap.First(m => m.Value.ProcessType == ProcessType.Reference).Key);
		}

		private bool IsLayerInUse(Layer layer)
		{
			// Checks only top-level pattern entities through IsUsingLayer; perimeter options are
			// not consulted here.
			return (this._patterns.SelectMany(p => (p.Entities)).Any(e => (e.IsUsingLayer(layer))));
		}

		/// <summary>
		/// Drops references whose tool is missing from tools and whose layer no entity uses.
		/// Reference mappings are kept even then, since GetBestProjectLayer falls back on one. The
		/// ToList snapshot lets RemoveToolReference modify the map during the loop.
		/// </summary>
		private void CleanupUnusedToolReferences(ToolCollection tools)
		{
			foreach (KeyValuePair<Layer, ToolReference> toolReference in this._toolReferenceMap.ToList())
			{
				Layer layer = toolReference.Key;
				ToolReference toolReferenceDetails = toolReference.Value;
				if (toolReferenceDetails.ProcessType != ProcessType.Reference &&
					tools.HasTool(toolReferenceDetails) == false && !IsLayerInUse(layer))
				{
					RemoveToolReference(layer);
				}
			}
		}

		/// <summary>
		/// Reports the first key, in map enumeration order, that has another key with the same
		/// process type and index for which Layer.References is false. Both out values are null
		/// when no such pair exists.
		/// </summary>
		private bool HasDuplicateToolReference(out Layer original, out Layer duplicate)
		{
			foreach (KeyValuePair<Layer, ToolReference> toolReference in this._toolReferenceMap)
			{
				List<KeyValuePair<Layer, ToolReference>> similarTools =
					this._toolReferenceMap.Where(
						p =>
							!p.Key.References(toolReference.Key) &&
							p.Value.ProcessType == toolReference.Value.ProcessType &&
							p.Value.Index == toolReference.Value.Index).ToList();

				if (similarTools.Any())
				{
					original = toolReference.Key;
					duplicate = similarTools.First().Key;
					return true;
				}
			}

			original = null;
			duplicate = null;
			return false;
		}

		/// <summary>
		/// Each pass removes one duplicate and moves patterns from its layer onto the original,
		/// then rescans because the map has changed. Every pass shrinks the map, so the loop ends
		/// once no pair is left. ReplacePattern also repoints nest copies at the edited patterns.
		/// </summary>
		private void CleanupDuplicateToolReferences()
		{
			while (true)
			{
				Layer original;
				Layer duplicate;

				if (HasDuplicateToolReference(out original, out duplicate) == false)
				{
					break;
				}

				RemoveToolReference(duplicate);

				// The snapshot is needed because ReplacePattern writes into _patterns, which would
				// break enumeration of the live collection.
				foreach (Pattern pattern in this.Patterns.ToList())
				{
					Pattern editedPattern;
					if (LayerUtilities.TryReplaceLayerInPattern(pattern, duplicate, original, out editedPattern))
					{
						this.ReplacePattern(pattern, editedPattern);
					}
				}
			}
		}

		/// <summary>
		/// Unused references are removed first, so the duplicate pass only merges references that
		/// survive.
		/// </summary>
		public void CleanupToolReferences(ToolCollection tools)
		{
			CleanupUnusedToolReferences(tools);
			CleanupDuplicateToolReferences();
		}

		public bool HasToolsFromReferences(ToolCollection tools)
		{
			// True when every referenced tool exists in tools; an empty map yields true.
			return (this._toolReferenceMap.Values.All(tools.HasTool));
		}

		/// <summary>
		/// Returns false and changes nothing when any entity uses the layer, when the layer has a
		/// tool reference, or when any pattern lists it among its perimeter exclusive layers. Only
		/// after all three checks pass is it removed and a Layers change raised.
		/// </summary>
		public bool RemoveLayer(Layer layer)
		{
			if (this._patterns.SelectMany(pattern => (pattern.Entities), (_, e) => (e))
				.Any(entity => (entity.IsUsingLayer(layer))))
			{
				return (false);
			}

			if (this.ToolReferences.ContainsKey(layer))
			{
				return (false);
			}

			if (this._patterns.Any(p => (p.PerimeterOptions.ExclusiveLayers.Contains(layer))))
			{
				return (false);
			}

			this._toolReferenceMap.Remove(layer);
			PersistenceState = SavedState.NotPersisted;

			RaisePropertyChanged(() => (this.Layers));
			return (true);
		}

		/// <summary>
		/// Throws when oldLayer has no tool reference. Every pattern whose layer actually changes
		/// is collected first and swapped in one ReplacePatterns call, which also repoints nest
		/// copies; then oldLayer's reference moves to newLayer. The result carries both the
		/// old-to-new pattern map and the copy and nest changes.
		/// </summary>
		public ReplaceLayerChanges ReplaceLayer(Layer oldLayer, Layer newLayer)
		{
			if (!this._toolReferenceMap.ContainsKey(oldLayer))
			{
				throw new InvalidOperationException(
					$"Attempted to replace layer {oldLayer.Id} which has no tool reference.");
			}

			var changes = new Dictionary<Pattern, Pattern>();

			foreach (Pattern pattern in this._patterns)
			{
				Pattern editedPattern;
				if (LayerUtilities.TryReplaceLayerInPattern(pattern, oldLayer, newLayer, out editedPattern))
				{
					changes.Add(pattern, editedPattern);
				}
			}

			var patternChanges = ReplacePatterns(changes);

			ReplaceToolReference(oldLayer, newLayer);
			PersistenceState = SavedState.NotPersisted;
			return (new ReplaceLayerChanges(changes, patternChanges));
		}

		/// <summary>
		/// Moves the reference from oldLayer to newLayer. When newLayer already has its own
		/// reference, that one is kept and oldLayer's is dropped: with old Cut2 mapped to Cut 1 and
		/// new Cut mapped to Cut 0, only Cut to Cut 0 remains.
		/// </summary>
		private void ReplaceToolReference(Layer oldLayer, Layer newLayer)
		{
			if (this._toolReferenceMap.ContainsKey(oldLayer))
			{
				ToolReference toolReference = this._toolReferenceMap[oldLayer];
				this._toolReferenceMap.Remove(oldLayer);
				if (!this._toolReferenceMap.ContainsKey(newLayer))
				{
					this._toolReferenceMap.Add(newLayer, toolReference);
				}
			}
			RaisePropertyChanged(() => (this.Layers));
		}

		/// <summary>
		/// Changes the reference of an already mapped layer; returns false and changes nothing when
		/// the layer is not mapped.
		/// </summary>
		public bool ReplaceToolReference(Layer layer, ToolReference toolReference)
		{
			if (!this._toolReferenceMap.ContainsKey(layer))
			{
				return (false);
			}

			this._toolReferenceMap[layer] = toolReference;
			PersistenceState = SavedState.NotPersisted;
			return (true);
		}

        /// <summary>
        /// Each pattern gets the group whose Id equals its Group value, or null when groups is null
        /// or has no match. With null, AddPattern builds or extends the group from the project's
        /// own records.
        /// </summary>
        public void AddPatterns(IEnumerable<Pattern> patterns, IReadOnlyList<Group> groups = null)
		{
			foreach (Pattern pattern in patterns)
			{
				AddPattern(pattern,
					groups != null ? groups.FirstOrDefault((g) => (g.Id == pattern.Group)) : null);
			}
		}

		/// <summary>
		/// Rejects a second pattern with the same Id; PersistentId is not checked here. The
		/// pattern's entities are corrected in place against the tool reference map before its
		/// group is handled.
		/// </summary>
		public void AddPattern(Pattern pattern, Group group = null)
		{
			if (this._patterns.Any(p => p.Id == pattern.Id))
			{
				Debugger.Break();
				throw new InvalidOperationException("Attempted to add pattern with same ID twice.");
			}

			this._patterns.Add(pattern);

			// The dictionary is null while Validate runs during deserialization, because field
			// initializers are skipped. Patterns added at that point still get counts when
			// OnDeserialized rebuilds the dictionary.
			if (this._patternCutCounts != null)
			{
				this._patternCutCounts[pattern.PersistentId] = 0;
			}

			this.CorrectInvalidLayers(pattern);
			// A supplied group is registered or extended. Otherwise the pattern's own Group value
			// is used, and a group is created when that ID is unknown.
			if (group != null)
			{
				this.SyncPatternGroup(group, pattern);
			}
			else
			{
				this.BuildPatternGroups(new []{pattern});
			}

			OnPatternGroupsChanged();

			this.PersistenceState = (SavedState.NotPersisted);
			this.RaisePropertyChanged(() => (this.Patterns));
		}

		/// <summary>
		/// Throws when any nest copy has this exact object as its source; copies of another object
		/// with the same PersistentId do not block removal. The pattern's PersistentId is taken out
		/// of its group, and a group left empty is deleted.
		/// </summary>
		public void RemovePattern(Pattern pattern)
		{
			if (this.Nests.Any(nest => nest.Copies.Any(copy => (object) copy.Source == (object) pattern)))
			{
				Debugger.Break();
				throw new InvalidOperationException("Cannot remove pattern with nested copies.");
			}

			this._patterns.Remove(pattern);

			Group group;
			if (_patternGroups.TryGetValue(pattern.Group, out group))
			{
	            Group updatedGroup = group.RemoveItems(pattern.PersistentId);
				if (updatedGroup.Items.Any())
				{
					_patternGroups[group.Id] = updatedGroup;
				}
				else
				{
					_patternGroups.Remove(group.Id);
				}
				OnPatternGroupsChanged();
			}

			this.PersistenceState = (SavedState.NotPersisted);
			this.RaisePropertyChanged(() => (this.Patterns));
		}

		public void RemovePatterns(IEnumerable<Pattern> patterns)
		{
			foreach (Pattern pattern in patterns)
			{
				this.RemovePattern(pattern);
			}
		}

		/// <summary>
		/// Swaps one pattern and repoints every copy whose source References oldPattern. Every nest
		/// gets an entry in changes.Nests, even when none of its copies changed, so the nest
		/// collection is rebuilt from those entries whenever the project has any nest. The pattern
		/// keeps its position in _patterns. Groups and cut counts are not touched.
		/// </summary>
		public virtual ReplacePatternChanges ReplacePattern(Pattern oldPattern, Pattern newPattern)
		{
			if (!this._patterns.Contains(oldPattern))
			{
				throw new InvalidOperationException("Pattern does not exist in pattern collection.");
			}

			var changes = new ReplacePatternChanges(oldPattern, newPattern);

			foreach (var oldNest in this._nests)
			{
				var copies = new List<Nesting.Pattern.Copy>();
				foreach (var oldCopy in oldNest.Copies)
				{
					Nesting.Pattern.Copy newCopy;
					if (oldCopy.Source.References(oldPattern))
					{
						newCopy = oldCopy.WithSource(newPattern);

						changes.Copies.Add(oldCopy, newCopy);
					}
					else
					{
						newCopy = oldCopy;
					}
					copies.Add(newCopy);
				}
				var newNest = oldNest.With(copies: copies);
				changes.Nests.Add(oldNest, newNest);
			}

			if (changes.Nests.Any())
			{
				this._nests = new NestCollection(changes.Nests.Values);
			}

			int index = this._patterns.IndexOf(oldPattern);
			if (index != -1)
			{
				this._patterns[index] = newPattern;
			}
			else
			{
				this._patterns.Remove(oldPattern);
				this._patterns.Add(newPattern);
			}

			PersistenceState = SavedState.NotPersisted;
			return (changes);
		}

		/// <summary>
		/// Works on a copy of each nest's copy list, held in oldCopyMap at the same index as its
		/// nest, and writes nests back only if some copy changed. Copies are matched by the
		/// PersistentId of the old pattern. When an old pattern is not in the collection, the
		/// pattern sharing the new pattern's PersistentId stands in for it; when neither exists,
		/// the entry is logged and skipped.
		/// </summary>
		public virtual ReplacePatternChanges ReplacePatterns(Dictionary<Pattern, Pattern> patterns)
		{
			var oldCopyMap = (this._nests.Select(nest => new List<Nesting.Pattern.Copy>(nest.Copies)).ToList());
			var changes = new ReplacePatternChanges();
			foreach (Pattern oldPattern in patterns.Keys)
			{
				Pattern newPattern = patterns[oldPattern];
				Pattern validOldPattern = (this._patterns.Contains(oldPattern))
					? oldPattern
					: this._patterns.FirstOrDefault(p => (p.PersistentId.Equals(newPattern.PersistentId)));

				if (validOldPattern == null)
				{
					Debugger.Break();
					Logger.LogException(
						new UnthrownException("Project.ReplacePatterns: Pattern does not exist in pattern collection."));
					continue;
				}

				foreach (var copies in oldCopyMap)
				{
					for (int i = 0; i < copies.Count; ++i)
					{
						Nesting.Pattern.Copy oldCopy = copies[i];

						if (oldCopy.Source.PersistentId != oldPattern.PersistentId) continue;

						copies[i] = oldCopy.WithSource(newPattern);
						changes.Copies.Add(oldCopy, copies[i]);
					}
				}

				int index = this._patterns.IndexOf(validOldPattern);
				if (index != -1)
				{
					this._patterns[index] = newPattern;
				}
				else
				{
					this._patterns.Remove(validOldPattern);
					this._patterns.Add(newPattern);
				}
			}

			if (changes.Copies.Any())
			{
				// Every nest that has copies is replaced and recorded, including nests none of
				// whose copies changed; nests without copies are left alone. For copies [A1, B1]
				// and the map {A: A2}, the nest becomes nest.With(copies: [A1 sourced from A2,
				// B1]).
				for (int n = 0; n < this._nests.Count; ++n)
				{
					if (this._nests[n].Copies.Count == 0)
					{
						continue;
					}

					Nest oldNest = this._nests[n];
					Nest newNest = oldNest.With(copies: oldCopyMap[n]);
					this._nests[n] = newNest;
					changes.Nests.Add(oldNest, newNest);
				}
			}

			PersistenceState = SavedState.NotPersisted;
			return (changes);
		}

		/// <summary>
		/// Applies a result computed earlier instead of recomputing copies. Patterns are swapped by
		/// reference, and each recorded nest is found by the PersistentId of its old version and
		/// overwritten with its new version. A missing old pattern is logged and skipped.
		/// </summary>
		public virtual void ReplacePatterns(Dictionary<Pattern, Pattern> patterns, ReplacePatternChanges changes)
		{
			foreach (var pattern in patterns)
			{
				if (!this._patterns.Contains(pattern.Key))
				{
					Debugger.Break();
					Logger.LogException(
						new UnthrownException("Project.ReplacePatterns: Pattern does not exist in pattern collection."));
					continue;
				}

				var index = this._patterns.IndexOf(pattern.Key);

				if (index != -1)
				{
					this._patterns[index] = pattern.Value;
				}
				else
				{
					this._patterns.Remove(pattern.Key);
					this._patterns.Add(pattern.Value);
				}
			}

			foreach (var nest in changes.Nests)
			{
				_nests[_nests.FindIndex(n => (n.PersistentId == nest.Key.PersistentId))] =
					nest.Value;
			}

			PersistenceState = SavedState.NotPersisted;
		}

		/// <summary>
		/// Old group IDs are removed before new ones are added, so a group can be re-added under
		/// the same ID; Dictionary.Add throws if a new group's ID is still present. The patterns
		/// and precomputed changes are then applied by the overload above.
		/// </summary>
		public void ReplacePatternGroups(
			ReadOnlyCollection<Group> oldGroups,
			ReadOnlyCollection<Group> newGroups,
			Dictionary<Pattern, Pattern> patterns,
			ReplacePatternChanges changes)
		{
            foreach (Group group in oldGroups)
            {
	            if (group != null)
	            {
                    _patternGroups.Remove(group.Id);
				}
            }
            foreach (Group group in newGroups)
            {
	            if (group != null)
	            {
                    _patternGroups.Add(group.Id, group);
				}
            }

			ReplacePatterns(patterns, changes);

			OnPatternGroupsChanged();
		}

		/// <summary>
		/// oldGroups and newGroups are parallel lists: a null old entry creates the new group, a
		/// null new entry deletes the old one, and a pair replaces one group with the other. An old
		/// group whose ID is not registered is ignored. Patterns leaving a group get Guid.Empty as
		/// their group, and members of the new group get its ID. Returns the old-to-edited pattern
		/// map together with the changes from ReplacePatterns.
		/// </summary>
		public (Dictionary<Pattern, Pattern>, ReplacePatternChanges) ReplacePatternGroups(
			ReadOnlyCollection<Group> oldGroups,
			ReadOnlyCollection<Group> newGroups,
			bool setFillColors)
		{
			Dictionary<Pattern, Pattern> patterns = new Dictionary<Pattern, Pattern>();

			for (int groupIndex = 0; groupIndex < oldGroups.Count; groupIndex++)
			{
				Group oldGroup = oldGroups[groupIndex];
				Group newGroup = newGroups[groupIndex];

				if (oldGroup == null)
				{
					// Members of a newly created group are assigned its ID; the indexer lets this
					// overwrite an edit made by an earlier pair.
					foreach (Guid itemId in newGroup.Items)
					{
						Pattern pattern = _patterns.FirstOrDefault(p => p.PersistentId == itemId);
						if (pattern != null)
						{
							patterns[pattern] = pattern.With(
								null, null, newGroup.Id, null, null, null, null, null, null, null,
								null, null, null, null, null, null, null, null, null, null,
								null, null, null, null, null, null, null, null, null, true);
						}
					}

					_patternGroups.Add(newGroup.Id, newGroup);
				}
				else if (_patternGroups.ContainsKey(oldGroup.Id))
				{
					if (newGroup != null)
					{
						// Old members are set to no group unless an earlier pair already edited
						// them. Members staying in the group are only re-tagged when the group ID
						// changes.
						foreach (Guid itemId in oldGroup.Items)
						{
							Pattern pattern = _patterns.FirstOrDefault(p => p.PersistentId == itemId);
							if (pattern != null)
							{
								if (newGroup.Items.Contains(itemId))
								{
									if (oldGroup.Id != newGroup.Id)
									{
										patterns.Add(pattern, pattern.With(
											null, null, newGroup.Id, null, null, null, null, null, null, null,
											null, null, null, null, null, null, null, null, null, null,
											null, null, null, null, null, null, null, null, null, true));
									}
								}
								else
								{
									if (!patterns.ContainsKey(pattern))
									{
										patterns.Add(pattern, pattern.With(
											null, null, Guid.Empty, null, null, null, null, null, null, null,
											null, null, null, null, null, null, null, null, null, null,
											null, null, null, null, null, null, null, null, null, true));
									}
								}
							}
						}
						// Every member of the new group is then set to its ID, overwriting any
						// earlier edit, so a pattern both removed by one pair and added by another
						// ends up in the group.
						foreach (Guid itemId in newGroup.Items)
						{
							Pattern pattern = _patterns.FirstOrDefault(p => p.PersistentId == itemId);
							if (pattern != null)
							{
								patterns[pattern] = pattern.With(
									null, null, newGroup.Id, null, null, null, null, null, null, null,
									null, null, null, null, null, null, null, null, null, null,
									null, null, null, null, null, null, null, null, null, true);
							}
						}

						_patternGroups.Remove(oldGroup.Id);
						_patternGroups.Add(newGroup.Id, newGroup);
					}
					else
					{
						foreach (Guid itemId in oldGroup.Items)
						{
							Pattern pattern = _patterns.FirstOrDefault(p => p.PersistentId == itemId);
							if (pattern != null)
							{
								if (!patterns.ContainsKey(pattern))
								{
									patterns.Add(pattern, pattern.With(
										null, null, Guid.Empty, null, null, null, null, null, null, null,
										null, null, null, null, null, null, null, null, null, null,
										null, null, null, null, null, null, null, null, null, true));
								}
							}
						}

						_patternGroups.Remove(oldGroup.Id);
					}
				}
			}

			// Styles are applied to the edited patterns but keyed by the original ones, so the
			// checks compare the group before and after. A pattern moving between two groups keeps
			// its styles.
			foreach(var pattern in patterns.Keys.ToList())
			{
				var editedPattern = patterns[pattern];
				// Patterns that end up ungrouped drop the Group fill styles, switching to Grade
				// when they have a grade property and otherwise to the Material quota fill and Custom
				// pattern and copy fills.
				if (pattern.Group != Guid.Empty && editedPattern.Group == Guid.Empty)
				{
					var patternGrade = editedPattern.ExtendedPatternProperties.GetProperty<PatternGradeProperty>();

					patterns[pattern] = editedPattern.With(
						quotaFillColorStyle: patternGrade != null ? PatternFillColorStyle.Grade : PatternFillColorStyle.Material,
						patternFillColorStyle: patternGrade != null ? PatternFillColorStyle.Grade : PatternFillColorStyle.Custom,
						copyFillColorStyle: patternGrade != null ? CopyFillColorStyle.Grade : CopyFillColorStyle.Custom);

					continue;
				}
				// Only with setFillColors does a pattern newly placed into a group switch its fill
				// styles to the Group values.
				if (setFillColors && pattern.Group == Guid.Empty && editedPattern.Group != Guid.Empty)
				{
					patterns[pattern] = editedPattern.With(
						null, null, null, null, null, null, null, null, null, null,
						null, null, PatternFillColorStyle.Group, null, null, PatternFillColorStyle.Group, null, true, CopyFillColorStyle.Group, null,
						null, null, null, null, null, null, null, null, null, false);

					continue;
				}
			}

			// ReplacePatterns swaps the edited patterns in and repoints nest copies; the group
			// event fires after the patterns are in place.
			var changes = ReplacePatterns(patterns);

			OnPatternGroupsChanged();

			return (patterns, changes);
		}

		#region Project Nest/Material Methods

		/// <summary>
		/// Adds the specified ribbon material to the project with a starting nest.
		/// </summary>
		public Nest AddMaterialTemplate(MaterialTemplate template, double defaultNestLength)
		{
			Nest defaultNest = new Nest(template.GetDefaultInstance(defaultNestLength));
			AddMaterialTemplate(template, defaultNestLength, new[] {defaultNest});
			return (defaultNest);
		}

		/// <summary>
		/// Adds the specified ribbon material to the project with the requested nest information.
		/// NOTE: This method will raise all appropriate events.
		/// </summary>
		public void AddMaterialTemplate(MaterialTemplate template, double defaultNestLength,
			IEnumerable<Nest> materialNests)
		{
			// The template is added before its default instance, and the given nests are appended
			// without the copy and material checks that AddNest applies.
			var defaultInstance = template.GetDefaultInstance(defaultNestLength);

			this.Materials = Materials.WithTemplate(template);
			this.Materials = Materials.WithInstance(defaultInstance);
			_nests.AddRange(materialNests);
			PersistenceState = SavedState.NotPersisted;
		}

		/// <summary>
		/// Synchronizes the nests with materials. If a missing material cannot be found on a nest, an
		/// appropriate new one is created from the nest. If a nest references a ribbon material
		/// that does not exist, one is created using the default values. Additionally, any materials
		/// without a corresponding nest are given one.
		/// NOTE: This method will raise appropriate events. 
		/// </summary>
		public void SynchronizeNestsAndMaterials(double defaultNestLength)
		{
			bool defaultNestChanged = false;

			// Indexed loop over Nests, which is re-read on each pass. ReplaceNest puts the new
			// nest at the same position, so indexes stay valid while nests are swapped.
			for (int i = 0; i < Nests.Count; ++i)
			{
				var nest = Nests[i];

				if (!Materials.Templates.Contains(nest.Material.Template))
				{
					defaultNestChanged = true;

					// When a different template object has the same MaterialId, the result depends
					// on GetUniqueId. If it yields a new ID, the nest's template is renamed and
					// added as a separate template with its instance. If it yields the same ID,
					// the nest instead takes the existing template's default instance at the
					// nest's length.
					MaterialTemplate sameTemplateID = Materials.Templates.FirstOrDefault(t => t.MaterialId == nest.Material.Template.MaterialId);
					if (sameTemplateID != null)
					{
						String uniqueID = MaterialTemplate.GetUniqueId(Materials.Templates, nest.Material.Template.MaterialId, t => t.MaterialId);
						if (uniqueID != nest.Material.Template.MaterialId)
						{
							var uniqueTemplate = nest.Material.Template.WithMaterialId(uniqueID);
							var uniqueInstance = nest.Material.WithTemplate(uniqueTemplate);

							Materials = Materials.WithTemplate(uniqueTemplate);
							Materials = Materials.WithInstance(uniqueInstance);

							ReplaceNest(nest, nest.With(materialInstance: uniqueInstance));
						}
						else
						{
							ReplaceNest(nest, nest.With(materialInstance: sameTemplateID.GetDefaultInstance(nest.Length)));
						}
					}
					else
					{
						// No template shares the ID, so the nest's own template and instance are
						// added as they are.
						Materials = Materials.WithTemplate(nest.Material.Template);
						Materials = Materials.WithInstance(nest.Material);
					}
				}
			}

			// In the second pass, each template without an instance borrows the material of the
			// first nest using it. When no nest uses it, the template gets a default instance and
			// a new nest of defaultNestLength.
			foreach (var template in Materials.Templates)
			{
				if (Materials.Instances.FirstOrDefault(i => i.Template.References(template)) != null)
				{
					continue;
				}
				bool found = false;
				foreach (Nest nest in Nests)
				{
					if (nest.Material.Template.References(template))
					{
						Materials = Materials.WithInstance(nest.Material);
						found = true;
						defaultNestChanged = true;
						break;
					}
				}

				if (!found)
				{
					MaterialInstance defaultInstance = template.GetDefaultInstance(defaultNestLength);
					Materials = Materials.WithInstance(defaultInstance);
					_nests.Add(new Nest(defaultInstance));
					defaultNestChanged = true;
				}
			}

			// The flag limits the unsaved mark to runs that changed something.
			if (defaultNestChanged)
			{
				PersistenceState = SavedState.NotPersisted;
			}
		}

		/// <summary>
		/// Removes the specified material template from the project.
		/// All nests associated with the material are removed.
		/// </summary>
		/// <returns>The nests that were removed.</returns>
		public List<Nest> RemoveMaterialTemplate(MaterialTemplate template)
		{
			if (template == null)
			{
				Debugger.Break();
				throw new ArgumentNullException("template");
			}

			List<Nest> removedNests = new List<Nest>();
			// Nests are matched with Equals on the template. Except also removes duplicates from
			// the remaining templates, and instances are removed through
			// MaterialInstanceTemplateComparer rather than by reference.
			Nest[] newDefaultNests = Nests.Where((n) => n.Material.Template.Equals(template)).ToArray();
			foreach (Nest newDefaultNest in newDefaultNests)
			{
				removedNests.Add(newDefaultNest);
			}
			IEnumerable<MaterialInstance> newDefaultMaterialInstances = newDefaultNests.Select((n) => n.Material);

			Materials = new MaterialCollection(new MaterialTemplateCollection(
				Materials.Templates.Except(new[]
				{
					template
				})), new MaterialInstanceCollection(Materials.Instances.Except(
					newDefaultMaterialInstances,
					new MaterialInstanceTemplateComparer()
				)));

			// Nests are removed one at a time after Materials has been rebuilt; each must still be
			// present in the collection.
			foreach (Nest removedNest in removedNests)
			{
				RemoveNest(removedNest);
			}

			PersistenceState = SavedState.NotPersisted;
			return (removedNests);
		}

		/// <summary>
		/// Replaces the specified material template with the new template in every nest that uses it.
		/// NOTE: This method will raise all appropriate events.
		/// </summary>
		public virtual void ReplaceMaterialTemplate(MaterialTemplate oldTemplate, MaterialTemplate newTemplate)
		{
			// ReferenceEquals limits the change to nests holding this exact template object.
			ReplaceMaterialTemplate(oldTemplate, newTemplate, ReferenceEquals);
		}

		/// <summary>
		/// Replaces the existing version of the specified ribbon with the new ribbon.
		/// </summary>
		public virtual void ReplaceMaterialTemplate(MaterialTemplate newTemplate)
		{
			// Looks up the current template by MaterialId and does nothing when none exists; nests
			// are then matched by MaterialId too.
			var oldTemplate = Materials.Templates.FirstOrDefault(t => t.MaterialId == newTemplate.MaterialId);
			if (oldTemplate == null)
			{
				return;
			}

			ReplaceMaterialTemplate(oldTemplate, newTemplate, (o, n) => o.MaterialId == n.MaterialId);
		}

		/// <summary>
		/// Assigns the new instance into each matching nest's Material directly rather than
		/// replacing the nest. newInstances collects the material of every nest, changed or not,
		/// and passes them with both templates to WithUpdatedTemplate.
		/// </summary>
		private void ReplaceMaterialTemplate(MaterialTemplate oldTemplate, MaterialTemplate newTemplate, Func<MaterialTemplate, MaterialTemplate, bool> comparison)
		{
			var newInstances = new List<MaterialInstance>();
			foreach (Nest nest in Nests)
			{
				if (comparison(nest.Material.Template, oldTemplate))
				{
					nest.Material = nest.Material.WithTemplate(newTemplate);
				}
				newInstances.Add(nest.Material);
			}
			Materials = Materials.WithUpdatedTemplate(
				oldTemplate,
				newTemplate,
				newInstances
			);

			PersistenceState = SavedState.NotPersisted;
		}

		/// <summary>
		/// Acts only when exactly one nest holds oldInstance by reference; with no match or
		/// several, nothing changes. The nest is swapped at its position before the material
		/// collection is updated.
		/// </summary>
		public virtual void ReplaceMaterialInstance(
			MaterialInstance oldInstance,
			MaterialInstance newInstance)
		{
			var matchingNests = Nests.Where(n => (object) n.Material == (object) oldInstance).ToList();

			if (matchingNests.Count != 1)
			{
				return;
			}

			Nest nest = matchingNests.ElementAt(0);

			nest = nest.With(materialInstance: newInstance);

			ReplaceNest(matchingNests.ElementAt(0), nest);

			Materials = Materials.WithUpdatedInstance(oldInstance, newInstance);

			PersistenceState = SavedState.NotPersisted;
		}

		/// <summary>
		/// Replaces the whole material collection. Then, for each change, the first nest whose
		/// material References the old instance is swapped in place for a copy that uses the new
		/// one.
		/// </summary>
		public virtual void ReplaceMaterials(IList<MaterialInstance> instances,
			Dictionary<MaterialInstance, MaterialInstance> instanceChanges,
			IList<MaterialTemplate> templates)
		{
			Materials = new MaterialCollection(templates, instances);

			foreach (KeyValuePair<MaterialInstance, MaterialInstance> change in instanceChanges)
			{
				Nest nest = this.Nests.FirstOrDefault(n => n.Material.References(change.Key));

				if (nest != null)
				{
					var newNest = nest.With(materialInstance: change.Value);

					int index = this._nests.IndexOf(nest);
					if (index != -1)
					{
						this._nests[index] = newNest;
					}
					else
					{
						this._nests.Add(newNest);
					}
				}
			}

			PersistenceState = SavedState.NotPersisted;
		}

		/// <summary>
		/// Rejects a nest already present, a nest with a copy whose source object is not in the
		/// pattern list, and a nest whose material instance object another nest already uses. The
		/// change event is optional.
		/// </summary>
		public virtual void AddNest(Nest newNest, Boolean raisePropertyChanged)
		{
			if (this._nests.Contains(newNest))
			{
				Debugger.Break();
				throw new ArgumentException("Nest already added.");
			}
			if (newNest.Copies.Any(copy => !_patterns.Contains(copy.Source)))
			{
				Debugger.Break();
				throw new ArgumentException("Invalid copy source reference.");
			}
			if (this._nests.Any(nest => (object) nest.Material == (object) newNest.Material))
			{
				Debugger.Break();
				throw new ArgumentException("Nest material instances must be unique.");
			}

			this._nests.Add(newNest);
			PersistenceState = SavedState.NotPersisted;

			if (raisePropertyChanged)
			{
				this.RaisePropertyChanged(() => (this.Nests));
			}
		}

		/// <summary>
		/// Gets the nests of the specified material ribbon.
		/// </summary>
		public ReadOnlyCollection<Nest> GetNests(MaterialTemplate template)
		{
			// Templates are compared with ==, unlike the References checks used in ClearNests.
			return _nests.Where(nest => nest.Material.Template == template).ToList().AsReadOnly();
		}

		/// <summary>
		/// Gets the nest of the specified ribbon that has the specified index.
		/// A nest's local index is relative to the ribbon it belongs to.
		/// </summary>
		public Nest GetNest(MaterialTemplate template, Int32 localIndex)
		{
			// For nests [A0, B0, A1, B1], template A and localIndex 1 give global index 2, so A1
			// is returned.
			var targetIndex = this.GlobalIndexFromLocalIndex(template, localIndex);
			return this._nests[targetIndex];
		}

		/// <summary>
		/// Gets the nest at the specified global index. A nest's global index is relative
		/// to the entire project.
		/// </summary>
		protected Nest GetNest(Int32 globalIndex)
		{
			return this._nests[globalIndex];
		}

		/// <summary>
		/// Gets the index (in this project) of the specified nest, or -1 if the nest is not present.
		/// </summary>
		protected Int32 GetIndexOfNest(Nest nest)
		{
			return (this._nests.IndexOf(nest));
		}

		/// <summary>
		/// Gets the count of the nests associated to the given ribbon material.
		/// </summary>
		public Int32 GetNestCount(MaterialTemplate template)
		{
			return this._nests.Count(nest => nest.Material.Template == template);
		}

		/// <summary>
		/// Inserts a nest at the specified local position in relation to the specified ribbon.
		/// A nest's local index is relative to the ribbon it belongs to.
		/// </summary>
		public virtual void InsertNest(MaterialTemplate template, Int32 localIndex, Nest newNest)
		{
			var matchIndex = this.GlobalIndexFromLocalIndex(template, localIndex);
			InsertNest(matchIndex, newNest);
		}

		/// <summary>
		/// Inserts a nest at the specified global position. A nest's global index
		/// is relative to the entire project.
		/// </summary>
		protected virtual void InsertNest(Int32 globalNestIndex, Nest newNest)
		{
			// This copy check is looser than the one in AddNest. It throws only when some copy
			// source object is missing and no copy's source shares a PersistentId with any
			// pattern, so a single PersistentId match lets the nest through. The nest is not
			// checked for already being present.
			if (newNest.Copies.Any(copy => !_patterns.Contains(copy.Source)) &&
				!newNest.Copies.Any(c => this._patterns.Any(p => p.PersistentId == c.Source.PersistentId)))
			{
				Debugger.Break();
				throw new ArgumentException("Invalid copy source reference.");
			}
			if (this._nests.Any(nest => (object) nest.Material == (object) newNest.Material))
			{
				Debugger.Break();
				throw new ArgumentException("Nest material instances must be unique.");
			}
			this._nests.Insert(globalNestIndex, newNest);

			PersistenceState = SavedState.NotPersisted;
		}

		/// <summary>
		/// Replaces the nest at the specified local position in relation to the specified ribbon, with the specified replacement.
		/// A nest's local index is relative to the ribbon it belongs to.
		/// </summary>
		public virtual void ReplaceNest(MaterialTemplate template, Int32 localIndex, Nest replacementNest)
		{
			var matchIndex = this.GlobalIndexFromLocalIndex(template, localIndex);
			// Removal comes before insertion so that the uniqueness check in InsertNest does not
			// reject a replacement that keeps the old nest's material instance.
			RemoveNest(matchIndex);
			InsertNest(matchIndex, replacementNest);
		}

		/// <summary>
		/// Replaces the specified nest with the specified nest. The replaced nest is put in the same list position.
		/// </summary>
		public virtual void ReplaceNest(Nest oldNest, Nest newNest)
		{
			// Does nothing when oldNest is absent. It uses the same remove-then-insert order as
			// above, for the same material check, and the order also keeps the replacement at the
			// old position.
			int replacementIndex = this._nests.IndexOf(oldNest);
			if (replacementIndex < 0)
			{
				return;
			}
			_nests.RemoveAt(replacementIndex);
			InsertNest(replacementIndex, newNest);

			PersistenceState = SavedState.NotPersisted;
		}

		/// <summary>
		/// Replaces all nests of the project.
		/// </summary>
		public virtual void ReplaceAllNests(IReadOnlyList<Nest> newNests)
		{
			// Rejects an empty list; the new nests are not checked for copy sources or unique
			// materials.
			if (newNests.Count == 0)
			{
				throw new ArgumentException("Project.ReplaceAllNests() can't be called with an empty list.");
			}

			_nests.Clear();
			_nests.AddRange(newNests);

			PersistenceState = SavedState.NotPersisted;
			this.RaisePropertyChanged(() => (this.Nests));
		}

		public virtual void ReplaceAllMaterialNests(IReadOnlyList<Nest> newNests)
		{
			if (newNests.Count == 0)
			{
				throw new ArgumentException("Project.ReplaceAllMaterialNests() can't be called with an empty list.");
			}

			// The template of the first new nest selects which nests are removed, hence the
			// empty-list check. Replacements are appended, so that template's nests move to the
			// end: [A0, B0, A1] with [A2] becomes [B0, A2].
			_nests.RemoveAll(nest => nest.Material.Template == newNests[0].Material.Template);
			this._nests.AddRange(newNests);

			PersistenceState = SavedState.NotPersisted;
			this.RaisePropertyChanged(() => (this.Nests));
		}

		/// <summary>
		/// Removes the nest at the specified local position in relation to the specified ribbon.
		/// A nest's local index is relative to the ribbon it belongs to.
		/// </summary>
		public virtual void RemoveNest(MaterialTemplate template, Int32 localIndex)
		{
			this._nests.RemoveAt(this.GlobalIndexFromLocalIndex(template, localIndex));
			PersistenceState = SavedState.NotPersisted;
		}

		/// <summary>
		/// Removes the nest at the specified global position.
		/// A nest's global index is relative to the entire project.
		/// </summary>
		protected virtual void RemoveNest(Int32 globalIndex)
		{
			this._nests.RemoveAt(globalIndex);
			PersistenceState = SavedState.NotPersisted;
		}

		/// <summary>
		/// Removes the specified nest from the project.
		/// </summary>
		public virtual void RemoveNest(Nest nest)
		{
			// The nest must be present; its index is passed to RemoveAt unchecked.
			this._nests.RemoveAt(this._nests.IndexOf(nest));
			PersistenceState = SavedState.NotPersisted;
		}
      
        /// <summary>
        /// Removes all nests with the specified material. Should be used when deleting a ribbon.
        /// </summary>
        public virtual void ClearNests(MaterialTemplate template)
		{
            // Also removes the removed nests' material instances by assigning _materials directly,
            // so no Materials change event is raised; the Nests event and the unsaved mark still
            // follow.
            var instancesToRemove = Nests
                .Where(n => n.Material.Template.References(template))
                .Select(n => n.Material)
                .ToArray();

			this._nests.RemoveAll(n => n.Material.Template.References(template));
			this._materials = this._materials.WithoutInstances(instancesToRemove);

			PersistenceState = SavedState.NotPersisted;
			this.RaisePropertyChanged(() => (this.Nests));
		}

		#endregion

		/// <summary>
		/// Counts only nests whose template is == template and returns the full-list position of
		/// the localIndex-th one. ElementAt throws ArgumentOutOfRangeException when localIndex is
		/// negative or not below that count.
		/// </summary>
		private Int32 GlobalIndexFromLocalIndex(MaterialTemplate template, Int32 localIndex)
		{
			var match =
				_nests.Select((nest, globalIndex) => new
				{
					globalIndex,
					nest
				})
					.Where(tuple => tuple.nest.Material.Template == template)
					.ElementAt(localIndex);

			return match.globalIndex;
		}

		#endregion

		#region User made change tracking

		/// <summary>
		/// After saving, the project counts as saved and the PersistentIdCreated flags are cleared,
		/// so CriticalChangesMadeOnLoad reports false until the next load.
		/// </summary>
		[OnSerialized]
		private void OnSerialized(StreamingContext c)
		{
			PersistenceState = SavedState.Persisted;
			ClearCriticalChangesOnLoad();
		}

		/// <summary>
		/// Calls FixPs8Version in place on every rectangle entity of every pattern.
		/// </summary>
		private void FixPs8Rectangles()
		{
			foreach (var pattern in _patterns)
			{
				foreach (var entity in pattern.Entities)
				{
					var rectangle = entity as RectangleEntity;
					if (rectangle != null)
					{
						rectangle.FixPs8Version();
					}
				}
			}
		}

		/// <summary>
		/// Runs after all members are read, and the rectangle and font passes run before Validate.
		/// A missing PatternGroups member leaves the field null, and Validate needs a dictionary.
		/// The read-only wrapper and cut counts are rebuilt because no constructor or initializer
		/// ran, and the final Persisted mark overrides the unsaved marks left by Validate.
		/// </summary>
		[OnDeserialized]
        private void OnDeserialized(StreamingContext c)
        {
			if (this.HasRectangleFix == false)
			{
				FixPs8Rectangles();
				this.HasRectangleFix = (true);
			}

			if (this.HasNewFontLoading == false)
			{
				RescaleFonts();
				this.HasNewFontLoading = (true);
			}

            if (this._patternGroups == null)
            {
				this._patternGroups = (new Dictionary<Guid, Group>());
            }

            Validate();
            this._patternsReadOnly = new ReadOnlyObservableCollection<Pattern>(this._patterns);
        
			// ToDictionary throws if two patterns still share a PersistentId.
			_patternCutCounts = this._patterns.ToDictionary(p => p.PersistentId, p => 0);

			PersistenceState = SavedState.Persisted;
		}

		/// <summary>
		/// A font entity with primitives but no absolute primitives, or with an invalid scale
		/// factor, has its absolute scale reset to 1 by 1. For any other font entity, the font size
		/// is multiplied by properBounds.Height / (currentBounds.Height / 72), and the leftover
		/// ratio per axis becomes the absolute scale. With a proper height of 1 and a current
		/// height of 144, the factor is 1 / 2 = 0.5, so a size 12 font becomes 6. Entities are
		/// replaced in place by index.
		/// </summary>
		private void RescaleFonts()
		{
			for (var i = 0; i < this._patterns.Count; ++i)
			{
				Pattern pattern = this._patterns[i];

				for (var j = 0; j < pattern.Entities.Count; ++j)
				{
					FontEntity fontEntity = pattern.Entities[j] as FontEntity;
					if (fontEntity != null)
					{
						if (!fontEntity.AbsolutePrimitives.Any() && fontEntity.Primitives.Any() || !fontEntity.IsScaleFactorValid())
						{
							pattern.Entities[j] = fontEntity.With(absoluteScale: new Point2d(1, 1));
						}
						else
						{
							var properBounds = fontEntity.GetBounds();
							var currentBounds = new RectangularBounds(FontEntity.GetPrimitives(fontEntity.Layer, fontEntity.SecondaryLayers, fontEntity.Text, fontEntity.Font));

							var scale = properBounds.Height / (currentBounds.Height / 72);

							var newFont = new System.Drawing.Font(
								fontEntity.Font.FontFamily, (float)(fontEntity.Font.Size * scale),
								fontEntity.Font.Style);

							var resizedFontEntity = fontEntity.With(font: newFont,
								absoluteScale: new Point2d(1, 1));

							var newBounds = resizedFontEntity.GetBounds();

							// This is a residual correction: with a proper width of 10 and a new
							// width of 8, the absolute X scale is 1.25. The new primitives are
							// stored as the absolute ones.
							var differenceWidth = (properBounds.Width / newBounds.Width);
							var differenceHeight = (properBounds.Height / newBounds.Height);

							pattern.Entities[j] = resizedFontEntity.With(absoluteScale: new Point2d(differenceWidth, differenceHeight), absolutePrimitives: resizedFontEntity.Primitives);
						}
					}
				}
			}
		}

		/// <summary>
		/// True as soon as any pattern or nest has PersistentIdCreated set;
		/// ClearCriticalChangesOnLoad and OnSerialized reset the flags.
		/// </summary>
		public Boolean CriticalChangesMadeOnLoad()
		{
			foreach (Pattern pattern in Patterns)
			{
				if (pattern.PersistentIdCreated)
				{
					return true;
				}
			}

			foreach (Nest nest in Nests)
			{
				if (nest.PersistentIdCreated)
				{
					return true;
				}
			}

			return false;
		}

		public void ClearCriticalChangesOnLoad()
		{
			foreach (Pattern pattern in Patterns)
			{
				pattern.PersistentIdCreated = false;
			}

			foreach (Nest nest in Nests)
			{
				nest.PersistentIdCreated = false;
			}
		}

		/// <summary>
		/// Handles each copy whose source object is not in the pattern list. A pattern with the
		/// same PersistentId becomes the new source; otherwise the source is added as a new pattern
		/// moved by (1, 1), and that copy is left unchanged. Nests are swapped after the loop
		/// because ReplaceNest changes _nests, which is being enumerated.
		/// </summary>
		private void CorrectInvalidCopySourceReferences()
		{
			Dictionary<Nest, Nest> replacementMap = new Dictionary<Nest, Nest>();
			foreach (Nest nest in this._nests)
			{
				var replacementCopyMap = new Dictionary<Nesting.Pattern.Copy, Nesting.Pattern.Copy>();
				foreach (var copy in nest.Copies)
				{
					if (_patterns.Contains(copy.Source) == false)
					{
						Pattern copySourceReference =
							this._patterns.FirstOrDefault(p => p.PersistentId == copy.Source.PersistentId);
						if (copySourceReference != null)
						{
							replacementCopyMap.Add(copy, copy.WithSource(copySourceReference));
						}
						else
						{
							var newPattern =
								copy.Source.With(
									location: copy.Source.Location + new Point2d(1, 1));
							AddPattern(newPattern);
						}
					}
				}
				if (replacementCopyMap.Any())
				{
					// Retargeted copies are appended after the untouched ones: copies [c1, c2, c3]
					// with c2 retargeted become [c1, c3, retargeted c2].
					var replacementCopies = nest.Copies.Except(replacementCopyMap.Keys).Concat(replacementCopyMap.Values);
					replacementMap.Add(
						nest,
						nest.With(copies: replacementCopies));
				}
			}
			if (replacementMap.Any() == false)
			{
				return;
			}
			foreach (KeyValuePair<Nest, Nest> nestPair in replacementMap)
			{
				ReplaceNest(nestPair.Key, nestPair.Value);
			}
		}

		/// <summary>
		/// Of several patterns sharing a PersistentId, the last keeps the ID and each earlier one
		/// is swapped for MakePatternCopy: for IDs [x, y, x] only the first is replaced. Nest
		/// copies still pointing at a replaced object are repointed later in Validate by
		/// CorrectInvalidCopySourceReferences.
		/// </summary>
		private void CorrectDuplicatePatternIds()
		{
			for (var i = 0; i < this._patterns.Count - 1; ++i)
			{
				Pattern thisPattern = this._patterns[i];

				// Check any other pattern after this that has a conflicting ID
				if (this._patterns.Skip(i + 1).Any(p => p.PersistentId.Equals(thisPattern.PersistentId)))
				{
					this._patterns[i] = this._patterns[i].MakePatternCopy();
				}
			}
		}

		/// <summary>
		/// Order matters: layers are corrected against the tool map first, and duplicate IDs are
		/// resolved before groups are built from PersistentIds. Copy sources are fixed last,
		/// against the final pattern list and with groups available for any pattern the step adds.
		/// </summary>
		private void Validate()
		{
			CorrectInvalidLayers();
			CorrectInvalidReferenceLayers();
			CorrectInvalidRotationSteps();
			CorrectDuplicatePatternIds();
			this.BuildPatternGroups(this._patterns);
			CorrectInvalidCopySourceReferences();
		}

		/// <summary>
		/// A group not yet registered is first pruned to items that match an existing pattern, then
		/// given this pattern and added. A registered group only gains this pattern if it is
		/// missing; the passed group's other contents are ignored.
		/// </summary>
		private void SyncPatternGroup(Group group, Pattern pattern)
		{
			if (!_patternGroups.ContainsKey(group.Id))
			{
				group = group.RemoveItems(group.Items.Where((item) => !_patterns.Any((p) => p.PersistentId == item)).ToArray());

				if (!group.Items.Contains(pattern.PersistentId))
				{
					group = group.AddItems(pattern.PersistentId);
				}

                _patternGroups.Add(group.Id, group);
			}
			else if (!_patternGroups[group.Id].Items.Contains(pattern.PersistentId))
			{
				_patternGroups[group.Id] = _patternGroups[group.Id].AddItems(pattern.PersistentId);
			}
		}

		private void BuildPatternGroups(IReadOnlyCollection<Pattern> patterns)
		{
			// The color index is incremented before use, so the first new group takes
			// DarkColors[1], and the index wraps to 0 on reaching the count: with three colors,
			// new groups get 1, 2, 0, 1.
			int nextGroupColorIndex = 0;
			var newGroups = new List<Guid>();
            foreach (Pattern pattern in patterns)
            {
                if (pattern.Group == Guid.Empty)
                {
                    // Not in a group - nothing needs to be built
                    continue;
                }

				if (!_patternGroups.ContainsKey(pattern.Group))
				{
					// We don't have a record of the group - this is from an old project that we technically
					// could have opened up in a newer version (this scenario is very unlikely) or from an
					// ACD job with groups created outside the designer (probably through CADlink scripting).
					// In either situation, we'll need to create a group for the pattern.

					if (++nextGroupColorIndex >= PastelColors.DarkColors.Count)
					{
						nextGroupColorIndex = 0;
					}

					// The order is the registered count plus one: with two groups registered, the
					// new one is named Resources.Group followed by 3.
					String order = (_patternGroups.Count + 1).ToString();
					var groupName = Resources.Group + " " + order;
					Color fillColor = PastelColors.GetDarkColorsWithAlpha(192)[nextGroupColorIndex];
					var initialGroup = new Group(pattern.Group, groupName, order, fillColor, new List<Guid>()
					{
						pattern.PersistentId
					});

					_patternGroups.Add(pattern.Group, initialGroup);
					newGroups.Add(pattern.Group);
				}
				else if (!_patternGroups[pattern.Group].Items.Contains(pattern.PersistentId))
				{
					// The group is registered, but the pattern is missing - this may be a duplicated pattern
					// being added or some kind of error loading reference ids to the actual patterns

					_patternGroups[pattern.Group] = _patternGroups[pattern.Group].AddItems(pattern.PersistentId);
				}
			}

			// This second pass covers only groups created in this call. A fill color shared by the
			// given member patterns becomes the group color. A shared BinId and OrderId replace
			// the generated name, as in B1 - O2, or either one is used alone.
			foreach (var newGroupId in newGroups)
			{
				var group = _patternGroups[newGroupId];

				bool sameFillColor = true;
				bool sameBinId = true;
				bool sameOrderId = true;
				HSLColor commonFillColor = null;
				String commonBinId = null;
				String commonOrderId = null;

				foreach (var pattern in patterns)
				{
					if (!group.Items.Contains(pattern.PersistentId))
					{
						continue;
					}

					if (sameFillColor)
					{
						if (commonFillColor == null)
						{
							commonFillColor = pattern.PatternFillColor;
						}
						else if (commonFillColor != pattern.PatternFillColor)
						{
							sameFillColor = false;
						}
					}

					if (sameBinId)
					{
						// An empty value is passed over only while nothing has been seen yet; once
						// a value is held, a later empty or different value ends the match.
						if (String.IsNullOrEmpty(commonBinId))
						{
							commonBinId = pattern.ExtendedPatternProperties.BinId;
						}
						else if (commonBinId != pattern.ExtendedPatternProperties.BinId)
						{
							sameBinId = false;
						}
					}

					if (sameOrderId)
					{
						if (String.IsNullOrEmpty(commonOrderId))
						{
							commonOrderId = pattern.ExtendedPatternProperties.OrderId;
						}
						else if (commonOrderId != pattern.ExtendedPatternProperties.OrderId)
						{
							sameOrderId = false;
						}
					}
				}

				if (sameFillColor && commonFillColor != null)
				{
					_patternGroups[group.Id] = group.With(color: commonFillColor);
				}

				String name = null;
				var hasBinId = sameBinId && !String.IsNullOrEmpty(commonBinId);
				var hasOrderId = sameOrderId && !String.IsNullOrEmpty(commonOrderId);

				if (hasBinId && hasOrderId)
				{
					name = commonBinId + " - " + commonOrderId;
				}
				else if (hasBinId)
				{
					name = commonBinId;
				}
				else if (hasOrderId)
				{
					name = commonOrderId;
				}

				if (!String.IsNullOrEmpty(name))
				{
					_patternGroups[group.Id] = _patternGroups[group.Id].With(name: name);
				}
			}
		}

		private void CorrectInvalidRotationSteps()
		{
			for (var i = 0; i < this._patterns.Count; ++i)
			{
				Pattern pattern = this._patterns[i];
				// A step of zero is kept. Any other step below FreeRotationValue, negative ones
				// included, is replaced by FreeRotationValue.
				if (Math.Abs(pattern.Constraints.Rotation.Step) >= double.Epsilon &&
					pattern.Constraints.Rotation.Step < Nesting.Pattern.RotationConstraint.FreeRotationValue)
				{
					this._patterns[i] = pattern.With(
						constraints: pattern.Constraints.With(
							rotation: pattern.Constraints.Rotation.With(
								step: new NonnegativeDouble(
									Nesting.Pattern.RotationConstraint.FreeRotationValue,
									1e-5))));
				}
			}
		}

		/// <summary>
		/// Every layer the map lacks is moved onto GetBestProjectLayer's choice: the entity's own
		/// layer and, for continuous entities, the seam layer and the layers of notch and anchor
		/// dynamics. Other dynamic kinds and null entries are left alone. The pattern is edited in
		/// place: replaced entities are removed and their new versions appended, so they move to
		/// the end of Entities.
		/// </summary>
		private void CorrectInvalidLayers(Pattern pattern)
		{
			var entitiesToReplace = new Dictionary<Entities.Entity, Entities.Entity>();

			// Check the pattern's containing layers
			foreach (Entities.Entity entity in pattern.Entities)
			{
				if (entity == null)
				{
					continue;
				}

				Layer commonLayer =
					!this._toolReferenceMap.ContainsKey(entity.Layer) ? GetBestProjectLayer(entity.Layer) : null;
				var continuousEntity = entity as ContinuousEntity;
				if (continuousEntity == null)
				{
					if (commonLayer != null)
					{
						entitiesToReplace.Add(entity, entity.With(layer: commonLayer));
					}
					continue;
				}

				Layer seamLayer = continuousEntity.HasSeam && !this._toolReferenceMap.ContainsKey(continuousEntity.Seam.Layer)
					? GetBestProjectLayer(continuousEntity.Seam.Layer)
					: null;
				Seam seam = seamLayer != null ? continuousEntity.Seam.WithLayer(seamLayer) : null;

				var dynamicEntitiesToReplace =
					new Dictionary<DynamicEntity, DynamicEntity>();

				foreach (DynamicEntity dynamic in continuousEntity.DynamicEntities)
				{
					if (dynamic == null)
					{
						continue;
					}
					var dynamicNotch = dynamic as Notch;
					if (dynamicNotch != null)
					{
						Notch notch = dynamicNotch;
						if (this._toolReferenceMap.ContainsKey(notch.Layer))
						{
							continue;
						}

						dynamicEntitiesToReplace.Add(dynamic, notch.WithLayer(GetBestProjectLayer(notch.Layer)));
						continue;
					}

					var anchor = dynamic as Anchor;
					if (anchor == null)
					{
						continue;
					}

					if (!this._toolReferenceMap.ContainsKey(anchor.Layer))
					{
						dynamicEntitiesToReplace.Add(dynamic,
							anchor.With(layer: GetBestProjectLayer(anchor.Layer)));
					}
				}

				// A continuous entity is rebuilt when its layer, seam or dynamics need a change;
				// unchanged dynamics are carried over by looking each one up in the replacement
				// map.
				if (commonLayer != null || seam != null || dynamicEntitiesToReplace.Any())
				{
					var newDynamics = continuousEntity.DynamicEntities
						.Select(@dynamic => dynamicEntitiesToReplace.TryGetValue(@dynamic, out var found) ? found : @dynamic)
						.ToList()
						.AsReadOnly();
					entitiesToReplace.Add(
						continuousEntity,
						continuousEntity.With(
							layer: commonLayer,
							seam: seam,
							dynamicEntities: newDynamics));
				}
			}

			pattern.Entities.RemoveRange(entitiesToReplace.Keys);
			pattern.Entities.AddRange(entitiesToReplace.Values);
		}

		private void CorrectInvalidLayers()
		{
			foreach (var pattern in this._patterns)
			{
				CorrectInvalidLayers(pattern);
			}
		}

		/* This method corrects the layer of a Reference tool, if it previously was using a Cut tool.
		 * Done to fix PS7 and PS8 bugs. 
		 */

		private void CorrectInvalidReferenceLayers()
		{
			// A layer named exactly Reference (ordinal, case-sensitive) but mapped to another
			// process type is renamed by appending the process type name, so Reference mapped to
			// Cut becomes ReferenceCut. The map is rebuilt with the renamed layers. Top-level
			// entities on those layers are swapped for copies on the new layer and moved to the
			// end; seams and dynamics are not remapped here.
			if (this.ToolReferences.Any(
					toolRef =>
						toolRef.Key.Name.Equals(DefaultReferenceLayerName, StringComparison.Ordinal) &&
						!(toolRef.Value.ProcessType == ProcessType.Reference)))
			{
				var replacementToolReferenceMap = new Dictionary<Layer, ToolReference>();
				var replacedLayers = new Dictionary<Layer, Layer>();

				foreach (var entry in this.ToolReferences)
				{
					if (entry.Key.Name.Equals(DefaultReferenceLayerName, StringComparison.Ordinal) &&
						entry.Value.ProcessType != ProcessType.Reference)
					{
						string newLayerName = DefaultReferenceLayerName + entry.Value.ProcessType;

						Layer layer = entry.Key.WithName(newLayerName);
						replacedLayers[entry.Key] = layer;
						replacementToolReferenceMap[layer] = entry.Value;
					}
					else
					{
						replacementToolReferenceMap[entry.Key] = entry.Value;
					}
				}
				this._toolReferenceMap = new ToolReferenceMap(replacementToolReferenceMap);

				foreach (var pattern in this._patterns)
				{
					var replacementEntities = new Dictionary<Entities.Entity, Entities.Entity>();
					foreach (Entities.Entity entity in pattern.Entities)
					{
						if (replacedLayers.ContainsKey(entity.Layer))
						{
							replacementEntities.Add(entity, entity.With(replacedLayers[entity.Layer]));
						}
					}

					pattern.Entities.RemoveRange(replacementEntities.Keys);
					pattern.Entities.AddRange(replacementEntities.Values);
				}
			}
		}

		public RectangularBounds GetBounds()
		{
			// Combines the presentation bounds of all patterns into one RectangularBounds.
			return new RectangularBounds(this.Patterns.Select(p => p.GetPresentationBounds()));
		}

		#endregion
	}
}
