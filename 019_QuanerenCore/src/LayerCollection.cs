/*
 * Holds Layer objects as a serializable list and adds lookup by layer Id.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Quaneren.Core
{
	[CollectionDataContract(Namespace = "http://quaneren.com/xml", Name = "LayerCollection"), System.Reflection.Obfuscation(Exclude = true), System.Serializable]	
	public class LayerCollection : List<Layer>
	{
		public LayerCollection()
		{			
		}

		public LayerCollection(IEnumerable<Layer> layers)
			: base(layers)
		{			
		}

		/// <summary>
		/// Scans in list order and returns the first layer whose Id matches, or null when none
		/// does, including on an empty collection.
		/// </summary>
		public Layer GetLayerById(System.Guid id)
		{
			foreach (var layer in this)
			{
				if (layer.Id == id)
					return layer;
			}

			return null;
		}
		
	}
}
