/*
 * View model for a modal picker that lists formula functions, filters them by a search query and
 * returns the chosen function's engine name. Show builds the dialog and window, blocks on
 * ShowDialog, then reads the static selected function. Because that selection is static, it is
 * shared by all instances and holds whatever the latest instance set. Search lowercases the query,
 * refreshes Functions and selects the first match.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Threading;
using GalaSoft.MvvmLight.CommandWpf;
using Quaneren.Core;
using Plugin.Templates.UI.Composition;
using Plugin.Templates.UI.Properties;

namespace Plugin.Templates.UI.Tools.Variables.Functions;

public class VariableFunctionDialog : ObservableObject
{
    /// <summary>
    /// Static so Show can read it after the window closes; each new dialog resets it to the first
    /// function.
    /// </summary>
    private static Function? _selectedFunction;
    private string _query = "";
    private RelayCommand<string>? _searchCommand;

    /// <summary>
    /// GetFunctions is an iterator, so each enumeration of Functions builds fresh Function
    /// instances.
    /// </summary>
    private readonly IEnumerable<Function> _functions;

    public VariableFunctionDialog()
    {
        _functions = GetFunctions();
        // Preselects the first entry so Show has a result even if the user never changes the
        // selection.
        _selectedFunction = Functions.First();

    }

    public IEnumerable<Function> Functions
    {
        get
        {

            if (!string.IsNullOrWhiteSpace(_query))
            {
                // Matches the query as a substring of either name, lowercased; e.g. "cos" matches
                // cos, acos, cosh and cosd among others.
                return _functions.Where(f => f.Name.ToLower().Contains(_query) || f.FunctionName.ToLower().Contains(_query));
            }

            return _functions;
        }
    }

    public Function? SelectedFunction
    {
        get => _selectedFunction;
        set
        {
            // Null is ignored, so clearing the list selection keeps the previous choice, and a
            // search with no matches leaves the last selection in place.
            if (value is null) return;

            Set(() => SelectedFunction, ref _selectedFunction, value);

        }
    }

    public RelayCommand<string> SearchCommand => _searchCommand ??= new RelayCommand<string>(Search);

    private void Search(string? query)
    {
        // Null or empty text clears the filter; whitespace-only text is stored, but Functions
        // treats it as no filter.
        _query = string.IsNullOrEmpty(query) ? "" : query.ToLower();

        // Raised before reselecting, so the list holds the filtered items when the first one is
        // chosen.
        RaisePropertyChanged(() => Functions);

        SelectedFunction = Functions.FirstOrDefault();

    }

    public static bool Show(out string? functionToInsert)
    {
        var dialog = new VariableFunctionDialog();

        var window = new VariableFunctionWindow
        {
            Owner = ApplicationContainer.TemplatesWindow,
            DataContext = dialog
        };

        // A null dialog result counts as cancelled.
        var success = window.ShowDialog() ?? false;
        // Yields the engine name such as "sind", not the display name, and null when cancelled.
        functionToInsert = success && _selectedFunction is not null ? _selectedFunction.FunctionName : null;

        return success;
    }

    [SuppressMessage("ReSharper", "StringLiteralTypo")]
    private static IEnumerable<Function> GetFunctions()
    {
        // Degree variants reuse the plain display name plus a degrees suffix and differ in their
        // descriptions.
        yield return new Function("abs", Resources.AbsName, Resources.AbsDescription);
        yield return new Function("acos", Resources.AcosName, Resources.AcosDescription);
        yield return new Function("acosd", Resources.AcosName, Resources.AcosDDescription, true);
        yield return new Function("arad", Resources.AradName, Resources.AradDescription);
        yield return new Function("asin", Resources.AsinName, Resources.AsinDescription);
        yield return new Function("asind", Resources.AsinName, Resources.AsinDDescription, true);
        yield return new Function("atan", Resources.AtanName, Resources.AtanDescription);
        yield return new Function("atand", Resources.AtanName, Resources.AtanDDescription, true);
        yield return new Function("cos", Resources.CosName, Resources.CosDescription);
        yield return new Function("cosh", Resources.CoshName, Resources.CoshDescription);
        yield return new Function("cosd", Resources.CosName, Resources.CosDDescription, true);
        yield return new Function("coshd", Resources.CoshName, Resources.CoshDDescription, true);
        yield return new Function("cot", Resources.CotName, Resources.CotDescription);
        yield return new Function("cotd", Resources.CotName, Resources.CotDDescription, true);
        yield return new Function("crad", Resources.CradName, Resources.CradDescription);
        yield return new Function("csc", Resources.CscName, Resources.CscDescription);
        yield return new Function("cscd", Resources.CscName, Resources.CscDDescription, true);
        yield return new Function("fact", Resources.FactName, Resources.FactDescription);
        yield return new Function("iang", Resources.IangName, Resources.IangDescription);
        yield return new Function("iangd", Resources.IangName, Resources.IangDDescription, true);
        yield return new Function("ln", Resources.LnName, Resources.LnDescription);
        yield return new Function("log", Resources.LogName, Resources.LogDescription);
        yield return new Function("sec", Resources.SecName, Resources.SecDescription);
        yield return new Function("secd", Resources.SecName, Resources.SecDDescription, true);
        yield return new Function("sin", Resources.SinName, Resources.SinDescription);
        yield return new Function("sinh", Resources.SinhName, Resources.SinhDescription);
        yield return new Function("sind", Resources.SinName, Resources.SinDDescription, true);
        yield return new Function("sinhd", Resources.SinhName, Resources.SinhDDescription, true);
        yield return new Function("sqr", Resources.SqrName, Resources.SqrDescription);
        yield return new Function("sqrt", Resources.SqrtName, Resources.SqrtDescription);
        yield return new Function("tan", Resources.TanName, Resources.TanDescription);
        yield return new Function("tanh", Resources.TanhName, Resources.TanhDescription);
        yield return new Function("tand", Resources.TanName, Resources.TanDDescription, true);
        yield return new Function("tanhd", Resources.TanhName, Resources.TanhDDescription, true);
    }
}
