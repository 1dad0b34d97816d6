using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using Quaneren.Core;
using Templates.Engine.Exceptions;
using Templates.Engine.Properties;
using Templates.Engine.Utilities;
using Templates.Engine.Variables.Expressions;

namespace Templates.Engine.Variables
{
    /// <summary>
    /// A serializable collection of variables of a variable.
    /// </summary>
    [CollectionDataContract(Name = "VariableCollection2")]
    public class VariableCollection : List<Variable>
    {
        #region Static Methods

        /// <summary>
        /// Returns a new collection merging the elements of the passed arguments.
        /// </summary>
        /// <param name="collection1">The first collection to merge.</param>
        /// <param name="collection2">The second collection to merge.</param>
        public static VariableCollection GetCombinedVariables(VariableCollection collection1,
            VariableCollection collection2)
        {
            // Entries are concatenated without removing duplicates. Since name lookups return the
            // first match, collection1 takes priority when names repeat.
            var combined = new VariableCollection(collection1);
            combined.AddRange(collection2);
            return combined;
        }

        #endregion Static Methods

        #region Constructors

        /// <summary>
        /// Initializes a new object of this type
        /// and adds the given items to the collection.
        /// </summary>
        /// <param name="variables">The collection of variables to add.</param>
        public VariableCollection(IEnumerable<Variable> variables) : base(variables)
        {
        }

        /// <summary>
        /// Initializes a new object of this type.
        /// </summary>
        public VariableCollection()
        {
        }

        #endregion Constructors

        /// <summary>
        /// A collection of index values of the variables most recently used when parsing an algebraic expression.
        /// Used for recursion checking. Starts empty. The index and the first item of the list is the variable
        /// being most recently evaluated. Do not access this variable directly. This variable is checked; exceptions
        /// are thrown if the expression is recursive.
        /// Defined in the expression parser and cleared when evaluation is complete asynchronously on every thread.
        /// </summary>
        [IgnoreDataMember]
        private readonly ConcurrentDictionary<string, ConcurrentStack<string>> _currentVariablesInUse =
            new ConcurrentDictionary<string, ConcurrentStack<string>>();

        /// <summary>
        /// Tries to return the variable that has a matching name, case-sensitive.
        /// <param name="name">The variable name to be used.</param>
        /// <param name="variable">An output to the found variable.</param>
        /// </summary>
        public bool TryGetVariableByName(string name, out Variable variable)
        {
            //iterate
            for (var i = 0; i < Count; i++)
            {
                //get variable
                var varr = this[i];

                //if equal, return it.
                if (!name.Equals(varr.Name)) continue;
                // Lookup returns the first match, so when names repeat, later entries are hidden.
                variable = varr;
                return true;
            }

            variable = null;
            return false;
        }

        /// <summary>
        /// Tries to return the variable that has a matching name, case-insensitive.
        /// <param name="name">The variable name to be used.</param>
        /// <param name="variable">An output to the found variable.</param>
        /// </summary>
        public bool TryGetVariableByNameInsensitive(string name, out Variable variable)
        {
            //iterate
            for (var i = 0; i < Count; i++)
            {
                //get variable
                var varr = this[i];

                //if equal, return it.
                if (!name.Equals(varr.Name, StringComparison.InvariantCultureIgnoreCase)) continue;
                variable = varr;
                return true;
            }

            variable = null;
            return false;
        }

        /// <summary>
        /// Whether the collection has a variable with a given name.
        /// </summary>
        /// <param name="name">The name to search for.</param>
        public bool ContainsVariableInsensitive(string name)
        {
            return TryGetVariableByNameInsensitive(name, out _);
        }

        /// <summary>
        /// Whether the collection has a variable with a given name.
        /// </summary>
        /// <param name="name">The name to search for.</param>
        public bool ContainsVariable(string name)
        {
            return TryGetVariableByName(name, out _);
        }

        /// <summary>
        /// Evaluates all variables in this collection, that can be evaluated,
        /// and stores the values inside each variable within the collection.
        /// </summary>
        public void EvaluateVariables(bool skipEvaluated = false)
        {
            //create a shared dictionary to store all evaluated values
            var data = new Dictionary<string, EvaluationResult>();

            //iteratively evaluate each variable that has not been evaluated
            for (var i = 0; i < Count; i++)
            {
                //compute formula
                var variable = this[i];

                //skip values that should not be evaluated
                if (skipEvaluated && variable.HasValue) continue;
                // Text and measured-dependent variables keep no value here. Entries of the list
                // are replaced by new copies, so references held earlier do not see the new value.
                if (!variable.CanEvaluateValue) continue;

                //evaluate the value
                var evaluation = FormulaInterpreter.Evaluate(variable.Name, variable.Expression,
                    variable.Units, variable.Type, this, data);

                //replace with updated copy
                this[i] = variable.With(nativeValue: evaluation.Value);
            }
        }

        /// <summary>
        /// Evaluates all variables in this collection, that can be evaluated,
        /// and stores the values inside each variable within the collection.
        /// </summary>
        /// <param name="data">A collection of previously evaluated data. Can be empty.</param>
        public void EvaluateVariables(Dictionary<string, EvaluationResult> data)
        {
            //iteratively evaluate each variable that has not been evaluated
            for (var i = 0; i < Count; i++)
            {
                //compute formula
                var variable = this[i];

                //skip values that should not be evaluated
                if (!variable.CanEvaluateValue) continue;

                //evaluate the value
                var evaluation = FormulaInterpreter.Evaluate(variable.Name, variable.Expression,
                    variable.Units, variable.Type, this, data);

                //replace with updated copy
                this[i] = variable.With(nativeValue: evaluation.Value);
            }
        }

        /// <summary>
        /// Determines whether any variable in this collection has not
        /// been evaluated and can be evaluated.
        /// </summary>
        public bool AnyVariablesNeedEvaluating()
        {
            // Variables that can never be evaluated, such as text or measured ones, do not count
            // as pending.
            return this.Any(v => v.CanEvaluateValue && !v.HasValue);
        }

        /// <summary>
        /// Gets the value of a variable in this collection.
        /// If the variables hasn't been evaluated, it is evaluated at run-time.
        /// </summary>
        /// <param name="variableName">The variable to be evaluated.</param>
        /// <param name="parentVariable">The parent variable name, for identification of recursion. If left blank,
        /// will throw a <see cref="ArgumentNullException"/>.</param>
        /// <param name="evaluatedVars">A dictionary containing variables that are already known, and might be already
        /// evaluated.</param>
        internal EvaluationResult GetEvaluatedValue(string variableName, string parentVariable,
            Dictionary<string, EvaluationResult> evaluatedVars)
        {
            //find a variable by its name
            if (!TryGetVariableByName(variableName, out var var))
            {
                // The name is checked before the parent, so an unknown name fails first even when
                // no parent is given.
                throw new TemplatesEngineException(
                    Resources.VariableErrorNotFound, null);
            }

            //find parent variable
            if (parentVariable == null)
                throw new ArgumentNullException(nameof(parentVariable), Resources.VariableErrorNoParent);

            //check if the variable we are trying to search for has not been already been found during search
            if (_currentVariablesInUse.ContainsKey(parentVariable))
            {
                // The parent's stack holds the names currently being evaluated under it. Meeting a
                // name that is already on the stack means there is a cycle, such as a→b→a.
                if (_currentVariablesInUse.TryGetValue(parentVariable, out var evalsSoFar))
                {
                    //make sure that it is not equal to the one we want to parse, as that would cause an infinite loop.
                    if (evalsSoFar.Contains(variableName))
                        throw new RecursiveDefinitionException(Resources.RecursiveErrorVarAlreadyUsed, var);

                    evalsSoFar.Push(variableName);
                }
            }
            else
            {
                // This is the first lookup under this parent, so a new stack is started holding
                // this name.
                _currentVariablesInUse.TryAdd(parentVariable, new ConcurrentStack<string>(new[] { variableName }));
            }

            // The finally block pops the name even if evaluation throws, so a failed evaluation
            // does not leave the name marked as in use.
            try
            {
                return FormulaInterpreter.Evaluate(var.Name, var.Expression, var.Units, var.Type, this, evaluatedVars);
            }
            finally
            {
                //remove variable from formula stack
                if (_currentVariablesInUse.TryGetValue(parentVariable, out var localEvaluatedVars))
                    localEvaluatedVars.TryPop(out _);
            }
        }

        /// <summary>
        /// Sets the variable with a name to a specific value.
        /// Will throw an exception if the given name does not match the variable's name.
        /// </summary>
        /// <param name="name">The original name of the variable.</param>
        /// <param name="variable">The new variable value to place inside. The <see cref="Variable.Name"/> property
        /// must match the name specified in <paramref name="name"/>.</param>
        /// <exception cref="ArgumentException">Variable name and key name must match.</exception>
        public void SetVariableByNameInsensitive(string name, Variable variable)
        {
            // The name is compared without regard to case. If no entry matches, nothing is added,
            // and the method returns without any error.
            if (!variable.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase))
                throw new ArgumentException("Variable name and key name must match.");

            //iterate
            for (var i = 0; i < Count; i++)
            {
                var varr = this[i];

                //if equal, return it.
                if (!name.Equals(varr.Name, StringComparison.InvariantCultureIgnoreCase)) continue;
                this[i] = variable;
                return;
            }
        }

        /// <summary>
        /// Returns the native value of the specified variable by its name.
        /// </summary>
        /// <param name="name">The name of the variable to search for.</param>
        /// <exception cref="ArgumentException">Variable does not exist in the collection.</exception>
        public double GetVariableValueByName(string name)
        {
            // This throws InvalidOperationException from NativeValue if the variable exists but
            // has not been evaluated.
            if (!TryGetVariableByName(name, out var variable)) throw new ArgumentException($@"Variable ""{name}"" does not exist in the collection.");
            return variable.NativeValue;
        }

        /// <summary>
        /// Sorts this collection by name of variable, alphabetically.
        /// </summary>
        public void SortByName()
        {
            // The sort is ordinal by the current culture's comparer. OrderBy is stable, so entries
            // with equal names keep their relative order.
            var list = this.OrderBy(v => v.Name).ToList();
            Clear();
            AddRange(list);
        }

        /// <summary>
        /// Tries to replace a variable in the collection whose name is specified in <paramref name="affectedVarName"/>
        /// a mention to the variable with old name (<paramref name="oldVarName"/>)
        /// to an expression <paramref name="newVar"/>
        /// </summary>
        /// <param name="affectedVarName">The name of the variable in the collection whose expression will be modified.</param>
        /// <param name="newVar">The variable to use as replacement in the formula.</param>
        /// <param name="oldVarName">The old name of the variable inside of the expression. If the expression already
        /// has <paramref name="newVar"/>'s name, then this parameter can be equal to <paramref name="affectedVarName"/>,
        /// in which case this function will directly replace the value with that of <paramref name="newVar"/>.</param>
        /// <returns>True if the value was successfully replace, false otherwise.</returns>
        public bool ReplaceMention(string affectedVarName, string oldVarName, Variable newVar)
        {
            //iterate variables
            if (!TryGetIndexOf(affectedVarName, out var i))
            {
                return false;
            }
            // When the affected and old names are equal, the whole entry is replaced and its
            // expression is not rewritten.
            if (affectedVarName.Equals(oldVarName))
            {
                //get variable and replace directly
                this[i] = newVar;
                return true;
            }
            //parse algebraic operation contained in the variable
            var result = new StringBuilder();
            //parse expression
            var affectedVar = this[i];
            // Only whole variable tokens are renamed, and every other token is copied unchanged.
            // For example, renaming "a" to "c" turns "ab+a" into "ab+c".
            foreach (var token in FormulaInterpreter.BreakAlgebraicFormula(affectedVar.Expression))
            {
                //check if this is any instance of the variable, if so replace the name correspondingly.
                if (token.Key == FormulaElementType.Variable && token.Value.Equals(oldVarName))
                {
                    result.Append(newVar.Name);
                    continue;
                }

                // The expression is rebuilt from its tokens. Its text depends on the tokens
                // reproducing the original text when appended in order.
                result.Append(token.Value);
            }
            //evaluate whether the measured length is used.
            var usesMeasured = affectedVar.ExpressionUsesMeasuredLength ||
                               newVar.ExpressionUsesMeasuredLength ||
                               newVar.Type == ValueType.Measured;

            //replace the variable back into the collection.
            this[i] = affectedVar.With(expression:result.ToString(), usesMeasured:usesMeasured);
            return true;
        }

        /// <summary>
        /// Cleares this collection and adds all the items of <paramref name="collection"/> to it.
        /// </summary>
        /// <param name="collection">The collection to copy from.</param>
        public void ReplaceAllWith(VariableCollection collection)
        {
            Clear();
            AddRange(collection);
        }

        /// <summary>
        /// Tries to replace all variables that use <paramref name="oldVariable"/> with <paramref name="newVariableName"/>.
        /// </summary>
        /// <param name="oldVariable">The variable with the name that has to be replaced.</param>
        /// <param name="newVariableName">The name which will be inserted back into all variabels that use <paramref name="oldVariable"/>.</param>
        /// <returns>True if the operation is successfull for all variables, false otherwise</returns>
        public bool ReplaceName(Variable oldVariable, string newVariableName)
        {
            var varslist = new List<Variable>();
            EngineUtilities.GetAffectedVariables(oldVariable, this, varslist);
            var value = true;
            foreach (var variable in varslist)
            {
                // Each affected variable is renamed, and the results are ANDed together, so all
                // replacements are attempted even after one has failed.
                value &= ReplaceMention(variable.Name, oldVariable.Name, variable.With(name:newVariableName));
            }

            return value;
        }

        /// <summary>
        /// Tries to replace a variable by the name using the specified <paramref name="newVariable"/>. 
        /// </summary>
        public bool ReplaceFromName(string oldVariableName, Variable newVariable)
        {
            //find index
            if (!TryGetIndexOf(oldVariableName, out var i))
            {
                return false;
            }
            //change variable
            this[i] = newVariable;
            return true;
        }

        /// <summary>
        /// Checks the variables in the collection and finds any with a type error. Any variables in
        /// the returned collection have any function calls inside or fundamental incopatibilities
        /// with the new type. For example, unused arguments in a function call or degrees to millimeters.
        /// </summary>
        public List<Variable> FindVariableTypeConflicts()
        {
            var invalids = new List<Variable>();

            foreach (var variable in this)
            {
                // Basic values contain no references or calls, so they cannot conflict and the
                // validity check is skipped for them.
                if (variable.IsBasic()) continue;

                var evaluationResult = FormulaInterpreter.CheckExpressionValidity(variable.Expression, variable.Name,
                    variable.Type, this, out _);
                if (evaluationResult.HasTypeConflict()) invalids.Add(variable);
            }
            return invalids;
        }

        /// <summary>
        /// Returns a dictionary containing all the evaluated values in the collection.
        /// </summary>
        /// <remarks>In the returned dictionary, the key is the variable's name and the value is a tuple containing
        /// the evaluated value and its type.</remarks>
        public Dictionary<string, EvaluationResult> GetEvaluatedResults()
        {
            // Text and measured variables are left out. An evaluable variable that has no value
            // yet makes NativeValue throw, and duplicate names make ToDictionary throw.
            return this.Where(v => v.CanEvaluateValue).ToDictionary(v => v.Name, v => new EvaluationResult(v.NativeValue, v.Type, v.Units));
        }

        /// <summary>
        /// Tries to get the index of the an item in this collection with a given <paramref name="name"/>.
        /// </summary>
        /// <param name="name">Name of to search for in the <see cref="Variable.Name"/> property of the items in this collection.</param>
        /// <param name="index">The index of the returned item in this collection.</param>
        /// <returns>True if a variable is found with name <paramref name="name"/>, false otherwise.</returns>
        private bool TryGetIndexOf(string name, out int index)
        {
            //find index
            for (var i = 0; i < Count; i++)
            {
                //compare
                if (this[i].Name.Equals(name))
                {
                    index = i;
                    return true;
                }
            }
            //default
            index = -1;
            return false;
        }
    }
}
