/*
 * Code-behind for the unlock window: it only loads its XAML, and UnlockDialog.Show supplies the
 * DataContext and owner.
 */
using System.Diagnostics.CodeAnalysis;

using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Controls;
using Quaneren.Presentation.Core.MarkupExtensions;
using Quaneren.Security;

namespace Quaneren.Common.UI.Security
{
   [SuppressMessage("ReSharper", "UsePatternMatching")]
   public partial class UnlockWindow : UniformWindow
   {
      public UnlockWindow()
      {
         InitializeComponent();
      }
   }
}
