/*
 * A named node of an input tree that holds child branches and profiles and is serialized as a data
 * contract. Each constructor rejects a blank ID and fills both collections, using an empty one for
 * whichever argument it does not take. Only the constructor that takes both branches and profiles
 * checks the children for duplicate IDs. Lookups scan direct children only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace Quaneren.Presentation.Core.Inputs
{
    [Obfuscation(Exclude = true)]
    [DataContract(Namespace = "http://www.quaneren.com/xml/input", Name = "Branch")]
    public class Branch
    {
        private string _id;
        private BranchCollection _branches;
        private ProfileCollection _profiles;

        public Branch(string id, IEnumerable<Branch> branches)
        {
            if (string.IsNullOrWhiteSpace(id))
                throw new InvalidOperationException("Empty ID.");
            _id = id;
            _branches = new BranchCollection(branches);
            _profiles = new ProfileCollection(Enumerable.Empty<Profile>());
        }

        public Branch(string id, IEnumerable<Profile> profiles)
        {
            if (string.IsNullOrWhiteSpace(id))
                throw new InvalidOperationException("Empty ID.");
            _id = id;
            _branches = new BranchCollection(Enumerable.Empty<Branch>());
            _profiles = new ProfileCollection(profiles);
        }

        public Branch(string id, IEnumerable<Branch> branches, IEnumerable<Profile> profiles)
        {
            if (string.IsNullOrWhiteSpace(id))
                throw new InvalidOperationException("Empty ID.");
            TestForDuplicateIdentifers(branches);
            _id = id;
            _branches = new BranchCollection(branches);
            _profiles = new ProfileCollection(profiles);
        }

        /// <summary>
        /// Compares every pair, so the cost grows with the square of the count. Example: IDs a, b,
        /// a throw on the first a. Except is set-based and removes b1 itself, so the same instance
        /// listed twice is not reported.
        /// </summary>
        private void TestForDuplicateIdentifers(IEnumerable<Branch> branches)
        {
            foreach (var b1 in branches)
            foreach (var b2 in branches.Except(new[] {b1}))
                if (b1.ID == b2.ID)
                    throw new InvalidProgramException(
                        $"Duplicate branch identifiers found. ID = {b1.ID}, branch 1 has {b1.Profiles.Count} profiles, branch 2 has {b2.Profiles.Count} profiles.");
        }

        /// <summary>
        /// Returns the first direct child whose ID matches exactly, or null. Nested branches are
        /// not searched.
        /// </summary>
        public Branch GetBranch(string id)
        {
            foreach (var branch in _branches)
                if (branch.ID == id)
                    return branch;
            return null;
        }

        /// <summary>
        /// Lazily yields every profile whose ID matches, so several can share one ID. An unknown ID
        /// gives an empty sequence.
        /// </summary>
        public IEnumerable<Profile> GetProfiles(string id)
        {
            foreach (var profile in _profiles)
                if (profile.ID == id)
                    yield return profile;
        }

        /// <summary>
        /// The private setters let the data contract serializer restore these values.
        /// </summary>
        [DataMember]
        public string ID
        {
            get => _id;
            private set => _id = value;
        }

        [DataMember]
        public BranchCollection Branches
        {
            get => _branches;
            private set => _branches = value;
        }

        [DataMember]
        public ProfileCollection Profiles
        {
            get => _profiles;
            private set => _profiles = value;
        }
    }
}
