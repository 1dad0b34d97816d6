/*
 * Keeps material templates, material instances and nests as three flat lists, and converts between
 * that form and a list of nest groups keyed by template. ConvertToPsxmlFriendlyFormat builds the
 * groups from the nests, and the list-taking constructor rebuilds the three flat lists from such
 * groups.
 */
using System.Collections.Generic;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Materials;

namespace Quaneren.Conversion.Psxml
{
	public class MaterialNestInfo
	{
		private List<MaterialTemplate> _materialTemplates;
		private List<MaterialInstance> _materialInstances;
		private List<Nest> _nests;

		/// <summary>
		/// The inputs are copied into new lists, so adding to or removing from the passed
		/// collections later does not change this instance.
		/// </summary>
		public MaterialNestInfo(IEnumerable<MaterialTemplate> materialTemplates, IEnumerable<MaterialInstance> materialInstances, IEnumerable<Nest> nests)
		{
			_materialTemplates = new List<MaterialTemplate>(materialTemplates);
			_materialInstances = new List<MaterialInstance>(materialInstances);
			_nests = new List<Nest>(nests);
		}

		public MaterialNestInfo(List<PsxmlMaterialFormatList> psxmlLikeFormat)
		{
			CreateMaterialNestInfoFromPsxmlFirendlyFormat(psxmlLikeFormat);
		}

		public List<MaterialInstance> MaterialInstances
		{
			get { return _materialInstances; }
		}

		public List<MaterialTemplate> MaterialTemplates
		{
			get { return _materialTemplates; }
		}

		public List<Nest> Nests
		{
			get { return _nests; }
		}

		/// <summary>
		/// Appends the other instance's lists without removing duplicates, so merging the same info
		/// twice repeats its entries.
		/// </summary>
		public void AddMaterialNestInfo(MaterialNestInfo info)
		{
			_materialTemplates.AddRange(info.MaterialTemplates);
			_materialInstances.AddRange(info.MaterialInstances);
			_nests.AddRange(info.Nests);
		}

		public List<PsxmlMaterialFormatList> ConvertToPsxmlFriendlyFormat()
		{
			List<PsxmlMaterialFormatList> results = new List<PsxmlMaterialFormatList>();
			foreach (Nest nest in _nests)
			{
				MaterialTemplate matTemplate = nest.Material.Template;
				// Linear search, so groups keep the order in which each template first appears
				// among the nests.
				PsxmlMaterialFormatList foundList = results.Find(l => l.MaterialTemplate == matTemplate);
				if (foundList != null)
				{
					foundList.Add(nest);
				}
				else
				{
					// Each nest's template must be a RollTemplate, otherwise this cast throws
					// InvalidCastException.
					results.Add(new PsxmlMaterialFormatList((RollTemplate)matTemplate, nest));
				}
			}
			return results;
		}

		private void CreateMaterialNestInfoFromPsxmlFirendlyFormat(List<PsxmlMaterialFormatList> psxmlLikeFormat)
		{
			_materialTemplates = new List<MaterialTemplate>();
			_materialInstances = new List<MaterialInstance>();
			_nests = new List<Nest>();

			foreach (PsxmlMaterialFormatList pList in psxmlLikeFormat)
			{
				// A group's template is added even when the group holds no nests.
				_materialTemplates.Add(pList.MaterialTemplate);
				foreach (Nest nest in pList)
				{
					_nests.Add(nest);
					// Instances come from the nests, so a material shared by two nests is added
					// twice.
					_materialInstances.Add(nest.Material);
				}
			}
		}
	}

	public class PsxmlMaterialFormatList : List<Nest>
	{
		public RollTemplate MaterialTemplate { get; }

		public PsxmlMaterialFormatList(RollTemplate materialTemplate, IEnumerable<Nest> nests) : base(nests)
		{
			MaterialTemplate = materialTemplate;
		}

		public PsxmlMaterialFormatList(RollTemplate materialTemplate, Nest nest) : base(new List<Nest>() { nest })
		{
			MaterialTemplate = materialTemplate;
		}

		public PsxmlMaterialFormatList(RollTemplate materialTemplate) : base(new List<Nest>())
		{
			MaterialTemplate = materialTemplate;
		}
	}
}
