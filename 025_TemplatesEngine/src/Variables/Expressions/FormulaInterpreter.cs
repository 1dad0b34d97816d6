using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Quaneren.Core;
using Templates.Engine.Extensions;
using Templates.Engine.Properties;
using Templates.Engine.Utilities;
// ReSharper disable UselessBinaryOperation

// ReSharper disable PossibleInvalidOperationException

namespace Templates.Engine.Variables.Expressions
{
	public static class FormulaInterpreter 
	{
		// Maps a function name to its function signature
		public static readonly Dictionary<string, FunctionSignature> FunctionTypeMap = new Dictionary<string, FunctionSignature>
		{
			{ "acosd", new FunctionSignature("acosd", ValueType.Length, ValueType.Angle) },
			{ "asind", new FunctionSignature("asind", ValueType.Length, ValueType.Angle) },
			{ "atand", new FunctionSignature("atand", ValueType.Length, ValueType.Angle) },
			{ "coshd", new FunctionSignature("coshd", ValueType.Angle, ValueType.Length) },
			{ "iangd", new FunctionSignature("iangd", ValueType.Constant, ValueType.Angle) },
			{ "sinhd", new FunctionSignature("sinhd", ValueType.Angle, ValueType.Length) },
			{ "tanhd", new FunctionSignature("tanhd", ValueType.Angle, ValueType.Length) },
			{ "arad", new FunctionSignature("arad", ValueType.Length, ValueType.Length) },
			{ "atan", new FunctionSignature("atan", ValueType.Length, ValueType.Angle) },
			{ "acos", new FunctionSignature("acos", ValueType.Length, ValueType.Angle) },
			{ "asin", new FunctionSignature("asin", ValueType.Length, ValueType.Angle) },
			{ "cosd", new FunctionSignature("cosd", ValueType.Angle, ValueType.Length) },
			{ "cosh", new FunctionSignature("cosh", ValueType.Angle, ValueType.Length) },
			{ "cotd", new FunctionSignature("cotd", ValueType.Angle, ValueType.Length) },
			{ "crad", new FunctionSignature("crad", ValueType.Length, ValueType.Length) },
			{ "cscd", new FunctionSignature("cscd", ValueType.Angle, ValueType.Length) },
			{ "fact", new FunctionSignature("fact", ValueType.Constant, ValueType.Length) },
			{ "iang", new FunctionSignature("iang", ValueType.Constant, ValueType.Angle) },
			{ "secd", new FunctionSignature("secd", ValueType.Angle, ValueType.Length) },
			{ "sind", new FunctionSignature("sind", ValueType.Angle, ValueType.Length) },
			{ "sinh", new FunctionSignature("sinh", ValueType.Angle, ValueType.Length) },
			{ "sqrt", new FunctionSignature("sqrt", ValueType.Length, ValueType.Length) },
			{ "tand", new FunctionSignature("tand", ValueType.Angle, ValueType.Length) },
			{ "tanh", new FunctionSignature("tanh", ValueType.Angle, ValueType.Length) },
			{ "abs", new FunctionSignature("abs", ValueType.Length, ValueType.Length) },
			{ "cos", new FunctionSignature("cos", ValueType.Angle, ValueType.Length) },
			{ "cot", new FunctionSignature("cot", ValueType.Angle, ValueType.Length) },
			{ "csc", new FunctionSignature("csc", ValueType.Angle, ValueType.Length) },
			{ "log", new FunctionSignature("log", ValueType.Length, ValueType.Length) },
			{ "sec", new FunctionSignature("sec", ValueType.Angle, ValueType.Length) },
			{ "sin", new FunctionSignature("sin", ValueType.Angle, ValueType.Length) },
			{ "sqr", new FunctionSignature("sqr", ValueType.Length, ValueType.Length) },
			{ "tan", new FunctionSignature("tan", ValueType.Angle, ValueType.Length) },
			{ "ln", new FunctionSignature("ln", ValueType.Length, ValueType.Length) }
		};

		/// <summary>
		/// Evaluates the given formula in the given units
		/// <para/>Returns the value in the given requested value type
		/// </summary>
		/// <param name="variableName"></param>
		/// <param name="formula"></param>
		/// <param name="formulaUnits">Units in which to calculate</param>
		/// <param name="requestedType">Value type of returned value</param>
		/// <param name="otherVars"></param>
		/// <param name="evaluatedVars"></param>
		/// <returns></returns>
		public static EvaluationResult Evaluate(string variableName, string formula, LengthUnits formulaUnits, ValueType requestedType, 
			VariableCollection otherVars, Dictionary<string, EvaluationResult> evaluatedVars)
		{
			// A formula that is already a plain number (parsed with the current culture) skips
			// tokenizing and evaluation.
			if (!double.TryParse(formula, out var val))
			{
				val = EvaluateRpn(variableName, ConvertAlgebraicToRpn(formula), new LengthConverter(formulaUnits), otherVars, ref evaluatedVars);
			}

			var formulaConverter = new LengthConverter(formulaUnits);
			// Types that can convert are turned into native length units. Other types, such as
			// angles, are returned exactly as computed.
			return new EvaluationResult(requestedType.CanConvert() ? formulaConverter.ToNative(val) : val, requestedType, formulaUnits);
		}

		/// <summary>
		/// Returns the list of elements in the formula expression.
		/// </summary>
		/// <param name="formula"></param>
		/// <returns></returns>
		public static List<KeyValuePair<FormulaElementType, string>> BreakAlgebraicFormula(string formula)
		{
			// Some formula expressions contain unicode characters, so we need
			// to replace them first with acceptable wrappers
			var newFormula = PreParse(formula);

			var retVal = new List<KeyValuePair<FormulaElementType, string>>();
			var i = 0;
			var symbol = false;
			var negate = false;
			while (i < newFormula.Length)
			{
				var c = newFormula[i];
				if (c.IsStartOfToken())
				{
					symbol = false;
					var found = false;
					foreach (var func in Constants.Functions)
					{
						// A name counts as a function only when '(' follows it at once, so "sin"
						// never matches the start of "sinh(" or "sind(". The length test keeps the
						// index of that '(' inside the string.
						if (char.ToLower(c) == func.First() && func.Length < newFormula.Length - i &&
							newFormula.Substring(i, func.Length).Equals(func, StringComparison.OrdinalIgnoreCase) &&
							newFormula[i + func.Length] == '(')
						{
							i += func.Length;
							var content = ExtractParenthesesContents(newFormula, ref i);
							if (negate)
							{
								retVal.Add(FormulaElementType.Symbol, '-'.ToString());
							}
							retVal.Add(FormulaElementType.Function, func.ToLower());
							retVal.Add(FormulaElementType.OpenParenthesis, '('.ToString());
							retVal.AddRange(BreakAlgebraicFormula(content));
							retVal.Add(FormulaElementType.CloseParenthesis, ')'.ToString());
							negate = false;
							found = true;
							break;
						}
					}
					if (found)
					{
						continue;
					}
					var startPos = i++;
					while (i < newFormula.Length && newFormula[i].IsValidTokenCharacter())
					{
						i++;
					}
					if (negate)
					{
						retVal.Add(FormulaElementType.Symbol, '-'.ToString());
					}
					var variableOrConstant = newFormula.Substring(startPos, i - startPos);
					// The lowercase name decides between a built-in constant and a variable
					// reference. The element keeps the original spelling.
					retVal.Add(Constants.ConstantValues.Contains(variableOrConstant.ToLower()) ?
						FormulaElementType.Constant : FormulaElementType.Variable, variableOrConstant);
					negate = false;
				}
				else if (char.IsDigit(c) || c.Equals('.'))
				{
					var numericString = ParseNumericString(newFormula.Substring(i), out var consumedChars);
					if (negate)
					{
						retVal.Add(FormulaElementType.Symbol, '-'.ToString());
					}
					retVal.Add(FormulaElementType.Number, numericString);
					i += consumedChars;
					symbol = false;
					negate = false;
				}
				else if (c == '!' || c == '%' || c == '&' || c == '*' || c == '/' || c == ':' || c == '<' || c == '=' || c == '>'
								 || c == '?' || c == '^' || c == '|' || c == '~' || c == '«' || c == '»')
				{
					retVal.Add(FormulaElementType.Symbol, DeParse(c.ToString()));
				}
				else if (c == '+' || c == '-')
				{
					// A '+' or '-' at the start or right after another operator is a sign, not a
					// binary operator. '+' is dropped and '-' sets negate, which the next operand
					// or function consumes, e.g. "2*-x" gives 2, *, -, x.
					if (symbol || i == 0)
					{
						if (c == '-')
						{
							negate = true;
						}
						i++;
						continue;
					}
					retVal.Add(FormulaElementType.Symbol, c.ToString());
				}
				else if (c == '(')
				{
					symbol = false;
					var content = ExtractParenthesesContents(newFormula, ref i);
					retVal.Add(FormulaElementType.OpenParenthesis, '('.ToString());
					// A parenthesised unit name becomes a single UnitCast element instead of being
					// tokenized.
					if (Constants.UnitCasts.Contains(content, StringComparison.OrdinalIgnoreCase))
					{
						retVal.Add(FormulaElementType.UnitCast, content);
					}
					else
					{
						retVal.AddRange(BreakAlgebraicFormula(content));
					}
					retVal.Add(FormulaElementType.CloseParenthesis, ')'.ToString());
					continue;
				}
				else
				{
					// Characters that match no rule, such as a stray ')', are skipped.
					i++;
					continue;
				}
				i++;
				// Set after every operator so that a following '+' or '-' is read as a sign.
				symbol = true;
			}
			return retVal;
		}

		/// <summary>
		/// Checks the validity of a given dependent variable expression.
		/// <param name="expression"></param>
		/// <param name="variableName"></param>
		/// <param name="variableType"></param>
		/// <param name="existingVariables"></param>
		/// <param name="usesMeasuredLength"></param>
		/// </summary>
		public static ExpressionValidityResult CheckExpressionValidity(string expression, string variableName, ValueType variableType, 
			VariableCollection existingVariables, out bool usesMeasuredLength)
		{
			usesMeasuredLength = false;

			// Types that cannot depend on other variables are valid whatever the expression holds,
			// so no parsing is done.
			if (!Variable.CanDependOnOtherVariable(variableType))
			{
				return new ExpressionValidityResult(ExpressionValidityResultType.Valid);
			}
			if (string.IsNullOrWhiteSpace(expression))
			{
				return new ExpressionValidityResult(ExpressionValidityResultType.Empty);
			}
			try
			{
				// This is a performance issue, but if we don't do this and we have
				// something like (Width + 5 + ( 2 + Width)) it won't get detected as recursive
				if(Variable.CheckDependency(variableName, expression))
				{
					return new ExpressionValidityResult(ExpressionValidityResultType.RecursiveReference);
				}

				var parenthesesDepth = 0;
				// This stack keeps track of what functions are in scope while looking at an expression
				// For instance, with "acos(Width / 180 * PI())", the stack grows to [(acos, 0)] when it encounters
				// the "(" after the acos and then it empties when it encounters the ")" because 0 == 0.
				var functionStack = new Stack<KeyValuePair<FunctionSignature, int>>();
				// Elements are checked in order, and the first failure is returned. Later problems
				// are not reported.
				foreach (var element in BreakAlgebraicFormula(expression))
				{
					switch (element.Key)
					{
						case FormulaElementType.Function:
							// When we find a function element, we need to determine if it has a matching return type
							// to its containing function, and if not, is it the only function containing and does it
							// have a return type that matches the dependent variable type.
							var foundType = FunctionTypeMap[element.Value];
							// Only the innermost enclosing function's argument type constrains a
							// nested function. The variable type constrains only top-level
							// functions.
							if (functionStack.Any())
							{
								// If the stack isn't empty, it means that an outer function contains this function,
								// so we need to validate the returning type of this function with the argument type
								// of the outer function to ensure that the calculation of this function will yield
								// the correct argument for the outer function.
								var outerFunction = functionStack.Peek().Key;
								if (!foundType.ReturnType.CanBeUsedBy(outerFunction.ArgumentType))
								{
									return new ExpressionValidityResult(ExpressionValidityResultType.FunctionReturnAndArgumentTypeMismatch,
										foundType.Name, foundType.ReturnType, outerFunction.Name,outerFunction.ArgumentType);
								}
							}
							else if (!foundType.ReturnType.CanBeUsedBy(variableType))
							{
								// If the stack is empty, it means this is the only function in scope (not contained within another function),
								// so we need to validate the function returning type with the dependent variable type.
								return new ExpressionValidityResult(ExpressionValidityResultType.VariableAndFunctionReturnTypeMismatch, 
									foundType.Name, foundType.ReturnType, variableType);
							}
							// The function is recorded at the depth before its own '(' is counted.
							// The ')' that returns the depth to this value closes its scope.
							functionStack.Push(new KeyValuePair<FunctionSignature, int>(foundType, parenthesesDepth));
							break;
						case FormulaElementType.OpenParenthesis:
							parenthesesDepth++;
							break;
						case FormulaElementType.UnitCast:
							if (functionStack.Any())
							{
								// If the function stack isn't empty, it means that are in-scope functions,
								// so we need to ensure that the unit cast matches the innermost function's argument type.
								// If its empty, we need to confirm that the cast type matches the dependent variable type.
								var currentFunction = functionStack.Peek().Key;
								var castType = GetCastType(element.Value);
								if (!castType.CanBeUsedBy(currentFunction.ArgumentType))
								{
									return new ExpressionValidityResult(ExpressionValidityResultType.FunctionArgumentInvalidCast,
										currentFunction.Name, currentFunction.ArgumentType, castType);
								}
							}
							else
							{
								var castType = GetCastType(element.Value);
								if (!castType.CanBeUsedBy(variableType))
								{
									return new ExpressionValidityResult(ExpressionValidityResultType.VariableInvalidCast, 
										castType, variableType);
								}
							}
							break;
						case FormulaElementType.Variable:
							// When we find a variable element, we need to ensure that there is a variable that exists
							// by the name used in the expression
							if (!existingVariables.TryGetVariableByNameInsensitive(element.Value, out var varFound))
							{
								return new ExpressionValidityResult(ExpressionValidityResultType.VariableNotFound, element.Value);
							}
							// Set before the text-type and dependency checks, so it can be true
							// even when the result is invalid.
							if (varFound.InvolvesMeasuredLength)
							{
								usesMeasuredLength = true;
							}
							if(varFound.Type == ValueType.Text)
							{
								return new ExpressionValidityResult(ExpressionValidityResultType.TextVariableFound, varFound.Name);
							}

							// Then we need to make sure that adding this variable won't create a recursive reference or a circular reference
							// If the variable doesn't meet these conditions we can proceed with checking if the variable's types are compatible with the dependent variable.
							if (Variable.CheckDependency(variableName, varFound))
							{
								// The variable matches either recursion or circular reference, so return an invalid result.
								return new ExpressionValidityResult(ExpressionValidityResultType.CircularReference);
							}
							if (functionStack.Any())
							{
								// If the stack isn't empty, it means that are in-scope functions,
								// so we need to ensure that the innermost functions argument matches the variable type.
								// If its empty, we just have something like "Width", so we need to confirm that the variable's
								// type matches the dependent variable type.							
								var currentFunction = functionStack.Peek().Key;
								if (EngineUtilities.VariableTypeMismatch(element.Value, currentFunction.ArgumentType, existingVariables))
								{
									return new ExpressionValidityResult(ExpressionValidityResultType.FunctionArgumentAndVariableTypeMismatch,
										currentFunction.Name, currentFunction.ArgumentType, element.Value, varFound.Type);
								}
							}
							else if (EngineUtilities.VariableTypeMismatch(element.Value, variableType, existingVariables))
							{
								return new ExpressionValidityResult(ExpressionValidityResultType.VariableTypeMismatch, 
									varFound.Name, varFound.Type, variableType);
							}
							break;
						case FormulaElementType.CloseParenthesis:
							// Functions only leave scope on a ')' that brings the depth back to
							// their own depth. Plain groups inside a function leave the stack
							// alone.
							parenthesesDepth--;
							if (functionStack.Any())
							{
								// When the parentheses depth of the first element of the stack equals the current parentheses
								// depth, it means that the function at the top of the stack is no longer in scope, so we can throw it out.
								if(parenthesesDepth == functionStack.Peek().Value)
								{
									functionStack.Pop();
								}
							}
							break;
					}
				}
				return new ExpressionValidityResult(ExpressionValidityResultType.Valid);
			}
			catch
			{
				return new ExpressionValidityResult(ExpressionValidityResultType.SyntaxError);
			}
		}

		#region Private

		private static string ConvertAlgebraicToRpn(string formula)
		{
			// Some formula expressions contain unicode characters, so we need
			// to replace them first with acceptable wrappers
			var newFormula = PreParse(formula);
			var rpnFormula = new List<string>();
			var operatorStack = "";
			var cast = "";

			void TryAddCast()
			{
				if(!string.IsNullOrEmpty(cast))
				{
					rpnFormula.Add(cast);
					cast = "";
				}
			}

			// Set to the lowest level (that of '?' and ':') so the first operator never triggers a
			// pop.
			var lastLevel = -2;
			var i = 0;
			var symbol = false;
			var negate = false;
			while (i < newFormula.Length)
			{
				var c = newFormula[i];
				if (c.IsStartOfToken())
				{
					symbol = false;
					var found = false;
					foreach (var func in Constants.Functions)
					{
						if (char.ToLower(c) == func.First() && func.Length < newFormula.Length - i &&
							newFormula.Substring(i, func.Length).Equals(func, StringComparison.OrdinalIgnoreCase) &&
							newFormula[i + func.Length] == '(')
						{
							i += func.Length;
							var content = ExtractParenthesesContents(newFormula, ref i);
							// The function is emitted as the RPN of its argument followed by its
							// name. A pending sign negates the function result.
							rpnFormula.Add(ConvertAlgebraicToRpn(content) + " " + func + (negate ? " -1 *" : ""));
							TryAddCast();
							negate = false;
							found = true;
							break;
						}
					}
					if (found)
						continue;
					var startPos = i++;
					while (i < newFormula.Length && newFormula[i].IsValidTokenCharacter())
						i++;
					var variableOrConstant = newFormula.Substring(startPos, i - startPos);
					if (negate)
					{
						rpnFormula.Add(variableOrConstant + " -1 *");
					}
					else
					{
						rpnFormula.Add(variableOrConstant);
					}
					TryAddCast();
					negate = false;
				}
				else if (char.IsDigit(c) || c.Equals('.'))
				{
					var code = ParseNumericString(newFormula.Substring(i), out var consumedChars);
					if (negate)
					{
						rpnFormula.Add("-" + code);
					}
					else
					{
						rpnFormula.Add(code);
					}
					TryAddCast();
					i += consumedChars;
					symbol = false;
					negate = false;
				}
				else
				{
					int level;
					switch (c)
					{
						case '!':
						case '%':
						case '&':
						case '*':
						case '/':
						case ':':
						case '<':
						case '=':
						case '>':
						case '?':
						case '^':
						case '|':
						case '~':
						case '«':
						case '»':
							level = GetOperatorLevel(c);
							break;
						case '+':
						case '-':
							if (symbol || i == 0)
							{
								if (c == '-')
								{
									negate = true;
								}
								i++;
								continue;
							}
							level = 0;
							break;
						case '(':
							symbol = false;
							var inner = ExtractParenthesesContents(newFormula, ref i);
							// A parenthesised unit name such as "(ft)" emits nothing yet. It is
							// held in cast and emitted after the next operand, so "(ft)3" becomes
							// "3 ft".
							if (Constants.UnitCasts.Contains(inner, StringComparison.OrdinalIgnoreCase))
							{
								cast = inner;
								continue;
							}
							rpnFormula.Add(ConvertAlgebraicToRpn(inner) + (negate ? " -1 *" : ""));
							negate = false;
							TryAddCast();
							continue;
						default:
							i++;
							continue;
					}
					// operatorStack is a string whose top is index 0. When the new operator binds
					// no tighter than the last one, the leading run of operators whose level is at
					// least the new level is emitted. Equal levels pop, so "a-b-c" becomes "a b -
					// c -" rather than "a b c - -".
					if (level <= lastLevel)
					{
						var op = "";
						var j = 0;
						while (j < operatorStack.Length && level <= GetOperatorLevel(operatorStack[j]))
						{
							op += operatorStack[j++];
						}
						rpnFormula.Add(op);
						operatorStack = operatorStack.Substring(j);
					}
					// Pushes onto the front, keeping the top of the stack at index 0.
					operatorStack = c + operatorStack;
					lastLevel = level;
					i++;
					symbol = true;
				}
			}
			// Whatever is still stacked is emitted top-first as one word. For "a+b*c" this gives
			// "a b c *+", which the evaluator reads char by char.
			if (!string.IsNullOrEmpty(operatorStack))
			{
				rpnFormula.Add(operatorStack);
			}
			if (rpnFormula.Count == 0)
				return string.Empty;

			var retVal = rpnFormula[0];
			i = 1;
			while (i < rpnFormula.Count)
			{
				retVal = retVal + " " + rpnFormula[i++];
			}
			return retVal;
		}

		private static double EvaluateRpn(string variableName, string formula, LengthConverter formulaUnitConverter, 
			VariableCollection otherVars, ref Dictionary<string, EvaluationResult> evaluatedVariables)
		{
			if (string.IsNullOrEmpty(formula))
				return 0;
			var stack = new RpnStack(formulaUnitConverter.Units);
			int i;
			for (i = 0; i < formula.Length; i++)
			{
				var c = char.ToLower(formula[i]);
				var lastIndex = i;
				if (c.IsStartOfToken())
				{
					var token = formula.Substring(i);
					while (lastIndex < formula.Length && formula[lastIndex].IsValidTokenCharacter())
						lastIndex++;
					var len = lastIndex - i;
					token = token.LeftSubstring(len);
					// Built-ins are dispatched by token length first. Any token that is not a
					// known function, cast or constant of that length is looked up as another
					// variable, so a variable spelled like a built-in is never reached as a
					// variable.
					switch (len)
					{
						case 1:
							// "e" and "pi" (any case) are constants and are never looked up as
							// variables.
							if (token.Equals("e", StringComparison.OrdinalIgnoreCase))
								stack.Push(Math.E);
							else
								stack.Push(EvaluateOtherVariableValue(token, variableName, ref otherVars, evaluatedVariables, formulaUnitConverter));
							break;
						case 2:
							if (token.Equals("pi", StringComparison.OrdinalIgnoreCase))
								stack.Push(Math.PI);
							else if (token.Equals("ln", StringComparison.OrdinalIgnoreCase))
								stack.Ln();
							else if (Constants.UnitCasts.Contains(token, StringComparison.OrdinalIgnoreCase))
								ConvertCastValue(token, stack, formulaUnitConverter);
							else
								stack.Push(EvaluateOtherVariableValue(token, variableName, ref otherVars, evaluatedVariables, formulaUnitConverter));
							break;
						case 3:
							if (token.Equals("sqr", StringComparison.OrdinalIgnoreCase))
								stack.Sqr();
							else if (token.Equals("cos", StringComparison.OrdinalIgnoreCase))
								stack.Cos();
							else if (token.Equals("sin", StringComparison.OrdinalIgnoreCase))
								stack.Sin();
							else if (token.Equals("tan", StringComparison.OrdinalIgnoreCase))
								stack.Tan();
							else if (token.Equals("tau", StringComparison.OrdinalIgnoreCase))
								stack.Push(Math.PI * 2);
							else if (token.Equals("abs", StringComparison.OrdinalIgnoreCase))
								stack.Abs();
							else if (token.Equals("log", StringComparison.OrdinalIgnoreCase))
								stack.Log();
							else if (token.Equals("sec", StringComparison.OrdinalIgnoreCase))
							{
								stack.Cos();
								stack.Invert();
							}
							else if (token.Equals("csc", StringComparison.OrdinalIgnoreCase))
							{
								stack.Sin();
								stack.Invert();
							}
							else if (token.Equals("cot", StringComparison.OrdinalIgnoreCase))
							{
								stack.Tan();
								stack.Invert();
							}
							else if (Constants.UnitCasts.Contains(token, StringComparison.OrdinalIgnoreCase))
								ConvertCastValue(token, stack, formulaUnitConverter);
							else
								stack.Push(EvaluateOtherVariableValue(token, variableName, ref otherVars, evaluatedVariables, formulaUnitConverter));
							break;
						case 4:
							if (token.Equals("sind", StringComparison.OrdinalIgnoreCase))
								stack.SinD();
							else if (token.Equals("cosd", StringComparison.OrdinalIgnoreCase))
								stack.CosD();
							else if (token.Equals("tand", StringComparison.OrdinalIgnoreCase))
								stack.TanD();
							else if (token.Equals("sqrt", StringComparison.OrdinalIgnoreCase))
								stack.Sqrt();
							else if (token.Equals("fact", StringComparison.OrdinalIgnoreCase))
								stack.Fact();
							else if (token.Equals("arad", StringComparison.OrdinalIgnoreCase))
								stack.RadiusFromArea();
							else if (token.Equals("crad", StringComparison.OrdinalIgnoreCase))
								stack.RadiusFromCircumference();
							else if (token.Equals("atan", StringComparison.OrdinalIgnoreCase))
								stack.Atan();
							else if (token.Equals("asin", StringComparison.OrdinalIgnoreCase))
								stack.Asin();
							else if (token.Equals("acos", StringComparison.OrdinalIgnoreCase))
								stack.Acos();
							else if (token.Equals("secd", StringComparison.OrdinalIgnoreCase))
							{
								stack.CosD();
								stack.Invert();
							}
							else if (token.Equals("cscd", StringComparison.OrdinalIgnoreCase))
							{
								stack.SinD();
								stack.Invert();
							}
							else if (token.Equals("cotd", StringComparison.OrdinalIgnoreCase))
							{
								stack.TanD();
								stack.Invert();
							}
							else if (token.Equals("cosh", StringComparison.OrdinalIgnoreCase))
								stack.Cosh();
							else if (token.Equals("sinh", StringComparison.OrdinalIgnoreCase))
								stack.Sinh();
							else if (token.Equals("iang", StringComparison.OrdinalIgnoreCase))
								stack.Iang(false);
							else if (token.Equals("tanh", StringComparison.OrdinalIgnoreCase))
								stack.Tanh();
							else
								stack.Push(EvaluateOtherVariableValue(token, variableName, ref otherVars, evaluatedVariables, formulaUnitConverter));
							break;
						case 5:
							if (token.Equals("asind", StringComparison.OrdinalIgnoreCase))
								stack.AsinD();
							else if (token.Equals("acosd", StringComparison.OrdinalIgnoreCase))
								stack.AcosD();
							else if (token.Equals("atand", StringComparison.OrdinalIgnoreCase))
								stack.AtanD();
							else if (token.Equals("coshd", StringComparison.OrdinalIgnoreCase))
								stack.CoshD();
							else if (token.Equals("sinhd", StringComparison.OrdinalIgnoreCase))
								stack.SinhD();
							else if (token.Equals("tanhd", StringComparison.OrdinalIgnoreCase))
								stack.TanhD();
							else if (token.Equals("iangd", StringComparison.OrdinalIgnoreCase))
								stack.Iang(true);
							else
								stack.Push(EvaluateOtherVariableValue(token, variableName, ref otherVars, evaluatedVariables, formulaUnitConverter));
							break;
						default:
							stack.Push(EvaluateOtherVariableValue(token, variableName, ref otherVars, evaluatedVariables, formulaUnitConverter));
							break;
					}
					i = lastIndex;
				}
				else
				{
					switch (c)
					{
						// '?' performs no action. The conditional is evaluated when its ':' is
						// reached.
						case '?':
							break;
						case '+':
							stack.Add();
							break;
						case '-':
							if (i != 0)
							{
								// '-' is binary subtraction when it ends the formula or is
								// followed by something that is neither a token character nor '('.
								if (i >= formula.Length - 1 ||
									(!formula[i + 1].IsValidTokenCharacter() && formula[i + 1] != '('))
								{
									stack.Subtract();
									break;
								}
							}
							// Handle negative numbers
							var c2 = formula[i + 1];
							if (!char.IsDigit(c2) && c2 != '.')
								break;
							var offset = StringSpanOfNumber(formula.Substring(i + 1));
							stack.Push(Convert.ToDouble(formula.Substring(i, offset + 1)));
							i += offset;
							break;
						case '/':
							stack.Divide();
							break;
						case '*':
							stack.Multiply();
							break;
						case '%':
							stack.Modulo();
							break;
						case '^':
							stack.Pow();
							break;
						case '>':
							stack.GreaterThan();
							break;
						case '<':
							stack.LessThan();
							break;
						case '=':
							stack.Equal();
							break;
						case '»':
							stack.GreaterThanOrEqual();
							break;
						case '«':
							stack.LessThanOrEqual();
							break;
						case '~':
							stack.NotEqual();
							break;
						case '!':
							stack.Not();
							break;
						case '&':
							stack.And();
							break;
						case '|':
							stack.Or();
							break;
						case ':':
							stack.Condition();
							break;
						default:
							if (char.IsDigit(c) || c == '.')
							{
								var numberOffset = StringSpanOfNumber(formula.Substring(i));
								stack.Push(Convert.ToDouble(formula.Substring(i, numberOffset)));
								i += numberOffset - 1;
							}
							break;
					}
				}
			}
			// More than one value left means two operands were never joined by an operator, e.g.
			// "2 3".
			if (stack.Count > 1)
			{
				throw new ArithmeticException(Resources.InterpreterErrorAdjacentOperands);
			}
			var result = stack.Pop().Value;
			// Infinite and NaN results are rejected here, so callers only ever receive finite
			// values.
			if (double.IsInfinity(result) || double.IsNaN(result))
			{
				throw new NotFiniteNumberException(Resources.InterpreterErrorInfiniteResult);
			}
			return result;
		}

		private static void ConvertCastValue(string cast, RpnStack stack, LengthConverter formulaUnitConverter)
		{

			// Pops the operand that the cast applies to. Exactly one value is replaced by its
			// converted value.
			var val = stack.Pop();
			// "deg" and "rad" are angle casts handled separately; any other angle cast name
			// throws.
			if (Constants.AngleCasts.Contains(cast, StringComparison.OrdinalIgnoreCase))
			{
				switch (cast.ToLower())
				{
					case "deg":
						stack.Push(val.ToDegrees());
						break;
					case "rad":
						stack.Push(val.ToRadians());
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
				return;
			}
			// So this is a length type. First convert to native, so that we're in standard units so that
			// we can cast to a different type from there. It's like a common unit to convert between units.
			var nativeValue = formulaUnitConverter.ToNative((double)val);
			// Then take the value and convert it to the [cast] value, which we assume the value to [cast]
			// was originally in the original units and convert back to the original units before casting.
			var originalValue = new LengthConverter(val.OriginalUnits).FromNative(nativeValue);
			// Now that we are converted to the same unit as the cast, convert to the native value of the cast unit
			var nativeCastValue = GetCastConverter(cast).ToNative(originalValue);
			// Now that the cast is in native values, convert the cast native value back to the formula units
			stack.Push(formulaUnitConverter.FromNative(nativeCastValue));
		}

		private static UnitValue EvaluateOtherVariableValue(string token, string variableName, ref VariableCollection otherVars, 
			Dictionary<string, EvaluationResult> evaluatedVariables, LengthConverter formulaUnitConverter)
		{
			EvaluationResult eval;
			// Each referenced variable is evaluated at most once per evaluation and cached in
			// evaluatedVariables, which the caller shares. Keys use the token exactly as spelled
			// in the formula.
			if (evaluatedVariables.ContainsKey(token))
			{
				eval = evaluatedVariables[token];
			}
			else
			{
				eval = otherVars.GetEvaluatedValue(token, variableName, evaluatedVariables);
				evaluatedVariables.Add(token, eval);
			}
			// The cached result's RequestedUnits travel with the value so a later unit cast can
			// tell what units it was in.
			return new UnitValue(eval.Type.CanConvert() ? formulaUnitConverter.FromNative(eval.Value) : eval.Value, evaluatedVariables[token].RequestedUnits);
		}

		/// <summary>
		/// Maps a length cast name (any case) to its units. Angle casts and unknown names throw.
		/// </summary>
		private static LengthConverter GetCastConverter(string unitCast)
		{
			LengthUnits unit;
			switch (unitCast.ToLower())
			{
				case "in":
					unit = LengthUnits.Inches;
					break;
				case "ft":
					unit = LengthUnits.Feet;
					break;
				case "yd":
					unit = LengthUnits.Yards;
					break;
				case "mtr":
					unit = LengthUnits.Meters;
					break;
				case "cm":
					unit = LengthUnits.Centimeters;
					break;
				case "mm":
					unit = LengthUnits.Millimeters;
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
			return new LengthConverter(unit);
		}

		private static ValueType GetCastType(string cast)
		{
			if (Constants.LengthCasts.Contains(cast, StringComparison.OrdinalIgnoreCase))
			{
				return ValueType.Length;
			}
			if (Constants.AngleCasts.Contains(cast, StringComparison.OrdinalIgnoreCase))
			{
				return ValueType.Angle;
			}
			// Only length and angle casts have a type. Anything else throws, which
			// CheckExpressionValidity turns into a syntax error.
			throw new ArgumentOutOfRangeException();
		}

		private static string PreParse(string formula)
		{
			// ">=", "<=" and "!=" become single characters so every scanner can work one char at a
			// time, and spaces are removed so tokens and numbers are contiguous. DeParse restores
			// the two-char forms for display.
			return formula.Replace(">=", '»')
				.Replace("<=", '«')
				.Replace("!=", '~')
				.Replace(" ", "");
		}

		private static string DeParse(string formula)
		{
			return formula.Replace('»', ">=")
				.Replace('«', "<=")
				.Replace('~', "!=");
		}

		/// <summary>
		/// Moves i to the first '(' at or after i, then past its matching ')', and returns the text
		/// between them. For "(a+(b))c" with i=0 it returns "a+(b)" and leaves i=7. Unbalanced
		/// input returns "" with i at the end.
		/// </summary>
		private static string ExtractParenthesesContents(string formula, ref int i)
		{
			var parenCount = 0;
			while (i < formula.Length)
			{
				if (formula[i] == '(')
				{
					parenCount++;
					break;
				}
				i++;
			}
			var startPos = i;
			i++;
			while (parenCount > 0)
			{
				if (i >= formula.Length)
				{
					return "";
				}
				if (formula[i] == '(')
				{
					parenCount++;
				}
				else if (formula[i] == ')')
				{
					parenCount--;
				}
				i++;
			}
			// The subtraction of 2 drops the closing ')' plus the off-by-one from i already being
			// past it.
			return formula.Substring(startPos + 1, i - startPos - 2);
		}

		/// <summary>
		/// Higher binds tighter: '?' and ':' are -2; comparisons, '&amp;' and '|' are -1; '+' and
		/// '-' are 0; '*', '/' and '%' are 1; '^' is 2; '!' is 3. Unknown chars get 0.
		/// </summary>
		private static int GetOperatorLevel(char c)
		{
			switch (c)
			{
				case '?':
				case ':':
					return -2;
				case '&':
				case '|':
				case '<':
				case '=':
				case '>':
				case '~':
				case '«':
				case '»':
					return -1;
				case '-':
				case '+':
					return 0;
				case '/':
				case '*':
				case '%':
					return 1;
				case '^':
					return 2;
				case '!':
					return 3;
				default:
					return 0;
			}
		}

		/// <summary>
		/// Parses a number from the head of the string.
		/// </summary>
		/// <param name="str"></param>
		/// <param name="totalLength"></param>
		/// <returns></returns>
		private static string ParseNumericString(string str, out int totalLength)
		{
			var removalCount = 0;
			var primaryCount = str.TakeWhile(c => c.Equals('.') || char.IsDigit(c)).Count();
			int exponentSuffixCount;
			if (primaryCount == str.Length)
			{
				var lastChar = str.Last();
				if (lastChar == '.')
				{
					removalCount++;
					for (var i = primaryCount - 2; i >= 0; i--)
					{
						if (str[i] != '.')
						{
							break;
						}
						removalCount++;
					}
				}

				totalLength = primaryCount;
				return str.Substring(0, primaryCount - removalCount);
			}
			var lastChar2 = str[primaryCount - 1];
			if (lastChar2 == '.')
			{
				removalCount++;
				for (var i = primaryCount - 2; i >= 0; i--)
				{
					if (str[i] != '.')
					{
						break;
					}
					removalCount++;
				}
			}
			var primaryPart = str.Substring(0, primaryCount - removalCount);
			var exponentSuffix = "";
			var firstExponentPart = str[primaryCount];
			if (firstExponentPart.Equals('e') || firstExponentPart.Equals('E') || firstExponentPart.Equals('d') || firstExponentPart.Equals('D'))
			{
				// Parse the e part if it exists
				var exponentStartPosition = primaryCount;
				primaryCount++;
				firstExponentPart = str[primaryCount];
				if (firstExponentPart.Equals('+') || firstExponentPart.Equals('-') || firstExponentPart.Equals('.') || char.IsDigit(firstExponentPart))
				{
					primaryCount++;
					primaryCount += str.Substring(primaryCount).TakeWhile(c => c.Equals('.') || char.IsDigit(c)).Count();
					if (str[primaryCount - 1] == '.')
					{
						exponentSuffixCount = 1;
						for (var i = primaryCount - 2; i >= 0; i--)
						{
							if (str[i] != '.')
							{
								break;
							}
							exponentSuffixCount++;
						}
					}
					else
					{
						exponentSuffixCount = 0;
					}
					exponentSuffix = str.Substring(exponentStartPosition, primaryCount - exponentStartPosition - exponentSuffixCount);
				}
			}
			// A fractional exponent is applied here because the e-notation parse does not accept
			// one. For example, "2e1.0" becomes "20" and the suffix is cleared.
			if (exponentSuffix.Contains('.'))
			{
				exponentSuffix = exponentSuffix.Substring(1, exponentSuffix.Length - 1);
				var exs = Convert.ToDouble(exponentSuffix);
				// The invariant culture keeps '.' as the decimal separator in the rebuilt text.
				primaryPart = (Convert.ToDouble(primaryPart) * Math.Pow(10, exs)).ToString(CultureInfo.InvariantCulture);
				exponentSuffix = "";
			} 
			// A 'd' exponent is rewritten as 'e', e.g. "1d3" becomes "1e3", so that standard
			// double parsing accepts it.
			if (exponentSuffix.Contains('d') || exponentSuffix.Contains('D'))
			{
				exponentSuffix = exponentSuffix.Replace('d', 'e').Replace('D', 'e');
			}
			totalLength = primaryCount;
			return primaryPart + exponentSuffix;
		}

		/// <summary>
		/// Returns only the char count of the leading number, with the same exponent rules as
		/// ParseNumericString but without trimming dots. EvaluateRpn uses it to step over literals.
		/// </summary>
		private static int StringSpanOfNumber(string expression)
		{
			var primaryCount = expression.TakeWhile(c => c.Equals('.') || char.IsDigit(c)).Count();
			if (primaryCount == expression.Length)
			{
				return primaryCount;
			}
			var firstExponentPart = expression[primaryCount];
			if (firstExponentPart.Equals('e') || firstExponentPart.Equals('E') || firstExponentPart.Equals('d') || firstExponentPart.Equals('D'))
			{
				// Parse the e part if it exists
				primaryCount++;
				firstExponentPart = expression[primaryCount];
				if (firstExponentPart.Equals('+') || firstExponentPart.Equals('-') || firstExponentPart.Equals('.') || char.IsDigit(firstExponentPart))
				{
					primaryCount++;
					primaryCount += expression.Substring(primaryCount).TakeWhile(c => c.Equals('.') || char.IsDigit(c)).Count();
				}
			}
			
			return primaryCount;
		}

		#endregion Private
	}
}
