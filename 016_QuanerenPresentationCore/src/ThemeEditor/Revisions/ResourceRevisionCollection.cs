namespace Quaneren.Presentation.Core.ThemeEditor.Revisions
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    /// <summary>The resource revision collection.</summary>
    public class ResourceRevisionCollection : ObservableCollection<ResourceRevision>
    {
        /// <summary>Initializes a new instance of the <see cref="ResourceRevisionCollection"/> class.</summary>
        public ResourceRevisionCollection()
        {
        }

        /// <summary>Initializes a new instance of the <see cref="ResourceRevisionCollection"/> class.</summary>
        /// <param name="revisions">The revisions.</param>
        public ResourceRevisionCollection(IEnumerable<ResourceRevision> revisions)
        {
            // Items are added one at a time in enumeration order. The argument must not be null.
            foreach (var revision in revisions)
            {
                this.Add(revision);
            }
        }
    }
}
