/*
 * Explorer entry for a single line entity. It shows the line's length as its details and builds an
 * error text from the same 0.0195 threshold that ConsolidatedLineGeometry.IsDistanceTooSmall uses.
 */
using System.Reflection;

using Quaneren.Core.Entities;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Converters;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Properties;

namespace Quaneren.Presentation.Pattern.Elements.Line
{
  [Obfuscation(Exclude = true)]
  public class LineExplorerItem : ElementExplorerBaseItem
  {
    readonly LineEntity _entity;

    public LineExplorerItem(IPatternEditor editor, EntityVisual visual)
      : base(editor, visual)
    {
      _entity = (LineEntity)visual.Entity;
    }

    public override string ImageName { get { return "Line"; } }

    public override string Name { get { return Resources.Line; } }

    public override string Details { get { return GetFormattedLengthValue(_entity.Geometry.Length) + " " + Resources.Length; } }

    public override string ErrorMessage
    {
      // The threshold is converted from native units and followed by the current units label taken
      // from the editor's settings source.
      get { return string.Format(Pattern.Properties.Resources.InvalidLineErrorMessage, LengthUnitsConverter.FromNative(0.0195), Editor.EditingSource.SettingsSource.LengthUnitsLabel); }
    }
  }
}
