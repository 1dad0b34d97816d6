/*
 * Presents the choice of one nest from an id-to-name map as an editable property, exposing that
 * choice both as an index into the map and as the chosen NestId and name. Immutable turns the
 * current choice back into a WorkflowNest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Quaneren.Core;
using Workflow.Data.Product;
using Workflow.Data.Product.Properties;
using Workflow.Orders.Product.Interfaces;
using Workflow.Orders.Product.Properties;

using R = Workflow.Properties.Resources;

namespace Workflow.Orders.Product
{
	[Obfuscation(Exclude = true)]
	public class NestOrder : Property
	{
		private class NestProperty : WorkflowProperty
		{
			public NestProperty(string nestName) : base(string.Empty, nestName, string.Empty, false)
			{
			}
			public override string GetNickname()
			{
				return R.NestNickname;
			}
			public override bool Locked => false;
		}
		private readonly Dictionary<Guid, string> _nests;
		private int _selectedNest;

		public NestOrder(IPropertyTopLevel topLevel, IPropertyParent parent, WorkflowNest nest, Dictionary<Guid, string> nestList)
			: base(topLevel, parent, new NestProperty(nest.Name))
		{
			_nests = nestList;
			NestId = nest.NestId;
			if (_nests.ContainsKey(NestId))
			{
				// The index follows dictionary enumeration order, which Keys and Values share. For
				// example, with ids A→"Left" and B→"Right" and NestId B, SelectedNest becomes 1.
				SelectedNest = _nests.Keys.ToList().IndexOf(NestId);
			}
			else
			{
				SelectedNest = -1;
			}
		}

		public override string Nickname => R.NestNickname;
		public Guid NestId { get; private set; }
		public List<string> Nests => _nests.Values.ToList();

		public int SelectedNest
		{
			get => _selectedNest;
			set
			{
				_selectedNest = value;
				// An out-of-range index such as -1 keeps the previous Value and NestId; only the
				// change notification is raised.
				if (_selectedNest >= 0 && _selectedNest < _nests.Count)
				{
					Value = _nests.Values.ToList()[_selectedNest];
					NestId = _nests.Keys.ToList()[_selectedNest];
					Parent.PropertyValidityChanged();
				}
				RaisePropertyChanged(() => SelectedNest);
			}
		}
		public override bool IsValid(string value)
		{
			// Valid only while NestId is still in the map and the given value equals the name it
			// maps to.
			return _nests.ContainsKey(NestId) && _nests[NestId] == value;
		}
		public override object NicknameImageSource => null;
		public override string PropertyItemName => string.Empty;
		public override string ValueCriteria => R.ValueCriteriaNest;
		public override WorkflowProperty ToImmutable()
		{
			throw new NotSupportedException();
		}
		/// <summary>
		/// Used in place of ToImmutable, which always throws for nests.
		/// </summary>
		public WorkflowNest Immutable()
		{
			return new WorkflowNest(Value, NestId);
		}
	}
}
