/*
 * Extends the base project with a selection of one current material template and one current nest,
 * both serialized, and keeps that selection pointing into the project's own collections. The
 * constructors resolve the given selection against the collections, falling back to a match by
 * MaterialId or PersistentId. Each override that replaces, inserts or removes nests, patterns or
 * materials first notes the current nest's index or picks a successor, then calls the base, then
 * restores or checks the selection. Nest numbers are 1-based positions among the nests of the
 * current template only. The class also keeps auto-nest settings objects that can be read from and
 * written to a zip archive, and counts the nested and cut copies of a pattern.
 */
using Quaneren.Core;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Data.Properties;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO.Compression;
using Quaneren.Presentation.Core.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;

namespace Quaneren.Presentation.Core.Data
{
	[System.Reflection.Obfuscation(Exclude = true)]
	[DataContract(Namespace = "http://quaneren.com/xml")]
	public class PresentationProject : Project
	{
		/// <summary>
		/// Expected to be a member of Nests; both serialization callbacks check this.
		/// </summary>
		[DataMember(Name = "CurrentNest")]
		private Nest _currentNest;
		
		[DataMember(Name = "CurrentMaterialTemplate")]
		private MaterialTemplate _currentMaterialTemplate;

		/// <summary>
		/// The first nest becomes current, so nests must not be empty. The current template then
		/// follows from that nest's material.
		/// </summary>
		public PresentationProject(IEnumerable<Pattern> patterns, MaterialCollection materials, IList<Nest> nests, ReadOnlyDictionary<Layer, ToolReference> toolMap, SavedState persistenceState)
			: this(patterns, materials, nests, toolMap, persistenceState, nests.First())
		{
		}

		/// <summary>
		/// Copies the inputs into a new pattern list and a NestCollection, starts with no pattern
		/// groups, and takes the current template from the current nest's material.
		/// </summary>
		public PresentationProject(IEnumerable<Pattern> patterns, MaterialCollection materials, IEnumerable<Nest> nests, ReadOnlyDictionary<Layer, ToolReference> toolMap, SavedState persistenceState, Nest currentNest)
			: this(new List<Pattern>(patterns), materials, new NestCollection(nests), new Dictionary<Guid, Group>(), toolMap, persistenceState, currentNest, currentNest.Material.Template)
		{
		}

		public PresentationProject(IEnumerable<Pattern> patterns, MaterialCollection materials, IEnumerable<Nest> nests, Dictionary<Guid, Group> patternGroups, ReadOnlyDictionary<Layer, ToolReference> toolMap, SavedState persistenceState, Nest currentNest, MaterialTemplate currentMaterialTemplate)
			: base(patterns, materials, nests, toolMap, patternGroups, persistenceState)
		{
			// Membership is tried first. If the given template object is not in the collection, a
			// template with the same MaterialId (ordinal compare) is used instead, so an equal
			// template held as a different object still resolves. When nothing matches, an
			// ArgumentException is thrown.
			if (!Materials.Templates.Contains(currentMaterialTemplate))
				_currentMaterialTemplate = Materials.Templates.FirstOrDefault(t => String.CompareOrdinal(t.MaterialId, currentMaterialTemplate.MaterialId) == 0) ?? throw new ArgumentException("Current material template does not exist in the specified materials.");
			else
				_currentMaterialTemplate = currentMaterialTemplate;

			// Same fallback for the nest, matched by PersistentId.
			if (!Nests.Contains(currentNest))
				_currentNest = Nests.FirstOrDefault(n => n.PersistentId == currentNest.PersistentId) ?? throw new ArgumentException("Current nest does not exist in the specified nests.");
			else
				_currentNest = currentNest;
		}

		#region Operations
        /// <summary>
        /// Rebuilds through the full constructor with the same collections, pattern groups, tool
        /// map and selection, marked NotPersisted.
        /// </summary>
        public PresentationProject DeepClone()
        {
            return new PresentationProject(
                Patterns,
                Materials, 
                Nests, 
                PatternGroups,
                ToolReferences, 
                SavedState.NotPersisted, 
                CurrentNest, CurrentMaterialTemplate);
        }
		#endregion

		#region Properties

		public Nest CurrentNest
		{
			get { return _currentNest; }
			// The new value must be non-null, already in Nests and on the current template, or the
			// setter throws. A change marks the project unsaved, notifies both CurrentNest and
			// CurrentNestNumber, then raises CurrentNestChanged with the old and new nest.
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");
				if (Nests.Contains(value) == false)
					throw new ArgumentOutOfRangeException("value", "Nest must be added to nest collection before it can be assigned to CurrentNest property.");
				if (value.Material.Template.Equals(CurrentMaterialTemplate) == false)
					throw new ArgumentOutOfRangeException("value", "Nest must be associated with current material.");

				var previousNest = _currentNest;
				_currentNest = value;

				PersistenceState = SavedState.NotPersisted;

				RaisePropertyChanged(() => CurrentNest);
				RaisePropertyChanged(() => CurrentNestNumber);

				OnCurrentNestChanged(previousNest, _currentNest);
			}
		}

		public event NestChangedHandler CurrentNestChanged;
		private void OnCurrentNestChanged(Nest previousNest, Nest currentNest)
		{
			CurrentNestChanged?.Invoke(this, previousNest, currentNest);
		}

		public int CurrentNestNumber
		{
			get
			{
				// The position in CurrentMaterialNests plus one, so the third nest of the current
				// template reports 3. A current nest missing from that list reports 1.
				int currentNestIndex = CurrentMaterialNests.IndexOf(_currentNest);
				return currentNestIndex == -1 ? 1 : currentNestIndex + 1;
			}
			set
			{
				// Accepts 1 up to the number of current-template nests. A value of 2 takes the
				// element at index 1 and assigns it through CurrentNest, with that setter's checks
				// and events.
				if (value < 1 || value > CurrentMaterialNests.Count)
					throw new ArgumentOutOfRangeException();

				var nextCurrentNest = CurrentMaterialNests.ElementAt(value - 1);
				CurrentNest = nextCurrentNest;
				PersistenceState = SavedState.NotPersisted;
			}
		}

		public bool IsLastNestOnCurrentMaterial
		{
			// Compares the 1-based number with the count, so with three nests on the template this
			// is true only for nest number 3.
			get { return CurrentNestNumber == CurrentMaterialNests.Count; }
		}

		public bool CanAdvanceCurrentNest
		{
			get
			{
				// Looks for a later nest on the current template that holds at least one copy;
				// empty nests after the current one don't count. With copy counts [2, 0, 1] and
				// the current nest at index 0, index 1 is skipped and index 2 returns true. If the
				// current nest is not in the list, IndexOf gives -1 and the scan starts at the
				// first nest.
				var nests = CurrentMaterialNests;
				var nestIndex = nests.IndexOf(_currentNest);
				var nestCount = nests.Count;
				
				if (nestIndex >= nestCount)
					return false;

				for (++nestIndex; nestIndex < nestCount; nestIndex++)
					if (nests[nestIndex].Copies.Count > 0)
						return true;

				return false;
			}
		}

		public MaterialTemplate CurrentMaterialTemplate
		{
			get { return _currentMaterialTemplate; }
			set
			{
				// A null value is ignored without an error; a template not in the collection
				// throws.
				if (value == null)
					return;

				if (Materials.Templates.Contains(value) == false)
					throw new ArgumentOutOfRangeException("value", "Material template must be added to template collection before it can be assigned to CurrentMaterialTemplate property.");

				_currentMaterialTemplate = value;
				PersistenceState = SavedState.NotPersisted;

				RaisePropertyChanged(() => CurrentMaterialTemplate);

				// When the current nest belongs to another template, the first nest of the new
				// template becomes current. First throws when that template has no nests.
				if (_currentNest == null || CurrentNest.Material.Template != value)
					CurrentNest = CurrentMaterialNests.First();

				RaisePropertyChanged(() => CurrentNestNumber);
			}
		}

		public ReadOnlyCollection<Nest> CurrentMaterialNests
		{
			// Rebuilt on each read by filtering Nests with Equals against the current template,
			// keeping project order. Callers get a snapshot that doesn't follow later changes.
			get { return new ReadOnlyCollection<Nest>(new List<Nest>(Nests.Where(nest => nest.Material.Template.Equals(CurrentMaterialTemplate)))); }
		}

		public string CurrentMaterialName
		{
			get
			{
				// Only roll templates carry a friendly name; any other template gets the default
				// name from resources.
				if (CurrentMaterialTemplate is RollTemplate template)
					return template.FriendlyName;

				return Resources.DefaultMaterialName;
			}
		}

		public double CurrentMaterialWidth
		{
			get
			{
				// A value of -1.0 means no width, for templates that are not rolls.
				if (CurrentMaterialTemplate is RollTemplate template)
					return template.Pattern.Width;

				return -1.0;
			}
		}

		public override void ReplaceMaterialTemplate(MaterialTemplate oldTemplate, MaterialTemplate newTemplate)
		{
			base.ReplaceMaterialTemplate(oldTemplate, newTemplate);

			// Once the base has swapped the template, the selection moves to the new one if the
			// old one was current. This can also reset the current nest.
			if (CurrentMaterialTemplate == oldTemplate)
				CurrentMaterialTemplate = newTemplate;
		}

		public override void ReplaceMaterials(IList<MaterialInstance> instances, Dictionary<MaterialInstance, MaterialInstance> instanceChanges, IList<MaterialTemplate> templates)
		{
			MaterialTemplate nextCurrentTemplate = null;

			// The replacement for the current template comes from the first instance change whose
			// old template equals it.
			foreach (var change in instanceChanges)
			{
				if (change.Key.Template.Equals(CurrentMaterialTemplate))
				{
					nextCurrentTemplate = change.Value.Template;
					break;
				}
			}

			// The index is taken before the base call replaces objects. Afterwards the nest at
			// that same index is assigned through the CurrentNest setter, so its checks and events
			// apply.
			int currentNestIndex = GetIndexOfNest(_currentNest);
			base.ReplaceMaterials(instances, instanceChanges, templates);

			if (nextCurrentTemplate != null)
				CurrentMaterialTemplate = nextCurrentTemplate;

			CurrentNest = GetNest(currentNestIndex);
		}

		private List<object> _autoNestSettings;
		/// <summary>
		/// The list is created on first access.
		/// </summary>
		private List<object> AutoNestSettings => _autoNestSettings ?? (_autoNestSettings = new List<object>());
		public void AddAutoNestSettings(object settings)
		{
			// Only one settings object is kept per exact runtime type, so adding one replaces any
			// earlier object of that type. Objects of derived types are kept separately.
			RemoveAutoNestSettings(settings.GetType());
			AutoNestSettings.Add(settings);
		}
		public void RemoveAutoNestSettings(Type settingsType)
		{
			AutoNestSettings.RemoveAll(s => s.GetType() == settingsType);
		}
		public T GetAutoNestSettings<T>()
		{
			// OfType also matches derived types and the first match wins; the default of T is
			// returned when none matches.
			return AutoNestSettings.OfType<T>().FirstOrDefault();
		}
		public void ReadAutoNestSettingsFromArchive(ZipArchive archive)
		{
			// Each kind of settings is read separately. A null result leaves any settings already
			// held for that kind in place.
			var scaposSettings = ScaposSettings.ReadFromArchive(archive);
			if (scaposSettings != null)
				AddAutoNestSettings(scaposSettings);

			var forgeSettings = ForgeSettings.ReadFromArchive(archive);
			if (forgeSettings != null)
				AddAutoNestSettings(forgeSettings);
		}
		public void WriteAutoNestSettingsToArchive(ZipArchive archive, bool deleteExistingSettings)
		{
			// Writes whatever is held for each kind, which may be null. What happens to null and
			// to deleteExistingSettings is decided by the settings classes.
			ScaposSettings.WriteToArchive(archive, GetAutoNestSettings<ScaposSettings>(), deleteExistingSettings);
			ForgeSettings.WriteToArchive(archive, GetAutoNestSettings<ForgeSettings>(), deleteExistingSettings);
		}

		/// <summary>
		/// A project whose selection points outside its own collections is refused before it is
		/// written.
		/// </summary>
		[OnSerializing]
		private void OnSerializing(StreamingContext context)
		{
			if (Nests.Contains(CurrentNest) == false)
				throw new SerializationException("Invalid current nest reference.");

			if (Materials.Templates.Contains(CurrentMaterialTemplate) == false)
				throw new SerializationException("Invalid current material template reference.");
		}

		[OnDeserialized]
		private void OnDeserialized(StreamingContext context)
		{
			if (Nests.Contains(CurrentNest) == false)
				throw new SerializationException("Invalid current nest reference.");

			if (Materials.Templates.Contains(CurrentMaterialTemplate) == false)
				throw new SerializationException("Invalid current material template reference.");

			if (_currentNest == null && Nests.Count > 0)
				_currentNest = Nests.First();

			if (_currentMaterialTemplate == null)
				_currentMaterialTemplate = Materials.Templates.First();

			// Derived (notched) patterns have their perimeter requested after loading: one saved
			// with the pattern is taken as it is, a missing one is worked out here.
			foreach (var pattern in Patterns)
			{
				if (pattern.PerimeterType == PerimeterType.Derived)
				{
					pattern.GetPerimeterWithNotches();
				}
			}
		}

		public override ReplacePatternChanges ReplacePattern(Pattern oldPattern, Pattern newPattern)
		{
			// Same index-restore order as ReplaceMaterials.
			int currentNestIndex = GetIndexOfNest(_currentNest);
			var changes = base.ReplacePattern(oldPattern, newPattern);

			CurrentNest = GetNest(currentNestIndex);

			return changes;
		}

		public override ReplacePatternChanges ReplacePatterns(Dictionary<Pattern, Pattern> patterns)
		{
			int currentNestIndex = GetIndexOfNest(_currentNest);
			var changes = base.ReplacePatterns(patterns);
			CurrentNest = GetNest(currentNestIndex);

			return changes;
		}

		public override void ReplacePatterns(Dictionary<Pattern, Pattern> patterns, ReplacePatternChanges changes)
		{
			int currentNestIndex = GetIndexOfNest(_currentNest);
			base.ReplacePatterns(patterns, changes);

			CurrentNest = GetNest(currentNestIndex);
		}

		public override void AddNest(Nest newNest, bool raisePropertyChanged)
		{
			// The base is always called without notifications. Notifications are raised here only
			// when the new nest becomes current because there was none.
			base.AddNest(newNest, false);

			if (_currentNest == null)
			{
				_currentNest = newNest;

				if (raisePropertyChanged)
				{
					RaisePropertyChanged(() => Nests);
					RaisePropertyChanged(() => CurrentNest);
				}
			}

			if (Nests.Contains(_currentNest) == false)
				throw new ArgumentOutOfRangeException("newNest", "Nest must be added to nest collection before it can be assigned to CurrentNest property.");
		}

		public override void InsertNest(MaterialTemplate template, int localIndex, Nest nest)
		{
			base.InsertNest(template, localIndex, nest);

			if (_currentNest == null)
				_currentNest = nest;

			if (Nests.Contains(_currentNest) == false)
				throw new ArgumentOutOfRangeException("localIndex", "Nest must be added to nest collection before it can be assigned to CurrentNest property.");

			// An insert can shift the current nest's position within its template, so the number
			// is re-announced.
			RaisePropertyChanged(() => CurrentNestNumber);
		}

		public override void ReplaceNest(MaterialTemplate template, int localIndex, Nest replacementNest)
		{
			// The count guard keeps an empty template from being indexed. If the replaced slot
			// held the current nest, the field is swapped directly, which skips the setter's
			// checks and events.
			bool isCurrent = GetNestCount(template) > 0 && ReferenceEquals(GetNest(template, localIndex), _currentNest);
			base.ReplaceNest(template, localIndex, replacementNest);

			if (isCurrent)
				_currentNest = replacementNest;

			if (Nests.Contains(_currentNest) == false)
				throw new ArgumentOutOfRangeException("localIndex", "Nest must be added to nest collection before it can be assigned to CurrentNest property.");
		}

		public override void ReplaceNest(Nest oldNest, Nest newNest)
		{
			// Here the setter is used, so change notifications and CurrentNestChanged fire.
			bool isCurrent = ObjectExtensions.References(oldNest, _currentNest);
			base.ReplaceNest(oldNest, newNest);

			if(isCurrent)
				CurrentNest = newNest;
		}

		public override void ReplaceAllNests(IReadOnlyList<Nest> newNests)
		{
			// The successor is picked before the base call, because CurrentNestNumber reads the
			// collection that is about to be replaced.
			var nextCurrentNest = GetNewCurrentNest(newNests);

			base.ReplaceAllNests(newNests);

			CurrentNest = nextCurrentNest;
		}

		public override void ReplaceAllMaterialNests(IReadOnlyList<Nest> newNests)
		{
			var nextCurrentNest = GetNewCurrentNest(newNests);

			base.ReplaceAllMaterialNests(newNests);

			CurrentNest = nextCurrentNest;
		}

		public override void RemoveNest(MaterialTemplate template, int localIndex)
		{
			// The successor is chosen before removal: the previous nest on the template, else the
			// next, else null. Removing index 0 of three nests makes the nest at index 1 current.
			if (ReferenceEquals(GetNest(template, localIndex), _currentNest))
			{
				if (localIndex > 0)
					_currentNest = GetNest(template, localIndex - 1);
				else if (GetNestCount(template) > 1)
					_currentNest = GetNest(template, localIndex + 1);
				else
					_currentNest = null; // This was the last template nest
			}

			base.RemoveNest(template, localIndex);

			if (_currentNest != null && Nests.Contains(_currentNest) == false)
				throw new ArgumentOutOfRangeException("localIndex", "Nest must be added to nest collection before it can be assigned to CurrentNest property.");
		}

		public override void RemoveNest(Nest nest)
		{
			RemoveNest(nest, -1);
		}

		public void RemoveNest(Nest nest, int newCurrentNestIndex)
		{
			// A newCurrentNestIndex inside the current template's nests picks that nest. The -1
			// passed by RemoveNest(Nest) falls through to the neighbour rule. When the removed
			// nest was the only one on its template, the nest before it in the whole project
			// becomes current, or null if it was first.
			if (ObjectExtensions.References(nest, _currentNest))
			{
				var nests = CurrentMaterialNests;
				var nestIndex = nests.IndexOf(nest);

				if (newCurrentNestIndex >= 0 && newCurrentNestIndex < nests.Count)
					_currentNest = nests[newCurrentNestIndex];
				else if (nestIndex > 0)
					_currentNest = nests[nestIndex - 1];
				else if (nestIndex == 0 && GetNestCount(nest.Material.Template) > 1)
					_currentNest = nests[1];
				else // This was the last template nest
				{
					int nestIndexInProject = Nests.IndexOf(nest);
					_currentNest = nestIndexInProject > 0 ? Nests[nestIndexInProject - 1] : null;
				}
			}

			base.RemoveNest(nest);

			if (_currentNest != null && Nests.Contains(_currentNest) == false)
				throw new ArgumentOutOfRangeException("nest", "Nest must be added to nest collection before it can be assigned to CurrentNest property.");
		}

		public override void ClearNests(MaterialTemplate template)
		{
			// Cleared before the base call when it belongs to the template. A change notification
			// is raised when the current nest ends up different.
			var previousNest = _currentNest;
			// Only a current nest whose template is the same object as the cleared one is dropped.
			if (_currentNest != null && ObjectExtensions.References(_currentNest.Material.Template, template))
				_currentNest = null;
			base.ClearNests(template);

			if (!ReferenceEquals(previousNest, _currentNest))
				RaisePropertyChanged(() => CurrentNest);
		}

		public Nest GetNewCurrentNest(IReadOnlyCollection<Nest> newNests)
		{
			// Keeps the same 1-based position, clamped to the new list. With current number 4 and
			// two new nests on the current template, index 3 is clamped to 1. Templates here are
			// compared by reference.
			var index = Math.Max(CurrentNestNumber - 1, 0);
			var nestsForCurrentMaterial = newNests.Where(n => n.Material.Template == CurrentMaterialTemplate).ToList();

			if (index >= nestsForCurrentMaterial.Count)
				index = nestsForCurrentMaterial.Count - 1;

			return nestsForCurrentMaterial[index];
		}

		/// <summary>
		/// Copies of the pattern placed on the nests, each counted once per ply.
		/// </summary>
		public int GetCopyCountPlyAdjusted(Pattern pattern)
		{
			// A nest holding 3 copies of the pattern at ply 2 adds 6.
			return Nests.Sum(nest => nest.Copies.Count(copy => ReferenceEquals(copy.Source, pattern)) * nest.Ply);
		}

		/// <summary>
		/// Copies of the pattern placed on the nests, each counted once per ply, plus the copies
		/// already cut where the condition counts them: always under Always, never under Never,
		/// and under OnlyHideShotNests only while the current material is a hide.
		/// </summary>
		public int GetCutAndNestedCopyCount(Pattern pattern, CutCopyRestrictionCondition condition)
		{
			var nestedCount = GetCopyCountPlyAdjusted(pattern);

			// With 10 nested copies and 4 recorded as cut, Always gives 14, and Never gives 10. A
			// pattern with no entry in PatternCutCounts adds 0.
			var isCountingCutCopies = condition == CutCopyRestrictionCondition.Always ||
				(condition == CutCopyRestrictionCondition.OnlyHideShotNests && CurrentMaterialTemplate != null && CurrentMaterialTemplate.IsHideMaterial);

			var cutCount = isCountingCutCopies && PatternCutCounts.TryGetValue(pattern.PersistentId, out var count) ? count : 0;

			return cutCount + nestedCount;
		}

		/// <summary>
		/// Copies of the pattern already cut, counted where the condition counts them against the
		/// given nests of the current material: always under Always, never under Never, and under
		/// OnlyHideShotNests only when one of the nests has a hide perimeter.
		/// </summary>
		public int GetCutCopyCountOnCurrentMaterialNests(Pattern pattern, IReadOnlyList<Nest> nests, CutCopyRestrictionCondition condition)
		{
			// The hide test here is whether any of the given nests has a hide perimeter, not
			// whether the current template is a hide material.
			return GetCutCopyCountOnCurrentMaterialNests(pattern, nests.Any(nest => nest.HidePerimeter != null), condition);
		}

		public int GetCutCopyCountOnCurrentMaterialNests(Pattern pattern, bool hasHidePerimeter, CutCopyRestrictionCondition condition)
		{
			var isCountingCutCopies = condition == CutCopyRestrictionCondition.Always ||
				(condition == CutCopyRestrictionCondition.OnlyHideShotNests && hasHidePerimeter);

			return isCountingCutCopies && PatternCutCounts.TryGetValue(pattern.PersistentId, out var count) ? count : 0;
		}
		#endregion
	}
}
