// Stand-in for Microsoft.Expression.Interactions (Blend SDK), which no registry serves: maps the
// "interactions" XAML namespace the views use (ei:) to the stand-in types.
using System.Windows.Markup;

[assembly: XmlnsPrefix("http://schemas.microsoft.com/expression/2010/interactions", "ei")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/interactions", "Microsoft.Expression.Interactivity.Core")]
