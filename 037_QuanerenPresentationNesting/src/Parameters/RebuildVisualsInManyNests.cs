/*
 * Maps old copies to their replacements across several nests, and records which nest each copy
 * belongs to. The constructor fills both the old-to-new copy map and CopyMap by looking each copy
 * up in the old/new nest pairs. GetUpdatedVisualDictionary uses the copy map to swap replaced
 * visuals for new ones. The IDictionary members pass straight through to the private dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Pattern;

namespace Quaneren.Presentation.Nesting.Parameters
{
   public class RebuildVisualsInManyNests : Parameter, IDictionary<Copy, Copy>
   {
      /// <summary>
      /// Old copy to new copy; this is the data every IDictionary member works on.
      /// </summary>
      private readonly Dictionary<Copy, Copy> _dictionary = new Dictionary<Copy, Copy>();

      public RebuildVisualsInManyNests(
          VisualBuildingDependencies visualBuildingDependencies,
          NestCopyVisualDictionary visuals,
          Dictionary<Copy, Copy> copies,
          Dictionary<Nest, Nest> nests)
          : base(visualBuildingDependencies)
      {
         // The visual dictionary is wrapped in a new instance, not stored by reference.
         Visuals = new NestCopyVisualDictionary(visuals);
         Nests = nests;

         // Uses Dictionary.Add, so a copy that appears twice throws ArgumentException. This covers
         // a key repeated in the copy map or a copy that is both a key and a value. A copy found
         // in neither nest of any pair throws InvalidDataException from GetNest.
         foreach (KeyValuePair<Copy, Copy> pair in copies)
         {
            _dictionary.Add(pair.Key, pair.Value);
            CopyMap.Add(pair.Key, GetNest(pair.Key));
            CopyMap.Add(pair.Value, GetNest(pair.Value));
         }
      }

      public NestCopyVisualDictionary Visuals { get; }

      public Dictionary<Nest, Nest> Nests { get; }

      public Dictionary<Copy, Nest> CopyMap { get; } = new Dictionary<Copy, Nest>();

      /// <summary>
      /// Walks the nest pairs in enumeration order and checks the old nest before the new one in
      /// each pair. It returns the first nest that contains the copy and throws
      /// InvalidDataException when none does.
      /// </summary>
      public Nest GetNest(Copy copy)
      {
         foreach(KeyValuePair<Nest, Nest> pair in Nests)
         {
            if (pair.Key.Copies.Contains(copy))
               return pair.Key;
            else if (pair.Value.Copies.Contains(copy))
               return pair.Value;
         }
         throw new InvalidDataException("Old or new nests does not contain the specified copy.");
      }

      /// <summary>
      /// Drops every current visual whose copy is a key here, keeps the rest, appends the new
      /// visuals, and builds a dictionary for the new nest. For example, current visuals for A, B
      /// and C with key A give B, C and then the new visuals.
      /// </summary>
      public CopyVisualDictionary GetUpdatedVisualDictionary(CopyVisualDictionary currentVisuals, Nest newNest, IEnumerable<CopyVisual> newVisuals)
      {
         var freshVisuals = currentVisuals.Where(i => ContainsKey(i.Key)).Select(i => i.Value);
         var updatedVisuals = currentVisuals.Values.Except(freshVisuals).Concat(newVisuals);
         return new CopyVisualDictionary(newNest, updatedVisuals);
      }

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
         // Matches only when the key exists and its mapped copy equals the given value.
         return _dictionary.ContainsKey(item.Key) && _dictionary[item.Key].Equals(item.Value);
      }

      public void CopyTo(KeyValuePair<Copy, Copy>[] array, int arrayIndex)
      {
         ((ICollection<KeyValuePair<Copy, Copy>>)_dictionary).CopyTo(array, arrayIndex);
      }

      public bool Remove(KeyValuePair<Copy, Copy> item)
      {
         // Removes by key alone; the pair's value is not compared.
         return _dictionary.Remove(item.Key);
      }

      public int Count => _dictionary.Count;
      public bool IsReadOnly => true;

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

      public Copy this[Copy key]
      {
         get { return _dictionary[key]; }
         set { _dictionary[key] = value; }
      }

      public ICollection<Copy> Keys => _dictionary.Keys;
      public ICollection<Copy> Values => _dictionary.Values;
   }
}
