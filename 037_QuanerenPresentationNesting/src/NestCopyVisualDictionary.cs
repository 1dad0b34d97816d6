/*
 * Maps each nest to its dictionary of copy visuals and disposes all of them together.
 */
using System;
using System.Linq;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.ExtensionMethods;

namespace Quaneren.Presentation.Nesting
{
	public class NestCopyVisualDictionary : System.Collections.Generic.Dictionary<Nest, CopyVisualDictionary>, IDisposable
	{
		public NestCopyVisualDictionary() { }

		/// <summary>
		/// Builds a new inner dictionary for each nest from the source entry's nest and visuals.
		/// </summary>
		public NestCopyVisualDictionary(NestCopyVisualDictionary dictionary)
		{
			foreach (var item in dictionary)
			{
				Add(item.Key, new CopyVisualDictionary(item.Value.Nest, item.Value.Values));
			}
		}

		/// <summary>
		/// Searches every nest and returns the first visual found for the copy, or the default
		/// value when no nest has it.
		/// </summary>
		public CopyVisual GetVisual(Copy copy)
		{
			return this.Where(item => item.Value.ContainsKey(copy)).Select(item => item.Value[copy]).FirstOrDefault();
		}

		public void ReplaceNest(Nest oldNest, Nest newNest)
		{
			var copyVisualDictionary = this[oldNest];
			Remove(oldNest);
			Add(newNest, copyVisualDictionary);
		}

		#region IDisposable

		public void Dispose()
		{
			this.ForEach(i => i.Value.Dispose());
			Clear();
		}

		#endregion IDisposable
	}
}
