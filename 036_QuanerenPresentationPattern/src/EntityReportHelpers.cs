/*
 * Builds multi-line report text that identifies entities by their upper-cased persistent id,
 * either one line per entity or two lines per old/new pair, and joins arbitrary strings one per
 * line. Each method trims newline characters from both ends of the result, so empty input gives
 * just the header or an empty string.
 */
using Quaneren.Core.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Quaneren.Presentation.Pattern
{
  public static class EntityReportHelpers
  {
    public static string BuildEntityIdentificationList(
      string header,
      IEnumerable<Entity> entities)
    {
      StringBuilder stringBuilder = new StringBuilder();
      foreach (Entity entity in entities)
        stringBuilder.AppendLine("PID: " + entity.PersistentId.ToString().ToUpper());
      // With the header "Deleted" and two entities, the result is the header followed by two "PID:
      // ..." lines; the final line break is trimmed. With no entities, it is just "Deleted".
      return string.Format("{0}\n{1}", (object) header, (object) stringBuilder).Trim('\n', '\r');
    }

    public static string BuildEntityIdentificationList(
      string header,
      IEnumerable<Entity> oldEntities,
      IEnumerable<Entity> newEntities,
      Func<Entity, string> oldEntityFunc = null,
      Func<Entity, string> newEntityFunc = null)
    {
      StringBuilder stringBuilder = new StringBuilder();
      // Zip pairs old and new entities by position and stops at the shorter sequence, so extra
      // entities in the longer one are not reported.
      foreach (var pair in oldEntities.Zip(newEntities, (p1, p2) => new
      {
        OldEntity = p1,
        NewEntity = p2
      }))
      {
        // A missing formatter, or one that returns null, writes "No data.".
        string oldData = oldEntityFunc?.Invoke(pair.OldEntity) ?? "No data.";
        stringBuilder.AppendLine("Old: " + pair.OldEntity.PersistentId.ToString().ToUpper() + ", " + oldData);
        string newData = newEntityFunc?.Invoke(pair.NewEntity) ?? "No data.";
        stringBuilder.AppendLine("New: " + pair.NewEntity.PersistentId.ToString().ToUpper() + ", " + newData);
      }
      return string.Format("{0}\n{1}", (object) header, (object) stringBuilder).Trim('\n', '\r');
    }

    public static string BuildLineSeparatedAggregate(params string[] items)
    {
      StringBuilder stringBuilder = new StringBuilder();
      foreach (string item in items)
      {
        stringBuilder.AppendLine(item);
      }
      // Only newlines at the ends are trimmed, so empty items in the middle remain as blank lines.
      return stringBuilder.ToString().Trim('\n', '\r');
    }
  }
}
