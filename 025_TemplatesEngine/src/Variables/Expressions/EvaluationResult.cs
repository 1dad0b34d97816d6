using Quaneren.Core;

namespace Templates.Engine.Variables.Expressions
{
    /// <summary>
    /// Represents the (optionally null) result of an evaluation operation of a variable.
    /// </summary>
    public struct EvaluationResult
    {
        /// <summary>
        /// The units that were requested by the type at the time of evaluation.
        /// If the value returned was not meant to have specific length units applied,
        /// these must be null.
        /// </summary>
        private readonly LengthUnits? _requestedUnits;

        /// <summary>
        /// Returns whether length units should have been applied to the value returned
        /// by this evaluated value.
        /// </summary>
        public bool HasLengthUnits => _requestedUnits.HasValue;

        /// <summary>
        /// If length units must have been applied to the value returned
        /// by this evaluated value, returns which ones are they.
        /// </summary>
        /// <exception cref="NullReferenceException">The result does not have any length units associated with its value.</exception>
        public LengthUnits RequestedUnits
        {
            // Check HasLengthUnits first. Results that have no units, such as angle or text
            // results, throw here.
            get
            {
                if (!_requestedUnits.HasValue)
                    throw new System.NullReferenceException("The result does not have any length units associated with its value.");
                return _requestedUnits.Value;
            }
        }

        /// <summary>
        /// The type of variable expected from this evalauted result.
        /// </summary>
        public readonly ValueType Type;

        /// <summary>
        /// The value of this result from an evaluation process. Must be returned in the given units (may not be given to callback automatically).
        /// </summary>
        public readonly double Value;

        /// <summary>
        /// Constructs a new typed ,<see cref="EvaluationResult"/>.
        /// </summary>
        /// <param name="value">The value of this result from an evaluation process.
        /// Must be returned in the native units of the program, unless <paramref name="requestedUnits"/> is not <c>null</c>.</param>
        /// <param name="type">The type of variable expected from this evalauted result.</param>
        public EvaluationResult(double value, ValueType type, LengthUnits? requestedUnits)
        {
            // A null requestedUnits means the value is unitless. When units are given, Value is in
            // those units rather than in native units.
            Type = type;
            Value = value;
            _requestedUnits = requestedUnits;
        }
    }
}
