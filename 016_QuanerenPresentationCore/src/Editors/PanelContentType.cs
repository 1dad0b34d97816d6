/*
 * Three distinct object instances used as keys for panel content kinds, compared by reference.
 */
using System.Diagnostics.CodeAnalysis;

namespace Quaneren.Presentation.Core.Editors
{
  public static class PanelContentType
  {
    public static readonly object Properties = new object();
    public static readonly object Search = new object();
    public static readonly object BackgroundPhoto = new object();
  }
}
