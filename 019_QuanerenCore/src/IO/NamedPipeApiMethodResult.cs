using System;

namespace Quaneren.Core.IO
{
    /// <summary>
    /// Stores information used by a <see cref="NamedPipeBase{T,T1}"/> as a reference.
    /// </summary>
    public class NamedPipeApiMethodResult
    {
        /// <summary>
        /// The base form carries no data; IsDataExpected is false and GetData returns null.
        /// </summary>
        private readonly NamedPipeApiProcessingMethod _processingMethod;

        /// <summary>
        /// Gets an instance signifying no processing method and no data.
        /// </summary>
        public static NamedPipeApiMethodResult None => new NamedPipeApiMethodResult();

        /// <summary>
        /// Initializes a new instance of the <see cref="NamedPipeApiMethodResult"/> class.
        /// </summary>
        public NamedPipeApiMethodResult()
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NamedPipeApiMethodResult"/> class.
        /// </summary>
        /// <param name="processingMethod">The method for processing data coming from the named pipe.</param>
        public NamedPipeApiMethodResult(NamedPipeApiProcessingMethod processingMethod)
        {
            _processingMethod = processingMethod;
        }

        /// <summary>
        /// Gets whether the method expects data from the named pipe.
        /// </summary>
        public virtual bool IsDataExpected => false;

        /// <summary>
        /// Gets the data type.
        /// </summary>
        public virtual Type GetDataType() => null;

        /// <summary>
        /// Gets the data.
        /// </summary>
        public virtual object GetData() => null;

        /// <summary>
        /// Gets whether the method provides a processing method.
        /// </summary>
        public virtual bool HasProcessingMethod => _processingMethod != null;

        /// <summary>
        /// Invokes the processing method.
        /// </summary>
        public virtual void InvokeProcessingMethod(NamedPipeBase pipe) => _processingMethod?.Invoke(pipe);
    }

    /// <summary>
    /// Used for API processing, as a reference to data, and to invoke processing of that data.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class NamedPipeApiMethodResult<T> : NamedPipeApiMethodResult 
        where T : class
    {
        /// <summary>
        /// This field hides the base class field, which stays null here, so the overrides below
        /// must be used instead of the base members.
        /// </summary>
        private readonly NamedPipeApiProcessingMethod<T> _processingMethod;

        /// <summary>
        /// Initializes a new instance of the <see cref="NamedPipeApiMethodResult"/> class.
        /// </summary>
        /// <param name="processingMethod">The method for processing data coming from the named pipe.</param>
        /// <param name="data">A reference to data, which can be null if <see cref="NamedPipeApiMethodResult.IsDataExpected"/> is false.</param>
        public NamedPipeApiMethodResult(NamedPipeApiProcessingMethod<T> processingMethod, T data)
        {
            _processingMethod = processingMethod;
            Data = data;
        }

        /// <summary>
        /// Gets the data.
        /// </summary>
        public T Data { get; }

        /// <summary>
        /// Gets whether the method expects data from the named pipe.
        /// </summary>
        public override bool IsDataExpected => true;

        /// <summary>
        /// Gets the data type.
        /// </summary>
        public override Type GetDataType() => typeof(T);

        /// <summary>
        /// Gets the data.
        /// </summary>
        public override object GetData() => Data;

        /// <summary>
        /// Gets whether the method provides a processing method.
        /// </summary>
        public override bool HasProcessingMethod => _processingMethod != null;

        /// <summary>
        /// Invokes the processing method.
        /// </summary>
        public override void InvokeProcessingMethod(NamedPipeBase pipe) => _processingMethod?.Invoke(pipe, Data);
    }
}
