/*
 * Abstract bases for resource factories; the non-generic base holds a wait step of 50 and a shared
 * five-minute wait timeout.
 */
using System;

namespace Quaneren.Presentation.Core.Rendering {
    public abstract class ResourceFactory {
        protected ResourceFactory() {
        }

        protected const int ResourceWaitDuration = 50;
        public static readonly TimeSpan ResourceWaitTimeout = TimeSpan.FromMinutes(5);
    }

    public abstract class ResourceFactory<T> : ResourceFactory {
        protected ResourceFactory() {
        }
    }
}
