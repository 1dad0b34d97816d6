namespace Quaneren.Presentation.Core.ThemeEditor.Revisions
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    /// <summary>The icon revision collection.</summary>
    public class IconRevisionCollection : ObservableCollection<IconRevision>
    {
        /// <summary>Initializes a new instance of the <see cref="IconRevisionCollection"/> class.</summary>
        public IconRevisionCollection()
        {
        }

        /// <summary>Initializes a new instance of the <see cref="IconRevisionCollection"/> class.</summary>
        /// <param name="revisions">The revisions.</param>
        public IconRevisionCollection(IEnumerable<IconRevision> revisions)
        {
            // Items are added one at a time in enumeration order. The argument must not be null.
            foreach (var revision in revisions)
            {
                this.Add(revision);
            }
        }
    }
}
