/*
 * The top-level branch of the input tree. It is created with the ID "Scheme" and adds a required
 * title and an optional description, and it is the type SchemeManager reads and writes. The title
 * is checked only after the base constructor has validated the ID and copied the branches.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Reflection;

namespace Quaneren.Presentation.Core.Inputs
{
    [Obfuscation(Exclude = true)]
    [DataContract(Namespace = "http://www.quaneren.com/xml/input", Name = "Scheme")]
    public class Scheme : Branch
    {
        private string _title;
        private string _description;

        public Scheme(string title, string description, IEnumerable<Branch> branches) :
            base("Scheme", branches)
        {
            if (string.IsNullOrWhiteSpace(title))
                throw new InvalidOperationException("No scheme title or branch.");
            _title = title;
            _description = description;
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext c)
        {
        }

        [DataMember]
        public string Title
        {
            get => _title;
            private set => _title = value;
        }

        [DataMember]
        public string Description
        {
            get => _description;
            private set => _description = value;
        }
    }
}
