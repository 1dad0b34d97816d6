namespace Quaneren.Presentation.Core.ThemeEditor.Revisions
{
    using System;
    using System.Linq.Expressions;
    using System.Reflection;

    using Quaneren.Core;

    /// <summary>The resource revision.</summary>
    [Obfuscation(Exclude = true)]
    public class ResourceRevision : ObservableObject
    {
        /// <summary>The _resource key friendly name.</summary>
        private string _resourceKeyFriendlyName;

        /// <summary>Initializes a new instance of the <see cref="ResourceRevision"/> class.</summary>
        /// <param name="containerType">The container type.</param>
        /// <param name="resourceKey">The resource key.</param>
        /// <param name="resourceKeyFriendlyName">The resource key friendly name.</param>
        /// <param name="oldResource">The old resource.</param>
        /// <param name="newResource">The new resource.</param>
        public ResourceRevision(Type containerType, string resourceKey, string resourceKeyFriendlyName, object oldResource, object newResource)
        {
            // All values except the friendly name are set only here.
            this.ContainerType = containerType;
            this.ResourceKey = resourceKey;
            // A blank or whitespace friendly name falls back to the resource key.
            this._resourceKeyFriendlyName = string.IsNullOrWhiteSpace(resourceKeyFriendlyName) ? resourceKey : resourceKeyFriendlyName;
            this.OldResource = oldResource;
            // The old resource may be null, which leaves its type null.
            this.OldResourceType = oldResource?.GetType();
            this.NewResource = newResource;
            // The new resource is required. Its type is read here with no null check.
            this.NewResourceType = newResource.GetType();
        }

        /// <summary>Gets the container type.</summary>
        /// <value>The container type.</value>
        public Type ContainerType { get; }

        /// <summary>Gets the resource key.</summary>
        public string ResourceKey { get; }

        /// <summary>Gets or sets the resource key friendly name.</summary>
        public string ResourceKeyFriendlyName
        {
            get
            {
                // The getter also falls back to the key, because the setter may store a blank
                // value.
                if (!string.IsNullOrWhiteSpace(this._resourceKeyFriendlyName))
                {
                    return this._resourceKeyFriendlyName;
                }

                return this.ResourceKey;
            }

            set => this.Set(() => this.ResourceKeyFriendlyName, ref this._resourceKeyFriendlyName, value);
        }

        /// <summary>Gets the old resource.</summary>
        /// <value>The old resource.</value>
        public object OldResource { get; }

        /// <summary>Gets the old resource type.</summary>
        /// <value>The old resource type.</value>
        public Type OldResourceType { get; }

        /// <summary>Gets the new resource.</summary>
        /// <value>The new resource.</value>
        public object NewResource { get; }

        /// <summary>Gets the new resource type.</summary>
        /// <value>The new resource type.</value>
        public Type NewResourceType { get; }
    }
}
