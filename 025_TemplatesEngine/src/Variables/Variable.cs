using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core;
using Templates.Engine.Variables.Expressions;

namespace Templates.Engine.Variables
{
    /// <summary>
    /// Contains data for a user-defined variable.
    /// This type is immutable, except for the units used. For best performance, avoid changing the units used.
    /// </summary>
    [DataContract]
    [Serializable]
    [Obfuscation(Exclude = true)]
    public class Variable
    {
        #region Private Fields

        /// <summary>
        /// A mathematical expression that may be evaluated.
        /// May be a constant, input @Measured value, or an algebraic expression containing tools.
        /// </summary>
        [DataMember(Name = "Expression")]
        private readonly string _expression;

        /// <summary>
        /// Whether the final result depends on a measured length in any way.
        /// Even if <see cref="_type"/> is not <see cref="ValueType.Measured"/>, this value might still be set to
        /// true if the expression contains Tools.
        /// </summary>
        [DataMember(Name = "UsesMeasured")]
        private readonly bool _usesMeasured;

        /// <summary>
        /// Whether the variable has been evaluated since its creation.
        /// When a variable has been evaluated, this value is <c>true</c>.
        /// </summary>
        [DataMember(Name = "HasValue")]
        private readonly bool _hasValue;

        /// <summary>
        /// Value of this variable.
        /// </summary>
        [DataMember(Name = "Value")]
        private readonly double _nativeValue;

        /// <summary>
        /// Name of this variable.
        /// </summary>
        [DataMember(Name = "Name")]
        private readonly string _name;

        /// <summary>
        /// Set of tools defined for this variable. If this variable is not a tool type, value is ignored.
        /// </summary>
        [DataMember(Name = "ToolSet")]
        private readonly VariableToolSet _toolset;

        /// <summary>
        /// Series of units that will be applied to this variable.
        /// </summary>
        [DataMember(Name = "Units")]
        private LengthUnits? _units;

        /// <summary>
        /// The type of value of this variable.
        /// </summary>
        [DataMember(Name = "Type")]
        private readonly ValueType _type;

        /// <summary>
        /// A converter between units that is lazily created.
        /// </summary>
        private LengthConverter _converter;

        #endregion Private Fields

        /// <summary>
        /// Defines a new variable.
        /// </summary>
        /// <param name="name">Name of this variable.</param>
        /// <param name="expression">A mathematical expression that may be evaluated. May be a constant, a measured
        /// value reference, or an algebraic expression containing references to tools.</param>
        /// <param name="expressionUsesMeasured">Whether the evaluation of this expression relies on a measured value in any way,
        /// even if it uses Tools.</param>
        /// <param name="type">Type of value.</param>
        /// <param name="units">The units used by this variable to set and interpret values. Will be automatically
        /// converted to a constant value on runtime.</param>
        /// <param name="tools">A set of true/false tools defined for this variable, if the variable is a tool type.
        /// Ignored if the variable has a different type.</param>
        public Variable(string name, string expression, VariableToolSet tools, ValueType type, LengthUnits units,
            bool expressionUsesMeasured)
            : this(name, expression, expressionUsesMeasured, type, units)
        {
            // The chained constructor runs first, so the value is already parsed by the time the
            // tool set is assigned.
            _toolset = tools;
        }

        /// <summary>
        /// Defines a new variable.
        /// </summary>
        /// <param name="name">Name of this variable.</param>
        /// <param name="expression">A mathematical expression that may be evaluated. May be a constant, a measured
        /// value reference, or an algebraic expression containing references to tools.</param>
        /// <param name="expressionUsesMeasured">Whether the evaluation of this expression relies on a measured value in any way,
        /// even if it uses Tools.</param>
        /// <param name="type">Type of value.</param>
        /// <param name="units">The units used by this variable to set and interpret values. Will be automatically
        /// converted to a constant value on runtime.</param>
        public Variable(string name, string expression, bool expressionUsesMeasured, ValueType type,
            LengthUnits units)
        {
            _name = name;
            _expression = expression;
            _usesMeasured = expressionUsesMeasured;
            _type = type;
            _units = units;

            // Only literal numbers are converted at construction time. Formulas, text, and
            // anything that involves a measured length stay without a value until they are
            // evaluated.
            if (_expression.Length > 0 && CanEvaluateValue && double.TryParse(_expression, out var val))
            {
                // The input is in the variable's own units and is stored in native units. For
                // example, if the converter maps 1 unit to 25.4 native units, the input "2" is
                // stored as 50.8. Angle values are stored as typed.
                _nativeValue = _type.CanConvert() ? Converter.ToNative(val) : val;
                _hasValue = true;
            }
            else
            {
                _hasValue = false;
            }
        }

        /// <summary>
        /// Defines a new variable.
        /// </summary>
        /// <param name="name">Name of this variable.</param>
        /// <param name="expression">A mathematical expression that may be evaluated. May be a constant, a measured
        /// value reference, or an algebraic expression containing references to tools.</param>
        /// <param name="expressionUsesMeasured">Whether the evaluation of this expression relies on a measured value in any way,
        /// even if it uses Tools.</param>
        /// <param name="type">Type of value.</param>
        /// <param name="units">The units used by this variable to set and interpret values. Will be automatically
        /// converted to a constant value on runtime.</param>
        /// <param name="nativeValue">The evaluated value of this variable.</param>
        /// <param name="tools">A set of true/false tools defined for this variable, if the variable is a tool type.
        /// Ignored if the variable has a different type.</param>
        public Variable(string name, string expression, double nativeValue, VariableToolSet tools, ValueType type,
            LengthUnits units, bool expressionUsesMeasured)
        {
            // Used when a value is already known, such as after evaluation. The value is taken as
            // native and is never reparsed from the expression.
            _name = name;
            _expression = expression;
            _usesMeasured = expressionUsesMeasured;
            _nativeValue = nativeValue;
            _hasValue = true;
            _toolset = tools;
            _type = type;
            _units = units;
        }

        /// <summary>
        /// Whether this variable has a value that has been evaluated or only input.
        /// </summary>
        public bool HasValue => _hasValue;

        /// <summary>
        /// The name of the variable.
        /// </summary>
        public string Name => _name;

        /// <summary>
        /// An expression to be used when evaluating this variable.
        /// </summary>
        public string Expression => _expression;

        /// <summary>
        /// The units to use with this variable.
        /// </summary>
        /// <exception cref="NullReferenceException">Units cannot be null.</exception>
        public LengthUnits Units
        {
            // The field is nullable only so that deserialized data missing units can be detected.
            // OnDeserialized fills it in, so this throw applies only to objects whose
            // deserialization callback did not run.
            get
            {
                if (!_units.HasValue)
                    throw new NullReferenceException("Units cannot be null.");
                return _units.Value;
            }
        }

        /// <summary>
        /// Converter between units.
        /// </summary>
        public LengthConverter Converter => _converter ?? (_converter = new LengthConverter(Units));

        /// <summary>
        /// Value of this variable. May be null if no value has been evaluated yet for this variable.
        /// </summary>
        /// <exception cref="InvalidOperationException">Value of this variable has not been evaluated yet.</exception>
        public double UnitValue => !_hasValue
            ? throw new InvalidOperationException($@"Value of ""{_name}"" has not been evaluated yet.")
            : _type.CanConvert()
                ? Converter.FromNative(_nativeValue)
                : _nativeValue;

        /// <summary>
        /// Value of this variable in native units. May be null if no value has been evaluated yet for this variable.
        /// </summary>
        /// <exception cref="InvalidOperationException">Value of this variable has not been evaluated yet.</exception>
        public double NativeValue => !_hasValue
            ? throw new InvalidOperationException($@"Value of ""{_name}"" has not been evaluated yet.")
            : _nativeValue;

        /// <summary>
        /// Whether a measured value is relied upon to calculate this variable.
        /// </summary>
        public bool ExpressionUsesMeasuredLength => _usesMeasured;

        /// <summary>
        /// Identifies whether the measured length is involved in any way with this variable,
        /// either because it was used in its expression, or because its type is Measured.
        /// </summary>
        public bool InvolvesMeasuredLength => _usesMeasured || _type == ValueType.Measured;

        /// <summary>
        /// True if a text evaluator can evaluate this variable's value.
        /// </summary>
        public bool CanEvaluateValue
        {
            get
            {
                // Text values and anything tied to a measured length are never evaluated here;
                // measured lengths are only known at run time.
                if (_type == ValueType.Text || InvolvesMeasuredLength) return false;
                return true;
            }
        }

        /// <summary>
        /// A set of true/false tools defined for this variable, if the variable is a tool type.
        /// </summary>
        public VariableToolSet ToolSet => _toolset;

        /// <summary>
        /// Type of value of this variable.
        /// </summary>
        public ValueType Type => _type;

        /// <summary>
        /// Whether this variable has a toolset or not.
        /// </summary>
        public bool HasToolSet => _toolset != null;

        /// <summary>
        /// The expression associated with this variable is not inter-dependent,
        /// but given by the user and not a tool, measured value or anything significant.
        /// For example, it can either be an integer or a piece of text, depending on its type.
        /// </summary>
        /// <returns>Returns <c>true</c> if the value is simple. Returns <c>false</c> if it is a complex value.</returns>
        public bool IsBasic()
        {
            // This checks only the expression text and type, not whether a value has been
            // evaluated.
            return IsBasic(Expression, Type);
        }

        /// <summary>
        /// The expression associated with this variable is not inter-dependent,
        /// but given by the user and not a tool, measured value or anything significant.
        /// For example, it can either be an integer or a piece of text, depending on its type.
        /// </summary>
        /// <returns>Returns <c>true</c> if the value is simple. Returns <c>false</c> if it is a complex value.</returns>
        /// <param name="expression">The expression of this variable.</param>
        public static bool IsBasic(string expression, ValueType type)
        {
            // Tool and measured variables are never basic, and text variables always are.
            // Constants and angles are basic only when the whole expression parses as a number.
            // For example, "12.5" is basic, while "a+1" is not.
            switch (type)
            {
                case ValueType.Measured:
                case ValueType.Tool:
                    return false;
                case ValueType.Text:
                    return true;
            }

            //exclude the operation being found.
            //to calculate whether this is the case, first check whether we are able
            //to parse this to a double
            return double.TryParse(expression, out _);
        }

        /// <summary>
        /// Measured and text variables are excluded because their expressions are not treated as
        /// formulas. CheckDependency returns false for them.
        /// </summary>
        public static bool CanDependOnOtherVariable(ValueType type)
        {
            return type != ValueType.Measured && type != ValueType.Text;
        }

        /// <summary>
        /// Verifies if the formula of <paramref name="expressionFormula"/> contains any instance of
        /// <paramref name="variableName"/>.
        /// </summary>
        /// <param name="variableName">The name of the variable to serach the formula for.</param>
        /// <param name="expressionFormula">The formula of a basic operation (such as the expression of a <see cref="Variable"/>).</param>
        /// <exception cref="ArgumentException"></exception>
        internal static bool CheckDependency(string variableName, string expressionFormula)
        {
            // A formula shorter than the name cannot contain it. A formula of equal length
            // contains the name only if it is exactly the name, which avoids tokenizing.
            if(expressionFormula.Length < variableName.Length)
            {
                return false;
            }
            if (expressionFormula.Length == variableName.Length)
            {
                return expressionFormula.Equals(variableName);
            }
            // The match is made on whole variable tokens. For example, searching for "a" in "ab+1"
            // gives false, because "ab" is a single token.
            var elems = FormulaInterpreter.BreakAlgebraicFormula(expressionFormula);
            return elems.Any(token => token.Key == FormulaElementType.Variable && token.Value.Equals(variableName));
        }

        /// <summary>
        /// Verifies if the formula of <paramref name="variable"/> contains any instance of
        /// <paramref name="variableName"/>.
        /// </summary>
        /// <param name="variableName">The name of the variable to serach the formula for.</param>
        /// <param name="variable">The variable to search for an expression.</param>
        /// <exception cref="ArgumentException"></exception>
        public static bool CheckDependency(string variableName, Variable variable)
        {
            if (!CanDependOnOtherVariable(variable.Type)) return false;
            return CheckDependency(variableName, variable.Expression);
        }

        /// <summary>
        /// Update default values if the value is not assigned during deserialization.
        /// </summary>
        /// <param name="ctx">Streaming context, if any.</param>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext ctx)
        {
            //try to update units
            if (!_units.HasValue)
            {
                // Data saved without units falls back to the enum's default value, so the Units
                // getter does not throw afterwards.
                _units = default(LengthUnits);
            }
        }

        /// <summary>
        /// Returns a copy of the variable with the passed values.
        /// Any <c>null</c> values are set to default.
        /// </summary>
        /// <param name="name">Name of the variable.</param>
        /// <param name="expression">The expression associated with this variable.</param>
        /// <param name="nativeValue">The value of this variable, in native units.
        /// This property does not effect how the value is stored internally, it only clamps
        /// to the specified value after expression evaluation.</param>
        /// <param name="tools">The set of tools, if this variable is a tool variable.
        /// Irrelevant if not a tool variable.</param>
        /// <param name="type">The type of this variable. For example, tool or literal.</param>
        /// <param name="usesMeasured">Whether this variable's new expression uses measured length in any way. Only must be provided when the expression has been changed.</param>
        /// <param name="units">The length units to use. This property does not effect how the value is stored internally.</param>
        /// <exception cref="ArgumentException">If new expression is provided, the value of <paramref name="usesMeasured"/> must not be null.</exception>
        public Variable With(string name = null, string expression = null, double? nativeValue = null,
            VariableToolSet tools = null, ValueType? type = null, bool? usesMeasured = null, LengthUnits? units = null)
        {
            // When the expression changes, the caller must state whether it uses a measured
            // length, because that flag cannot be derived here. Text variables are exempt from
            // this rule.
            var newType = type ?? Type;
            if (expression != null && usesMeasured == null && newType != ValueType.Text)
            {
                throw new ArgumentException("You must specify whether the new expression uses any measured types.");
            }

            //local function to easily assign values
            Variable GetVariable(string s, string v, double val, VariableToolSet tools1, ValueType newType1,
                LengthUnits lengthUnits, bool b, bool s2)
            {
                // The last argument chooses the path. When true, the value is taken as an already
                // evaluated native value. When false, the expression is reparsed and a literal is
                // converted from units again.
                if (s2)
                    return new Variable(s, v, val, tools1, newType1, lengthUnits, b);

                return new Variable(s, v, tools1, newType1, lengthUnits, b);
            }

            if (nativeValue == null)
            {
                // If the expression is unchanged or not given, the evaluated value is carried over.
                // However, if units also change, the native value is kept as stored and is not rescaled.
                if ((expression == null || expression.Equals(_expression)) && _hasValue)
                {
                    return GetVariable(name ?? Name, expression ?? Expression, NativeValue, tools ?? ToolSet, newType,
                        units ?? Units, ExpressionUsesMeasuredLength, true);
                }

                // If the expression changed or there is no value, the variable is rebuilt from its
                // expression. A formula is left without a value until it is evaluated again.
                return GetVariable(name ?? Name, expression ?? Expression, 0, tools ?? ToolSet, newType, units ?? Units,
                    usesMeasured ?? ExpressionUsesMeasuredLength, false);
            } 

            // An explicit native value always marks the result as evaluated, whatever the
            // expression is.
            return GetVariable(name ?? Name, expression ?? Expression, nativeValue.Value, tools ?? ToolSet, newType,
                units ?? Units, usesMeasured ?? ExpressionUsesMeasuredLength, true);
        }
    }
}
