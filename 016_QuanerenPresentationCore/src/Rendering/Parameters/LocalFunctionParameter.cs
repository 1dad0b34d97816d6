using System;
using JetBrains.Annotations;

namespace Quaneren.Presentation.Core.Rendering.Parameters
{
    [PublicAPI]
    public class LocalFunctionParameter : ILocalFunctionParameter
    {
        /// <summary>
        /// Queued work run on the render thread when reached in the queue.
        /// </summary>
        private readonly Action _localFunction;

        /// <summary>
        /// Create a new instance of the <see cref="LocalFunctionParameter"/> class
        /// which is a parameter that can be queued and run on the rendering thread
        /// when reached in the queue action pipeline. The result is that an Action
        /// function can be presented as a <see cref="ILocalFunctionParameter"/> type
        /// so that it is known to immediately invoke it when the parameter is reached
        /// on the render thread.
        /// </summary>
        /// <param name="localFunction">Function to invoke when reached on the render thread.</param>
        public LocalFunctionParameter(Action localFunction)
        {
            _localFunction = localFunction ?? throw new ArgumentNullException(nameof(localFunction));
        }

        /// <summary>
        /// Invoke the provided function immediately on the Dx render thread.
        /// </summary>
        public void Invoke()
        {
            _localFunction();
        }
    }

    [PublicAPI]
    public class LocalFunctionParameter<T> : ILocalFunctionParameter
    {
        private readonly Action<T> _localFunction;
        /// <summary>
        /// Captured when queued, so a later change to the caller's variable does not affect a
        /// value-type parameter.
        /// </summary>
        private readonly T _parameter;

        /// <summary>
        /// Create a new instance of the <see cref="LocalFunctionParameter"/> class
        /// which is a parameter that can be queued and run on the rendering thread
        /// when reached in the queue action pipeline. The result is that an Action
        /// function can be presented as a <see cref="ILocalFunctionParameter"/> type
        /// so that it is known to immediately invoke it when the parameter is reached
        /// on the render thread.
        /// </summary>
        /// <param name="localFunction">Function to invoke when reached on the render thread.</param>
        /// <param name="parameter">Generic parameter to provide into the function upon invoking.</param>
        public LocalFunctionParameter(Action<T> localFunction, T parameter)
        {
            // The parameter may be null; only the action is checked.
            _parameter = parameter;
            _localFunction = localFunction ?? throw new ArgumentNullException(nameof(localFunction));
        }

        /// <summary>
        /// Invoke the provided function immediately on the Dx render thread.
        /// </summary>
        public void Invoke()
        {
            // Exceptions from the action go to whatever invokes this on the render thread.
            _localFunction(_parameter);
        }
    }
}
