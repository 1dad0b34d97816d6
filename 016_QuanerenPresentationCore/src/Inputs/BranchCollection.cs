/*
 * A data-contract collection of branches. The seeding constructor copies the given sequence into a
 * new list, so a null sequence throws.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;

namespace Quaneren.Presentation.Core.Inputs
{
	[CollectionDataContract]
    public class BranchCollection : Collection<Branch>
    {
	    public BranchCollection() { }
	    public BranchCollection(IEnumerable<Branch> branches) : base(branches.ToList()) { }
    }
}
