/*
 * A plain collection of profiles. The seeding constructor copies the sequence into its own list,
 * enumerating it once.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Quaneren.Presentation.Core.Inputs
{
    public class ProfileCollection : Collection<Profile>
    {
        public ProfileCollection() { }
        public ProfileCollection(IEnumerable<Profile> profiles) : base(profiles.ToList()) { }
    }
}
