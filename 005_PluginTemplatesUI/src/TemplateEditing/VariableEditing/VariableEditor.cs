/*
 * Backs a WPF editor for one template variable: it holds the variable's name, expression, type,
 * units and true/false tools, validates them, and hands the finished variable to a listener.
 * UpdateVariable loads an existing variable. UpdateVariableCollections supplies the basic-data and
 * global collections the expression may refer to, and these are merged into one combined
 * collection used for name and expression checks. Property setters and commands feed
 * EvaluateExpression and CheckName, which set the error flags and messages the view binds to.
 * Apply validates everything again, checks the variables that depend on the edited one, and raises
 * AcceptRequested with the built Variable.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Quaneren.Core;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core;
using GalaSoft.MvvmLight.CommandWpf;
using Plugin.Templates.UI.Composition;
using Plugin.Templates.UI.Properties;
using Plugin.Templates.UI.Settings;
using Plugin.Templates.UI.Tools.Variables.Functions;
using Templates.Engine;
using Templates.Engine.Utilities;
using Templates.Engine.Variables;
using Templates.Engine.Variables.Expressions;
using Quaneren.Presentation.Core.PatternEditing;
using Constants = Templates.Engine.Constants;
using ValueType = Templates.Engine.Variables.ValueType;
using LengthConverter = Quaneren.Core.LengthConverter;


namespace Plugin.Templates.UI.TemplateEditing.VariableEditing
{
  public class VariableEditor : FocusableObject, ISettingsHost
  {
    private RelayCommand _applyCommand;
    private RelayCommand _showFunctionsCommand;
    private RelayCommand _evaluateExpressionCommand;
    // Two separate variable collections is to allow check for non-basic data
    // when acceptable to require 'basic' expression
    private VariableCollection _variables;
    private VariableCollection _basicData;
    /// <summary>
    /// Union of _basicData and _variables, rebuilt whenever either is replaced. Name checks,
    /// validity checks and evaluation all run against it.
    /// </summary>
    private VariableCollection _combinedVars;

    // Initial Values/variables
    private string _expression;
    /// <summary>
    /// Native, unconverted result of the last evaluation. It is null when the expression uses a
    /// measured length, or when the loaded variable had no value.
    /// </summary>
    private double? _value;
    /// <summary>
    /// Null until EvaluateExpression has run. The Variable getter refuses to build a variable
    /// before then.
    /// </summary>
    private bool? _usesMeasuredLength;
    private string _name;
    /// <summary>
    /// Name of the variable loaded by UpdateVariable. CheckName accepts this name unchanged without
    /// checking it against the collections.
    /// </summary>
    private string _originalName;
    /// <summary>
    /// Set by edits and cleared by UpdateVariable and by a successful Apply. Apply uses it both to
    /// skip unchanged variables and to decide whether dependents need checking.
    /// </summary>
    private bool _varChanged;
    /// <summary>
    /// When false, Apply raises AcceptRequested even if nothing was edited.
    /// </summary>
    public bool CheckVariableChanged { get; set; } = true;

    // UI properties
    private int _selectedFunctionIndex;
    private int _selectedSymbolIndex;
    /// <summary>
    /// The kind of variable the caller asked for. It limits Types and picks the body label, and
    /// when it is Basic, Apply requires a basic expression. Apply resets it to None after
    /// accepting.
    /// </summary>
    private VariableTypeRequested _dataRequested;

    // Evaluation notification
    private bool _expressionError;
    private string _expressionErrorMessage;
    private bool _nameError;
    /// <summary>
    /// Chooses whether EvaluationErrorText and EvaluationErrorHeader show the name error or the
    /// expression error.
    /// </summary>
    private bool _isMostRecentErrorName;
    private string _nameErrorMessage;

    // Variable settings
    private Tool _trueTool;
    private Tool _falseTool;

    private ValueType _type = ValueType.Length;
    /// <summary>
    /// Known values of variables, keyed by name, passed to the interpreter during evaluation.
    /// UpdateVariableCollections refills it.
    /// </summary>
    private readonly Dictionary<string, EvaluationResult> _evaluatedVars = new Dictionary<string, EvaluationResult>();

    /// <summary>
    /// Starts with an empty name and expression, the settings' length units and the template's own
    /// collections. UpdateVariable and UpdateVariableCollections later replace these.
    /// </summary>
    public VariableEditor( TemplateDefinition definition, TemplatesSettings settingsSource )
    {
      _name = "";
      _expression = "";
      _units = settingsSource.LengthUnits;
      SettingsSource = settingsSource;
      _basicData = definition.Template.BasicData;
      _variables = definition.Template.GlobalVariables;
      _combinedVars = VariableCollection.GetCombinedVariables( _basicData, _variables );

      // Any tool of the template's tool collection can be picked as the true or false tool of a
      // tool variable.
      AvailableTools =
        definition
          .ToolCollection
          .ToList()
          .AsReadOnly();
      TextEntityNames = GetTextEntityNames( definition );
    }
    public TemplatesSettings SettingsSource { get; }

    public ReadOnlyCollection<Tool> AvailableTools { get; }

    public ReadOnlyCollection<string> TextEntityNames { get; }

    public Tool TrueTool
    {
      get => _trueTool;
      set
      {
        // Picking the same tool again returns early, so the variable is not marked changed. When
        // no tool is set yet, the setter always goes on to Set.
        if ( _trueTool != null && _trueTool.Equals( value ) ) return;
        Set( () => TrueTool, ref _trueTool, value );
        _varChanged = true;
        // Notifies bindings of ApplyCommand, since CanApply needs both tools for a tool variable.
        RaisePropertyChanged( () => ApplyCommand );
      }
    }
    public Tool FalseTool
    {
      get => _falseTool;
      set
      {
        if ( _falseTool != null && _falseTool.Equals( value ) ) return;
        Set( () => FalseTool, ref _falseTool, value );
        _varChanged = true;
        RaisePropertyChanged( () => ApplyCommand );
      }
    }

    public ValueType SelectedType
    {
      get => _type;
      set
      {
        if ( _type.Equals( value ) ) return;
        Set( () => SelectedType, ref _type, value );
        // Refreshes every property derived from the type before evaluating again.
        RaiseVariableTypeChanged();
        // The type affects both the checks and the value conversion, so the expression is
        // evaluated again straight away.
        EvaluateExpression();
        _varChanged = true;
      }
    }

    private void RaiseVariableTypeChanged()
    {
      RaisePropertyChanged( () => IsLengthType );
      RaisePropertyChanged( () => IsAngleType );
      RaisePropertyChanged( () => IsTextType );
      RaisePropertyChanged( () => IsToolType );
      RaisePropertyChanged( () => VariableBodyLabel );
      RaisePropertyChanged( () => CanShowValue );
      RaisePropertyChanged( () => ApplyCommand );
    }

    /// <summary>
    /// Text and tool variables have no numeric value to display.
    /// </summary>
    public bool CanShowValue => _type != ValueType.Text && _type != ValueType.Tool;
    public bool IsAngleType => _type == ValueType.Angle;
    public bool IsLengthType => _type == ValueType.Length;
    public bool IsTextType => _type == ValueType.Text;
    public bool IsToolType => _type == ValueType.Tool;

    public string VariableBodyLabel
    {
      get
      {
        return _dataRequested == VariableTypeRequested.Basic ? Resources.Value : Resources.Expression;
      }
    }

    /// <summary>
    /// With Basic requested the list is Length, Angle, Text. With Any it is Length, Angle, Tool,
    /// Text. Any other request gives Length, Angle, Tool.
    /// </summary>
    public IEnumerable<ValueType> Types
    {
      get
      {
        yield return ValueType.Length;
        yield return ValueType.Angle;
        if ( _dataRequested != VariableTypeRequested.Basic ) yield return ValueType.Tool;
        if ( _dataRequested == VariableTypeRequested.Basic || _dataRequested == VariableTypeRequested.Any )
          yield return ValueType.Text;
      }
    }

    private LengthUnits _units;
    public LengthUnits Units
    {
      get => _units;
      set
      {
        if ( _units == value ) return;
        Set( () => Units, ref _units, value );
        _varChanged = true;
        // The value is computed in the selected units, so it is evaluated again.
        EvaluateExpression();
      }
    }

    /// <summary>
    /// A new converter is built on each read, so it always follows the current Units.
    /// </summary>
    private LengthConverter VariableUnitsConverter => new LengthConverter( Units );

    /// <summary>
    ///   Updates the current edits being made in the editor to a Variable object.
    /// </summary>
    public Variable Variable
    {
      get
      {
        // UpdateVariable does not set this flag, so a loaded variable needs one evaluation before
        // this getter works. Apply performs that evaluation first.
        if ( !_usesMeasuredLength.HasValue )
          throw new InvalidOperationException(
                                              "The variable's expression must be evaluated before creating a variable." );

        // A tool set is attached only to a tool variable with both tools chosen; in every other
        // case it is null.
        var toolSet = _type != ValueType.Tool || _trueTool == null || _falseTool == null
                        ? null
                        : new VariableToolSet( _trueTool.Id, _falseTool.Id );
        // With no known value, for example when a measured length is used, the overload without a
        // value is called.
        return _value.HasValue
                 ? new Variable( _name, _expression, _value.Value, toolSet, _type, Units, _usesMeasuredLength.Value )
                 : new Variable( _name, _expression, toolSet, _type, Units, _usesMeasuredLength.Value );
      }
    }

    public int SelectedFunctionIndex
    {
      get => _selectedFunctionIndex;
      set
      {
        Set( () => SelectedFunctionIndex, ref _selectedFunctionIndex, value );
        // AddToken runs on every set, even when the index is unchanged. The index must lie within
        // Constants.Functions, and the name is appended followed by empty parentheses.
        AddToken( $"{Constants.Functions[value]}()" );
      }
    }

    public int SelectedSymbolIndex
    {
      get => _selectedSymbolIndex;
      set
      {
        Set( () => SelectedSymbolIndex, ref _selectedSymbolIndex, value );
        // The index must lie within Constants.SymbolStrings.
        AddToken( Constants.SymbolStrings[value] );
      }
    }

    /// <summary>
    ///   A mathematical expression made up of variable names and operators.
    /// </summary>
    public string Expression
    {
      get => _expression;
      set
      {
        // Unchanged text neither marks the variable changed nor notifies. Editing does not
        // evaluate; evaluation waits for the commands, SelectedType, Units or Apply.
        if ( _expression.Equals( value ) ) return;
        _varChanged = true;
        Set( () => Expression, ref _expression, value );
      }
    }

    public string Name
    {
      get => _name;
      set
      {
        if ( _name.Equals( value ) ) return;
        // Empty names are not checked, so any earlier name error stays in place. A valid name
        // clears the name error, and an invalid one is reported by CheckName through SetError.
        if ( !string.IsNullOrEmpty( value ) ) if ( CheckName( value ) ) NameError = false;
        _varChanged = true;
        // The name is stored even when invalid; the name error then blocks CanApply.
        _name       = value;
        RaisePropertyChanged( () => Name );
      }
    }

    /// <summary>
    ///   The result of the entered expression.
    /// </summary>
    public string Value
    {
      get
      {
        var output = "";
        // Shows nothing while there is no value or the expression is in error, because _value may
        // still hold an older result.
        if ( _value.HasValue && !_expressionError )
          output = EngineUtilities.ConvertValue( _value.Value, _type, VariableUnitsConverter ).ToString( "F3" );
        return output;
      }
    }

    public bool ExpressionValid => !_expressionError;
    public bool NameValid => !_nameError;

    public bool EvaluationError => _expressionError || _nameError;

    private bool ExpressionError
    {
      set
      {
        _expressionError = value;
        RaisePropertyChanged( () => EvaluationError );
        RaisePropertyChanged( () => ExpressionValid );
        RaisePropertyChanged( () => Value );
        // When the expression error clears while a name error remains, the name error becomes the
        // one shown.
        if ( value || !_nameError ) return;
        _isMostRecentErrorName = true;
        RaisePropertyChanged( () => EvaluationErrorText );
        RaisePropertyChanged( () => EvaluationErrorHeader );
      }
    }

    private bool NameError
    {
      set
      {
        _nameError = value;
        RaisePropertyChanged( () => EvaluationError );
        RaisePropertyChanged( () => NameValid );
        // When the name error clears while an expression error remains, the expression error
        // becomes the one shown.
        if ( value || !_expressionError ) return;
        _isMostRecentErrorName = false;
        RaisePropertyChanged( () => EvaluationErrorText );
        RaisePropertyChanged( () => EvaluationErrorHeader );
      }
    }
    public string EvaluationErrorText => _isMostRecentErrorName ? _nameErrorMessage : _expressionErrorMessage;


    private string NameErrorMessage
    {
      set
      {
        _nameErrorMessage = value;
        RaisePropertyChanged( () => EvaluationErrorText );
      }
    }
    private string ExpressionErrorMessage
    {
      set
      {
        _expressionErrorMessage = value;
        RaisePropertyChanged( () => EvaluationErrorText );
      }
    }

    public string EvaluationErrorHeader => _isMostRecentErrorName
                                             ? Resources.InvalidVariableNameLabel
                                             : Resources.EvaluationErrorLabel;

    public ReadOnlyCollection<Variable> BasicData => _basicData.AsReadOnly();

    public ReadOnlyCollection<Variable> Variables => _variables.AsReadOnly();

    public RelayCommand ApplyCommand
    {
      get { return _applyCommand ?? ( _applyCommand = new RelayCommand( Apply, CanApply ) ); }
    }

    public RelayCommand ShowFunctionsDialogCommand
    {
      get { return _showFunctionsCommand ?? ( _showFunctionsCommand = new RelayCommand( ShowFunctionsDialog ) ); }
    }

    /// <summary>
    /// If the dialog returns true, the chosen function is appended as a call with empty
    /// parentheses.
    /// </summary>
    private void ShowFunctionsDialog()
    {
      if ( VariableFunctionDialog.Show( out var function ) ) AddToken( $"{function}()" );
    }

    private RelayCommand _handleSubmittedCommand;
    public RelayCommand HandleSubmittedCommand
    {
      // The submit command and the evaluate command run the same evaluation.
      get { return _handleSubmittedCommand ?? ( _handleSubmittedCommand = new RelayCommand( Evaluate ) ); }
    }

    public RelayCommand EvaluateExpressionCommand
    {
      get { return _evaluateExpressionCommand ?? ( _evaluateExpressionCommand = new RelayCommand( Evaluate ) ); }
    }

    private void Evaluate()
    {
      EvaluateExpression();
    }

    /// <summary>
    /// Evaluates the current fields with setValue true, so _value and the Value display may change.
    /// It then maps the outcome to an expression error message; Valid clears the expression error.
    /// The result is returned for Apply.
    /// </summary>
    private ExpressionValidityResult EvaluateExpression()
    {
      var result = TryEvaluateExpression( _name, _expression, _type, Units, _evaluatedVars, true,
                                          out var usesMeasuredLength, out _ );
      // Records whether a measured length is used, which is what the Variable getter needs before
      // it can build a variable.
      _usesMeasuredLength = usesMeasuredLength;
      switch ( result.Type )
      {
        case ExpressionValidityResultType.Valid:
          ExpressionError = false;
          break;
        case ExpressionValidityResultType.RecursiveReference:
          SetError( Resources.InvalidExpressionRecursiveReference, false );
          break;
        case ExpressionValidityResultType.CircularReference:
          SetError( Resources.InvalidExpressionCircularReference, false );
          break;
        case ExpressionValidityResultType.VariableAndFunctionReturnTypeMismatch:
          SetError( string.Format( Resources.InvalidExpressionFunctionReturnMismatch, result.Args ), false );
          break;
        case ExpressionValidityResultType.VariableTypeMismatch:
          SetError( string.Format( Resources.InvalidExpressionVariableTypeMismatch, result.Args ), false );
          break;
        case ExpressionValidityResultType.FunctionReturnAndArgumentTypeMismatch:
          SetError( string.Format( Resources.InvalidExpressionFunctionMismatch, result.Args ), false );
          break;
        case ExpressionValidityResultType.FunctionArgumentAndVariableTypeMismatch:
          SetError( string.Format( Resources.InvalidExpressionVariableFunctionArgumentMismatch, result.Args ), false );
          break;
        case ExpressionValidityResultType.VariableNotFound:
          SetError( string.Format( Resources.InvalidExpressionVarNotFound, result.Args ), false );
          break;
        case ExpressionValidityResultType.TextVariableFound:
          SetError( string.Format( Resources.InvalidExpressionNoTextVarsAllowed, result.Args ), false );
          break;
        // An empty expression gets the same message as a syntax error.
        case ExpressionValidityResultType.Empty:
        case ExpressionValidityResultType.SyntaxError:
          SetError( Resources.InvalidExpressionEvaluationError, false );
          break;
        case ExpressionValidityResultType.NotFiniteResult:
          SetError( Resources.InvalidExpressionNonFiniteResult, false );
          break;
        case ExpressionValidityResultType.FunctionArgumentInvalidCast:
          SetError( string.Format( Resources.InvalidExpressionFunctionCast, result.Args ), false );
          break;
        case ExpressionValidityResultType.VariableInvalidCast:
          SetError( string.Format( Resources.InvalidExpressionVariableCast, result.Args ), false );
          break;
        default:
          // Any result type not listed above throws instead of being shown to the user.
          throw new InvalidOperationException( "Cannot process unknown expression evaluation result type." );
      }

      return result;
    }

    /// <summary>
    ///   Attempts to evaluate the provided parameters, formats the resulting errors, and sets the associated UI constructs to
    ///   represent the results
    /// </summary>
    /// <param name="setValue">
    ///   Indicates whether or not the relevant variables for setting the numerical value are to be changed. This
    ///   should be used when the notify of change (specifically of the 'Value') is not warranted.
    /// </param>
    private ExpressionValidityResult TryEvaluateExpression( string name, string expression, ValueType type,
                                                            LengthUnits units, Dictionary<string, EvaluationResult>
                                                              evaluatedVars, bool setValue,
                                                            out bool usesMeasuredLength, out double? evaluatedValue )
    {
      // Text variables are never parsed or evaluated. They count as valid and leave _value
      // untouched.
      evaluatedValue    = null;
      usesMeasuredLength = false;
      if ( type == ValueType.Text )
        return new ExpressionValidityResult( ExpressionValidityResultType.Valid );
      try
      {
        var result = FormulaInterpreter.CheckExpressionValidity( expression, name, type, _combinedVars,
                                                                 out usesMeasuredLength );
        // An expression that uses a measured length gets no value here, and any stored value is
        // cleared.
        if ( usesMeasuredLength )
        {
          if ( setValue ) _value = null;
        }
        else if ( result.Type == ExpressionValidityResultType.Valid )
        {
          // The interpreter receives an empty name and the given cache of known values. Apply
          // passes its own cache here, holding the edited variable's new value and the results of
          // earlier dependents.
          evaluatedValue = FormulaInterpreter.Evaluate( string.Empty, expression, units, type, _combinedVars,
                                                        evaluatedVars )
                                            .Value;
          if ( setValue ) _value = evaluatedValue;
        }

        // When setValue is false the view is not notified, so checking other variables does not
        // disturb the display.
        if ( setValue ) RaisePropertyChanged( () => Value );
        return result;
      } catch ( NotFiniteNumberException )
      {
        return new ExpressionValidityResult( ExpressionValidityResultType.NotFiniteResult );
      } catch
      {
        return new ExpressionValidityResult( ExpressionValidityResultType.SyntaxError );
      }
    }
    /// <summary>
    /// Marks which error is most recent before the flag setters run; the setters change that marker
    /// only when an error is cleared.
    /// </summary>
    private void SetError( string error, bool isName )
    {
      _isMostRecentErrorName = isName;
      if ( isName )
      {
        NameError        = true;
        NameErrorMessage = error;
      }
      else
      {
        ExpressionError        = true;
        ExpressionErrorMessage = error;
      }
      RaisePropertyChanged( () => EvaluationErrorHeader );
    }
    private void AddToken( string token )
    {
      // An empty expression simply becomes the token.
      if ( _expression.Length == 0 )
      {
        Expression = token;
        return;
      }

      // Tokens are separated by one space unless the expression already ends in one, so both "a"
      // and "a " followed by "b()" give "a b()". Going through Expression marks the variable
      // changed and notifies the view.
      Expression = _expression.Last() == ' ' ? _expression + token : $"{_expression} {token}";
    }

    /// <summary>
    ///   Indicates whether or not the user can attempt to apply the current configuration into a valid Variable.
    /// </summary>
    /// <returns>True if the configuration can be made into a variable, false if it should not attempt.</returns>
    private bool CanApply()
    {
      // A tool variable cannot be applied until both tools are chosen.
      if ( _type == ValueType.Tool )
        if ( _trueTool == null || _falseTool == null )
          return false;

      return !string.IsNullOrWhiteSpace( _expression ) && !string.IsNullOrWhiteSpace( _name ) && !EvaluationError;
    }

    /// <summary>
    ///   Checks if the provided variable name is usable.
    /// </summary>
    /// <returns>True if the variable name is followed.</returns>
    private bool CheckName( string name )
    {
      // The loaded variable keeping its own name is accepted without checking it against the
      // collections.
      if ( !string.IsNullOrWhiteSpace( _originalName ) && _originalName == name ) return true;
      var result = EngineUtilities.CheckVariableName( name, _combinedVars );
      // The message is computed even for a valid name; it is only used when the name is invalid.
      var error  = GetVariableNameError( name, result, out var valid );
      if ( valid ) return true;
      SetError( error, true );
      return false;
    }

    /// <summary>
    /// Static, so the same messages can be produced for any name and validity result. valid is true
    /// only for Valid, which yields an empty message.
    /// </summary>
    public static string GetVariableNameError( string name, VariableNameValidityResult result, out bool valid )
    {
      valid = false;
      switch ( result )
      {
        case VariableNameValidityResult.Valid:
          valid = true;
          return string.Empty;
        case VariableNameValidityResult.NumericFirstChar:
          return Resources.InvalidNameNumericFirstChar;
        case VariableNameValidityResult.InvalidCharacter:
          return Resources.InvalidNameInvalidChar;
        case VariableNameValidityResult.ReservedWord:
          return string.Format( Resources.InvalidNameWordTaken, name );
        case VariableNameValidityResult.NameExists:
          return string.Format( Resources.InvalidNameAlreadyUsed, name );
        case VariableNameValidityResult.Empty:
          return Resources.InvalidNameEmpty;
        default:
          // Throws for a result value this switch does not handle.
          throw new ArgumentOutOfRangeException();
      }
    }

    /// <summary>
    ///   Applies the current settings to a Variable and passes it along in a call to the 'AcceptRequest'.
    /// </summary>
    private void Apply()
    {
      // Repeats the command's own condition, since Apply can be reached when it no longer holds.
      if ( !CanApply() ) return;
      // Evaluation runs first because the Variable getter needs _usesMeasuredLength, and it also
      // refreshes _value. The name is checked only when the expression is valid.
      if ( EvaluateExpression().Type != ExpressionValidityResultType.Valid || !CheckName( _name ) )
      {
        UniformMessageBox.ShowError( ApplicationContainer.TemplatesWindow, Resources.InvalidVariableDataText );
        return;
      }

      // When the caller asked for basic data, the expression must pass the engine's basic test for
      // the chosen type.
      if ( _dataRequested == VariableTypeRequested.Basic && !Variable.IsBasic( _expression, _type ) )
      {
        UniformMessageBox.ShowError( ApplicationContainer.TemplatesWindow,
                                     Resources.InvalidExpressionNotBasicDataText );
        return;
      }
      // Nothing is raised for an unedited variable unless CheckVariableChanged is false.
      if ( CheckVariableChanged && !_varChanged ) return;
      var vari = Variable;
      // Dependents are checked only when something changed and the new variable has a computable
      // value. With a measured length there is no number to pass on.
      if ( _varChanged && vari.CanEvaluateValue )
      {
        // Check if changes so far are valid
        var varsToVerify = EngineUtilities.GetAffectedVariables( vari, _variables, new List<Variable>() );
        varsToVerify.Remove( vari );
        // Seeds the edited variable's new value under its name, so dependents are evaluated
        // against it rather than the stored value.
        var evaluatedVars = new Dictionary<string, EvaluationResult>
                            {
                              [_name] = new EvaluationResult( vari.NativeValue, vari.Type, vari.Units )
                            };
        foreach ( var vars in varsToVerify )
        {
          // setValue is false, so checking dependents leaves the editor's own value and display
          // untouched. The first dependent that fails aborts Apply with its name in the message.
          var result = TryEvaluateExpression( vars.Name, vars.Expression, vars.Type, vars.Units, evaluatedVars, false,
                                              out _, out var evaluation );
          if ( result.Type != ExpressionValidityResultType.Valid )
          {
            UniformMessageBox.ShowError( ApplicationContainer.TemplatesWindow,
                                         string.Format( Resources
                                                          .InvalidExpressionAffectedVariableNotValid,
                                                        vars.Name ) );
            return;
          }
          // Each computed result is added so that later entries in the list see the new value. A
          // dependent without a value, such as one using a measured length, adds nothing.
          if ( !evaluation.HasValue ) continue;
          evaluatedVars[vars.Name] = new EvaluationResult( evaluation.Value, vars.Type, vars.Units );
        }
      }
      // The accept event is raised before the changed flag and the requested kind are reset.
      OnAcceptRequested();
      _varChanged    = false;
      _dataRequested = VariableTypeRequested.None;
    }

    /// <summary>
    ///   Event raised to indicate that the current configuration can be made into a Variable and the Variable can be accepted
    /// </summary>
    public event EventHandler<Variable> AcceptRequested;
    private void OnAcceptRequested()
    {
      // Listeners receive a newly built Variable from the current fields.
      AcceptRequested?.Invoke( this, Variable );
    }

    /// <summary>
    ///   Requests the UI update to display the provided variable data.
    /// </summary>
    public void UpdateVariable( Variable var, VariableTypeRequested dataRequested )
    {
      // Fields are assigned directly rather than through the setters, so loading neither marks the
      // variable changed nor triggers evaluation.
      _dataRequested = dataRequested;
      _originalName  = var.Name;
      _name          = var.Name;
      _type          = var.Type;
      _expression    = var.Expression;
      _units         = var.Units;

      if ( var.HasToolSet )
      {
        // First throws if a tool id stored in the variable is not among AvailableTools.
        _trueTool  = AvailableTools.First( t => t.Id == var.ToolSet.TrueTool );
        _falseTool = AvailableTools.First( t => t.Id == var.ToolSet.FalseTool );
      }

      _value = var.HasValue ? var.NativeValue : ( double? ) null;

      // The expression error is cleared through its setter so bound views update, while the name
      // error flag is cleared directly.
      ExpressionError    = false;
      _nameError         = false;
      _nameErrorMessage  = "";
      _expressionErrorMessage = "";
      _varChanged        = false;

      RaisePropertyChanged();
    }

    /// <summary>
    ///   Updates the internal variable collection reference to the new object
    /// </summary>
    public void UpdateVariableCollections( VariableCollection vars, VariableCollection basicData )
    {
      _basicData = basicData;
      _variables = vars;
      _combinedVars = VariableCollection.GetCombinedVariables( _basicData, _variables );
      // The cache is rebuilt from scratch. Dictionary.Add throws if a name with a value occurs
      // twice, for example once in each collection.
      _evaluatedVars.Clear();
      foreach ( var evars in _variables )
      {
        if ( evars.HasValue ) _evaluatedVars.Add( evars.Name, new EvaluationResult( evars.NativeValue, evars.Type, evars.Units ) );
      }
      foreach ( var evars in _basicData )
      {
        if ( evars.HasValue ) _evaluatedVars.Add( evars.Name, new EvaluationResult( evars.NativeValue, evars.Type, evars.Units ) );
      }

      // Lets the view refresh its lists of basic data and variables.
      RaisePropertyChanged( () => BasicData );
      RaisePropertyChanged( () => Variables );
    }

    /// <summary>
    ///   Builds a list of the unique text entities in the template
    /// </summary>
    private ReadOnlyCollection<string> GetTextEntityNames( TemplateDefinition definition )
    {
      // Flattens the modifiable text entities of every pattern and drops those whose text names a
      // variable. The remaining texts are kept once each, in first-seen order.
      return definition.Template.TemplatePatterns.SelectMany( p => p.ModifiableTextEntities )
                       .Where( e => !EngineUtilities.TryGetVariableNameFromTextEntity( e.Text, out _ ) )
                       .Select( e => e.Text ).Distinct().ToList().AsReadOnly();
    }
  }
}
