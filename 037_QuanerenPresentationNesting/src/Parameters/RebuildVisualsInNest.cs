/*
 * Pairs each old copy in a nest with its replacement by position, for rebuilding visuals after the
 * nest changes. It also carries the background and material visuals, a copy visual dictionary tied
 * to the old nest, both nests, whether the new nest is current, and which geometry resource
 * generation to use. The IDictionary members pass straight through to the private old-to-new map.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.Editors.Imaging;
using Quaneren.Presentation.Core.Rendering;

namespace Quaneren.Presentation.Nesting.Parameters
{
   public class RebuildVisualsInNest : Parameter, IDictionary<Copy, Copy>
   {
      /// <summary>
      /// Old copy to new copy, filled by position in the constructor.
      /// </summary>
      private readonly Dictionary<Copy, Copy> _dictionary = new Dictionary<Copy, Copy>();

      public RebuildVisualsInNest(
          VisualBuildingDependencies visualBuildingDependencies,
          BackgroundVisual backgroundVisual,
          MaterialVisual materialVisual,
          CopyVisualDictionary copyVisuals,
          ReadOnlyCollection<Copy> oldCopies,
          ReadOnlyCollection<Copy> newCopies,
          Nest oldNest,
          Nest newNest,
          GeometryResourceGeneration resourceGeneration = GeometryResourceGeneration.New)
          : base(visualBuildingDependencies)
      {
         BackgroundVisual = backgroundVisual;
         MaterialVisual = materialVisual;
         // Built against the old nest, because these are the visuals that existed before the
         // change.
         CopyVisuals = new CopyVisualDictionary(copyVisuals, oldNest);

         // The lists must be the same length because they are paired by index. For example,
         // oldCopies [A, B] and newCopies [A2, B2] give A→A2 and B→B2.
         if (oldCopies.Count != newCopies.Count)
            throw new InvalidDataException("Counts for the old and new copies do not match.");

         // Dictionary.Add throws ArgumentException if the same old copy appears twice in
         // oldCopies.
         for (int index = 0; index < oldCopies.Count; index++)
            _dictionary.Add(oldCopies[index], newCopies[index]);

         OldNest = oldNest ?? throw new System.ArgumentNullException("oldNest");
         NewNest = newNest ?? throw new System.ArgumentNullException("newNest");
         // Current-nest status comes from PersistentId equality, so a new nest object with the
         // current nest's id counts as current.
         IsCurrentNest = newNest.PersistentId.Equals(visualBuildingDependencies.CurrentNest.PersistentId);
         // Defaults to GeometryResourceGeneration.New when the caller passes nothing.
         ResourceGeneration = resourceGeneration;
      }

      public BackgroundVisual BackgroundVisual { get; }
      public MaterialVisual MaterialVisual { get; }
      public CopyVisualDictionary CopyVisuals { get; }
      public Nest OldNest { get; }
      public Nest NewNest { get; }
      public bool IsCurrentNest { get; }
      public GeometryResourceGeneration ResourceGeneration { get; }

      /// <summary>
      /// Enumerates the old-to-new pairs in the private dictionary's order.
      /// </summary>
      public IEnumerator<KeyValuePair<Copy, Copy>> GetEnumerator()
      {
         return _dictionary.GetEnumerator();
      }

      IEnumerator IEnumerable.GetEnumerator()
      {
         return GetEnumerator();
      }

      public void Add(KeyValuePair<Copy, Copy> item)
      {
         _dictionary.Add(item.Key, item.Value);
      }

      public void Clear()
      {
         _dictionary.Clear();
      }

      public bool Contains(KeyValuePair<Copy, Copy> item)
      {
         // True only when the key exists and its mapped new copy equals the pair's value.
         return _dictionary.ContainsKey(item.Key) && _dictionary[item.Key].Equals(item.Value);
      }

      public void CopyTo(KeyValuePair<Copy, Copy>[] array, int arrayIndex)
      {
         ((ICollection<KeyValuePair<Copy, Copy>>)_dictionary).CopyTo(array, arrayIndex);
      }

      public bool Remove(KeyValuePair<Copy, Copy> item)
      {
         // Removes by key alone, without comparing the pair's value.
         return _dictionary.Remove(item.Key);
      }

      public int Count => _dictionary.Count;
      public bool IsReadOnly => true;

      /// <summary>
      /// Keys are old copies, so this asks whether a copy is being replaced.
      /// </summary>
      public bool ContainsKey(Copy key)
      {
         return _dictionary.ContainsKey(key);
      }

      public void Add(Copy key, Copy value)
      {
         _dictionary.Add(key, value);
      }

      public bool Remove(Copy key)
      {
         return _dictionary.Remove(key);
      }

      public bool TryGetValue(Copy key, out Copy value)
      {
         return _dictionary.TryGetValue(key, out value);
      }

      /// <summary>
      /// The getter throws KeyNotFoundException for a copy that is not an old copy; the setter adds
      /// or replaces the mapping.
      /// </summary>
      public Copy this[Copy key]
      {
         get { return _dictionary[key]; }
         set { _dictionary[key] = value; }
      }

      /// <summary>
      /// Keys are the old copies and Values their replacements.
      /// </summary>
      public ICollection<Copy> Keys => _dictionary.Keys;
      public ICollection<Copy> Values => _dictionary.Values;
   }
}
