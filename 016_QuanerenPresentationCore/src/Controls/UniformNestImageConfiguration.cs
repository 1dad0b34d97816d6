/*
 * Pairs a data source with a nest. Both are required to be non-null and are fixed after
 * construction. Requests for reusable memory buffers are handed to the shared default
 * ParallelJobManager, with this instance passed along. With builds a copy that can swap the data
 * source while keeping the same nest.
 */
using Quaneren.Core;
using Quaneren.Core.Nesting;
using Quaneren.Core.Threading;
using System;

namespace Quaneren.Presentation.Core.Controls
{
    public class UniformNestImageConfiguration : IReusableMemoryConsumer
    {
        private readonly IUniformNestImageDataSource _dataSource;
        private readonly Nest _nest;
        public UniformNestImageConfiguration(IUniformNestImageDataSource dataSource, Nest nest)
        {
            if (dataSource == null)
                throw new ArgumentNullException("dataSource");
            if (nest == null)
                throw new ArgumentNullException("nest");

            _dataSource = dataSource;
            _nest = nest;
        }

        public IUniformNestImageDataSource DataSource
        {
            get
            {
                return _dataSource;
            }
        }

        public Nest Nest
        {
            get
            {
                return _nest;
            }
        }

        /// <summary>
        /// This is constant true, so GetReusableMemoryBuffer always goes through ParallelJobManager
        /// rather than calling the allocator itself.
        /// </summary>
        public bool EnableReusableMemoryBuffer
        {
            get
            {
                return true;
            }
        }

        public object GetReusableMemoryBuffer(Func<object> allocator)
        {
            if (!EnableReusableMemoryBuffer)
                return allocator();

            return ParallelJobManager.Default.GetReusableMemoryBuffer(this, allocator);
        }

        /// <summary>
        /// A null argument keeps the current data source, so With() yields a new instance holding
        /// the same data source and nest as this one.
        /// </summary>
        public UniformNestImageConfiguration With(IUniformNestImageDataSource dataSource = null)
        {
            return new UniformNestImageConfiguration(dataSource ?? _dataSource, _nest);
        }
    }
}
