namespace Templates.Engine.Variables.Expressions
{
    /// <summary>
    /// The name of a formula function, the type of value it takes and the type it returns.
    /// </summary>
    public class FunctionSignature
    {
        public FunctionSignature(string name, ValueType argumentType, ValueType returnType)
        {
            Name = name;
            ArgumentType = argumentType;
            ReturnType = returnType;
        }

        public string Name { get; }

        public ValueType ArgumentType { get; }

        public ValueType ReturnType { get; }
    }
}
