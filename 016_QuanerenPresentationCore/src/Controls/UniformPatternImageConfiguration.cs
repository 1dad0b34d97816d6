/*
 * Holds the data source and pattern for a uniform pattern image, and rejects null for either in
 * the constructor. Buffer requests go to the default ParallelJobManager, which receives this
 * instance and the allocator.
 */
using System;
using Quaneren.Core;
using Quaneren.Core.Threading;


namespace Quaneren.Presentation.Core.Controls
{
    public class UniformPatternImageConfiguration : IReusableMemoryConsumer
    {
        public UniformPatternImageConfiguration(IUniformPatternImageDataSource dataSource, Pattern pattern)
        {
            DataSource = dataSource ?? throw new ArgumentNullException(nameof(dataSource));
            Pattern = pattern ?? throw new ArgumentNullException(nameof(pattern));
        }

        public IUniformPatternImageDataSource DataSource { get; }

        public Pattern Pattern { get; }

        
        public bool EnableReusableMemoryBuffer => true;

        public object GetReusableMemoryBuffer(Func<object> allocator)
        {
            if (!EnableReusableMemoryBuffer)
                return allocator.Invoke();

            return ParallelJobManager.Default.GetReusableMemoryBuffer(this, allocator);
        }

        public UniformPatternImageConfiguration With(IUniformPatternImageDataSource? dataSource = null)
        {
            // A null argument keeps the current data source. Calling With() with no argument
            // returns a new instance with the same source and pattern.
            return new UniformPatternImageConfiguration(dataSource ?? DataSource, Pattern);
        }
    }
}
