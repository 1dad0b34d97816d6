/*
 * Runs the material library server: callers enqueue MaterialLibraryAction objects through
 * QueueAction, and one long-running task started by Start dequeues them in arrival order, checks
 * the caller's security rights, and routes each one through ProcessAction to a handler that reads
 * or changes the library held by _libraryArchiveManager. Handlers run on that worker thread. Most
 * of them pass their results to the UI Dispatcher with BeginInvoke, either as client API calls or
 * as raised events. Each change to the library increments _libraryChangeCount, which HasChanges
 * reports. The save, open, move, backup and restore paths write the archive, reset that count, and
 * replace _libraryArchiveManager with a fresh instance loaded from the resulting file.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Nesting.Materials.Patterns;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.Core.Nesting.MaterialLibrary.Actions;
using Quaneren.Core.Nesting.MaterialLibrary.Data;
using Quaneren.MaterialLibrary.Server.Actions;
using Quaneren.MaterialLibrary.Server.Data;
using Quaneren.MaterialLibrary.Server.Events;
using Quaneren.MaterialLibrary.Server.Importing;
using Quaneren.Presentation.Core;

namespace Quaneren.MaterialLibrary.Server
{
  public partial class MaterialLibraryManager
  {
    #region Constructors
    // ========================================================================
    public MaterialLibraryManager(Dispatcher dispatcher, ISecurityRightsProvider rightsProvider, ServerOperationEventLog operationEventLog)
    {
      // The dispatcher is the only constructor argument rejected when null. Every Dispatch helper
      // and every synchronous _dispatcher.Invoke below depends on it. The rights provider and the
      // event log are stored without a check.
      _dispatcher = dispatcher ?? throw new ArgumentNullException("dispatcher");
      _rightsProvider = rightsProvider;
      _operationEventLog = operationEventLog;
      // Nothing is loaded here. The archive manager stays empty until LoadArchive or one of the
      // library-file actions calls Load or Reset on it.
      _libraryArchiveManager = new MaterialLibraryArchiveManager();
      // Scratch buffer of four bytes per pixel at the largest thumbnail size, reused by every
      // GetTextureStripImageBytes call. For example, a 200×100 limit would give 80,000 bytes.
      // Those calls come from action handlers on the single worker task, so the buffer is used by
      // one crop at a time.
      _textureStripImageByteBuffer = new byte[MaterialLibraryArchiveManager.MaximumThumbnailWidth * MaterialLibraryArchiveManager.MaximumThumbnailHeight * 4];
    }

    #endregion
    #region Methods
    // ========================================================================
    public void Cleanup()
    {
      // Pending edits are written only when HasChanges is true. Resetting the counter afterwards
      // stops a later Cleanup call from saving the same changes again.
      if (HasChanges)
      {
        _libraryArchiveManager.Save();
        _libraryChangeCount = 0;
      }

      // Runs whether or not a save happened, so the archive manager is always released at
      // shutdown.
      _libraryArchiveManager.Cleanup();
    }

    public void LoadArchive(ServerOperationEventLog eventLog)
    {
      // The configured file is checked as a zip before Load is attempted. When the check fails,
      // the error is logged, the archive is Reset at that same location, and Load is never called.
      if (!FileUtilities.TryValidateStandardZip(AppSettings.Default.LibraryLocation, out int _))
      {
        eventLog.Add($"{Properties.Resources.FailedLoadingLibraryFile} {Properties.Resources.LibraryFileCorrupted}", AppSettings.Default.LibraryLocation, ServerOperationEventIcon.Error);
        _libraryArchiveManager.Reset(AppSettings.Default.LibraryLocation);
        return;
      }

      // The load status decides the log entry. Only the Exception status goes on to change
      // settings or retry.
      var result = _libraryArchiveManager.Load(AppSettings.Default.LibraryLocation);
      switch (result.Status)
      {
        case MaterialLibraryArchiveLoadStatus.Success:
          eventLog.Add(Properties.Resources.SuccessfullyLoadedLibraryFile, result.Location);
          break;

        case MaterialLibraryArchiveLoadStatus.FileCorrupted:
          eventLog.Add($"{Properties.Resources.FailedLoadingLibraryFile} {Properties.Resources.LibraryFileCorrupted}", result.Location, ServerOperationEventIcon.Error);
          break;

        case MaterialLibraryArchiveLoadStatus.FileMissing:
          eventLog.Add($"{Properties.Resources.FailedLoadingLibraryFile} {Properties.Resources.LibraryFileMissing}", result.Location, ServerOperationEventIcon.Error);
          break;


        case MaterialLibraryArchiveLoadStatus.Exception:
          // On an exception the configured location is switched back to
          // AppSettings.LibraryLocationDefault and loading is tried once more. Only a second
          // Exception status ends the application, with exit code -1. Any other status from the
          // retry is accepted without a log entry.
          eventLog.Add(string.Format($"{Properties.Resources.FailedLoadingLibraryFile} {Properties.Resources.ExceptionMessageReads}", result.Exception.Message), null, ServerOperationEventIcon.Warning);
          AppSettings.Default.LibraryLocation = AppSettings.LibraryLocationDefault;
          var temporaryResult = _libraryArchiveManager.Load(AppSettings.Default.LibraryLocation);
          if (temporaryResult.Status == MaterialLibraryArchiveLoadStatus.Exception)
          {
            MessageBox.Show(Properties.Resources.FailedLoadingOrCreatingLibraryFile + temporaryResult.Location + Properties.Resources.PleaseContactDevelopers);
            Application.Current.Shutdown(-1);
          }

          break;

        default:
          // A status value not listed above is treated as a programming error and throws.
          throw new ArgumentOutOfRangeException();
      }
    }

    // ========================================================================
    public MaterialGroup LibraryRoot
    {
      // Returns null when no library is loaded, because of the null-conditional access.
      get { return _libraryArchiveManager.Library?.Root; }
    }

    /// <summary>
    /// All four Dispatch overloads queue work asynchronously at UpdatePriority and return at once.
    /// The worker thread never waits for the UI thread through these helpers. It waits only where
    /// _dispatcher.Invoke is used.
    /// </summary>
    private void Dispatch(Action action)
    {
      _dispatcher?.BeginInvoke(action, UpdatePriority);
    }

    private void Dispatch<T>(Action<T> action, T arg)
    {
      _dispatcher?.BeginInvoke(action, UpdatePriority, arg);
    }

    /// <summary>
    /// The handler delegate is captured when the call is made. Subscribers added after the call,
    /// but before the dispatcher runs it, are not notified. When nobody is subscribed at call time,
    /// nothing is queued.
    /// </summary>
    private void Dispatch(EventHandler handler)
    {
      if (handler != null)
      {
        _dispatcher?.BeginInvoke(handler, UpdatePriority, this, EventArgs.Empty);
      }
    }

    private void Dispatch<T>(EventHandler<T> handler, T e)
    {
      if (handler != null)
      {
        _dispatcher?.BeginInvoke(handler, UpdatePriority, this, e);
      }
    }

    // ========================================================================
    private void SendRootMaterialGroup(
      SendRootMaterialGroupAction action)
    {
      // The DeepClone call runs here on the worker thread before dispatch. The client callback
      // receives the result built at this moment, not whatever Root holds when the dispatcher gets
      // to it.
      Dispatch(action.ClientApi.ReadRootMaterialGroup,
        _libraryArchiveManager.Library.Root.DeepClone());
    }

    // ========================================================================
    private void SendRootMaterialGroupAndDefaultMaterialTemplates(
      SendRootMaterialGroupAndDefaultMaterialTemplatesAction action)
    {
      // The clone is built once up front, and all three reply branches below send the same object.
      MaterialGroup rootClone = _libraryArchiveManager.Library.Root.DeepClone();

      // Blocks the worker until the UI thread returns this client's default group from
      // AppSettings. The settings are only read on the dispatcher thread.
      DefaultMaterialGroup defaultMaterialGroup = _dispatcher.Invoke(() => AppSettings.Default.GetDefaultMaterialGroup(action.Pipe.ClientServerInformation));

      // The default group is chosen in this order: the client's configured default, if that path
      // still resolves in the library; otherwise the first group with materials, found depth-first
      // by GetFirstGroupWithMaterials; otherwise an empty path with an empty list.
      if (defaultMaterialGroup != null)
      {
        // The stored path carries a leading "Root\", which GetGroupFromPath does not expect. It is
        // stripped first, so "Root\Fabrics" is looked up as "Fabrics".
        MaterialGroup defaultGroup = _libraryArchiveManager.Library.Root.GetGroupFromPath(
          RemoveRootFromGroupPath(defaultMaterialGroup.GroupPath));

        if (defaultGroup != null)
        {
          Dispatch(() =>
          {
            action.ClientApi.ReadRootMaterialGroupAndDefaultMaterialTemplates(
              rootClone,
              defaultMaterialGroup.GroupPath,
              defaultGroup.Materials);
          });

          return;
        }
      }

      MaterialGroup groupWithMaterials = GetFirstGroupWithMaterials(_libraryArchiveManager.Library.Root);

      if (groupWithMaterials != null)
      {
        Dispatch(() =>
        {
          action.ClientApi.ReadRootMaterialGroupAndDefaultMaterialTemplates(
            rootClone,
            GetGroupPath(groupWithMaterials),
            groupWithMaterials.Materials);
        });

        return;
      }

      Dispatch(() =>
      {
        action.ClientApi.ReadRootMaterialGroupAndDefaultMaterialTemplates(
          rootClone,
          "",
          new List<MaterialTemplate>());
      });
    }

    // ========================================================================
    private static void BuildMaterialGroupData(MaterialGroup parent, StringBuilder builder, int level = 0)
    {
      // Writes one line per group as "level<tab>name" in depth-first pre-order. The parent itself
      // is not written, and its direct children get level 0. For Root with A (which contains B)
      // and C, the output is "0\tA", "1\tB", "0\tC", each ended by AppendLine.
      foreach (MaterialGroup group in parent.Groups)
      {
        builder.Append(level);
        builder.Append(ColumnSeparator);
        builder.Append(group.Name);
        builder.AppendLine();

        // Recursing only when child groups exist avoids a call that would write nothing.
        if (group.Groups.Any())
        {
          BuildMaterialGroupData(group, builder, level + 1);
        }
      }
    }

    // ========================================================================
    private void SendMaterialGroups(SendMaterialGroupsAction action)
    {
      var builder = new StringBuilder();

      // The tree text is built on the worker before the UI-thread settings lookup. The dispatched
      // lambda below captures the builder, not a copy.
      BuildMaterialGroupData(_libraryArchiveManager.Library.Root, builder);

      var defaultMaterialGroup = _dispatcher.Invoke(() => AppSettings.Default.GetDefaultMaterialGroup(action.Pipe.ClientServerInformation));

      string defaultGroupPath;

      // A configured default path is sent as stored, without checking that it still exists.
      // Without one, the first top-level group's path is used.
      if (defaultMaterialGroup != null)
      {
        defaultGroupPath = defaultMaterialGroup.GroupPath;
      }
      else
      {
        var group = _libraryArchiveManager.Library.Root.Groups.FirstOrDefault();

        if (group == null)
        {
          // An empty library sends nothing at all, so the client receives neither the group list
          // nor a default.
          return;
        }

        defaultGroupPath = GetGroupPath(group);
      }

      // Both reads share one dispatched callback, so the client always receives the group list
      // before the default path.
      Dispatch(() =>
      {
        action.ClientApi.ReadMaterialGroups(builder.ToString());
        action.ClientApi.ReadDefaultMaterialGroup(defaultGroupPath);
      });
    }

    // ========================================================================
    public static string GetGroupPath(MaterialGroup group)
    {
      // Seeds the Aggregate with "Root" and appends each name from group.Path after a backslash. A
      // Path of Fabrics then Cotton gives "Root\Fabrics\Cotton", and an empty Path gives "Root".
      return group.Path.Select(g => g.Name).Aggregate("Root", (n1, n2) => n1 + "\\" + n2);
    }

    public static string RemoveRootFromGroupPath(string groupPath)
    {
      // Only a leading "Root\" is removed. "Root" on its own, "root\A" and relative paths come
      // back unchanged. A null argument throws, because StartsWith is called on it.
      if (!groupPath.StartsWith("Root\\"))
      {
        return groupPath;
      }

      var index = groupPath.IndexOf('\\');

      if (index != -1)
      {
        // The first backslash follows "Root". For "Root\A\B" the index is 4, so Substring(5, 3)
        // returns "A\B".
        return groupPath.Substring(index + 1, groupPath.Length - index - 1);
      }

      return groupPath;
    }

    public static MaterialGroup GetMaterialGroup(MaterialGroup root, string path)
    {
      // Maps "Root", "Root\" and blank paths to the root group itself. Any other path has its
      // prefix stripped and is resolved by GetGroupFromPath, which can return null. The path must
      // not be null, because Equals is called on it before the blank check.
      return !path.Equals("Root") && (!path.Equals("Root\\") && !string.IsNullOrWhiteSpace(path)) ? root.GetGroupFromPath(MaterialLibraryManager.RemoveRootFromGroupPath(path)) : root;
    }

    // ========================================================================
    private static string GetBasicMaterialData(MaterialTemplate template, byte[] imageBytes)
    {
      // Builds one tab-separated record of five columns: id, friendly name, RGB hex colour, hide
      // flag (bool text "True"/"False"), and the image. The image column always holds either
      // Base64 or NamedPipeApiBase.EmptyData, so the client always gets five columns.
      var builder = new StringBuilder();
      builder.Append(template.MaterialId);
      builder.Append(ColumnSeparator);
      builder.Append(template.FriendlyName);
      builder.Append(ColumnSeparator);
      builder.Append(template.Color.ToRGBHexString());
      builder.Append(ColumnSeparator);
      builder.Append(template.IsHideMaterial);
      builder.Append(ColumnSeparator);

      if (imageBytes != null && imageBytes.Length > 0)
      {
        builder.Append(Convert.ToBase64String(imageBytes));
      }
      else
      {
        builder.Append(NamedPipeApiBase.EmptyData);
      }

      return builder.ToString();
    }

    // ========================================================================
    private byte[] GetTextureStripImageBytes(string materialId, int qualityLevel)
    {
      // A missing thumbnail, or one that is not a BitmapSource, yields null. Callers pass that on
      // as "no strip".
      if (!(_libraryArchiveManager.GetThumbnail(materialId) is BitmapSource bitmap))
      {
        return null;
      }

      // Takes the rightmost strip of the thumbnail, starting at the top edge. With a
      // 300-pixel-wide thumbnail and a 64-pixel strip, imageX is 236 and width is 64. A
      // 40-pixel-wide thumbnail is used whole from x = 0.
      var imageX = bitmap.PixelWidth < TextureStripSettings.Width ? 0 : bitmap.PixelWidth - TextureStripSettings.Width;
      var imageY = 0;
      var width = bitmap.PixelWidth < TextureStripSettings.Width ? bitmap.PixelWidth : TextureStripSettings.Width;
      var height = bitmap.PixelHeight < TextureStripSettings.Height ? bitmap.PixelHeight : TextureStripSettings.Height;
      // Rounds the bits per pixel up to whole bytes: 24 bpp gives 3, 32 bpp gives 4, and 1 bpp
      // gives 1.
      var bytesPerPixel = (bitmap.Format.BitsPerPixel + 7) / 8;
      // Row stride is the row's byte count rounded up to a multiple of four. For example, 63
      // pixels at 3 bytes each is 189 bytes, padded to 192.
      var stride = 4 * ((width * bytesPerPixel + 3) / 4);
      var region = new Int32Rect(imageX, imageY, width, height);

      try
      {
        // Copies the cropped region into the shared buffer. BitmapSource.Create then reads it with
        // the same stride, format and palette as the source.
        bitmap.CopyPixels(region, _textureStripImageByteBuffer, stride, 0);

        BitmapSource croppedBitmap = BitmapSource.Create(width, height, bitmap.DpiX, bitmap.DpiY, bitmap.Format,
          bitmap.Palette, _textureStripImageByteBuffer, stride);

        // The caller's quality level is applied to the JPEG encoding. Any failure while copying,
        // creating or encoding is caught below and turned into null.
        var encoder = new JpegBitmapEncoder { QualityLevel = qualityLevel };
        encoder.Frames.Add(BitmapFrame.Create(croppedBitmap));

        using (var stream = new MemoryStream())
        {
          encoder.Save(stream);
          stream.Position = 0;
          return stream.ToArray();
        }
      }
      catch (Exception)
      {
        return null;
      }
    }

    // ========================================================================
    private string GetBasicMaterialData(MaterialTemplate template, SendMaterialsAction action)
    {
      // The strip is encoded only when the action's settings say strips go to clients. Otherwise
      // the record carries EmptyData in its image column.
      byte[] imageBytes = action.TextureStripSettings.IsSendingToClients
        ? GetTextureStripImageBytes(template.MaterialId, action.TextureStripSettings.QualityLevel)
        : null;

      return GetBasicMaterialData(template, imageBytes);
    }

    // ========================================================================
    private bool PassesFilters(MaterialTemplate template, FilterBy filters)
    {
      // Only RollTemplate instances can pass, so any other template is excluded even when filters
      // is FilterBy.None.
      if (!(template is RollTemplate rollTemplate))
      {
        return false;
      }

      // FilterBy.None lets every roll through. Otherwise a roll passes when any set flag maps in
      // _patternFilterMap to exactly the runtime type of its pattern. For example, Solids|Plaids
      // passes solid and plaid rolls. A subclass of a mapped pattern type does not match, because
      // the comparison uses GetType.
      return filters == FilterBy.None || _patternFilterMap.Any(i => filters.HasFlag(i.Key) && rollTemplate.Pattern.GetType() == i.Value);
    }

    // ========================================================================
    private static string GetSortByProperty(MaterialTemplate template, SortBy sortBy)
    {
      // Supplies the string key for ApplySorting. A SortBy value with no case here throws.
      switch (sortBy)
      {
        case SortBy.Name:
          return template.FriendlyName;

        case SortBy.UniqueId:
          return template.MaterialId;

        default:
          throw new ArgumentOutOfRangeException(nameof(sortBy), sortBy, null);
      }
    }

    // ========================================================================
    private static IEnumerable<MaterialTemplate> ApplySorting(
      IEnumerable<MaterialTemplate> templates, GetMaterialsData data)
    {
      // SortOrder.None keeps the incoming order. OrderBy and OrderByDescending are deferred, so
      // the natural-sort comparer only runs when the caller enumerates the result. An unknown
      // SortOrder throws immediately.
      switch (data.SortOrder)
      {
        case SortOrder.None:
          return templates;

        case SortOrder.Ascending:
          return templates.OrderBy(t => GetSortByProperty(t, data.SortBy), new NaturalSortComparer());

        case SortOrder.Descending:
          return templates.OrderByDescending(t => GetSortByProperty(t, data.SortBy), new NaturalSortComparer());

        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    // ========================================================================
    private IEnumerable<MaterialTemplate> GetMaterials(MaterialGroup group, GetMaterialsData data)
    {
      // Without a search string, only the group's direct materials are returned, filtered and
      // sorted. Subgroups are never included in this case.
      if (!data.HasSearchString)
      {
        return ApplySorting(group.Materials.Where(t => PassesFilters(t, data.Filters)), data);
      }

      IEnumerable<MaterialTemplate> searchMaterials;

      // The search scope depends on two flags. With subgroup searching disabled, the whole library
      // is searched regardless of the selected group. With it enabled, IsSearchingSubgroups
      // chooses between the group's own materials and every material below it.
      if (!data.IsSearchingSubgroupsEnabled)
      {
        searchMaterials = _libraryArchiveManager.Library.Root.GetAllMaterials();
      }
      else
      {
        searchMaterials = !data.IsSearchingSubgroups ? group.Materials : (IEnumerable<MaterialTemplate>)group.GetAllMaterials();
      }

      var resultMaterials = new List<MaterialTemplate>();

      foreach (MaterialTemplate template in searchMaterials)
      {
        // Matching is a case-insensitive substring test. A name match is decided first and ends
        // with continue. Under NameOrId, a template matching both its name and its id is therefore
        // added only once.
        if ((data.SearchFields == SearchFields.Name || data.SearchFields == SearchFields.NameOrId) && template.FriendlyName.IndexOf(
          data.SearchString, StringComparison.OrdinalIgnoreCase) >= 0)
        {
          if (PassesFilters(template, data.Filters))
          {
            resultMaterials.Add(template);
          }

          continue;
        }

        // The id test is reached only when the name did not match, or when the search field is
        // UniqueId alone.
        if ((data.SearchFields == SearchFields.UniqueId || data.SearchFields == SearchFields.NameOrId)
          && template.MaterialId.IndexOf(data.SearchString, StringComparison.OrdinalIgnoreCase) >= 0)
        {
          if (PassesFilters(template, data.Filters))
          {
            resultMaterials.Add(template);
          }
        }
      }

      return ApplySorting(resultMaterials, data);
    }

    // ========================================================================
    private void SendMaterials(SendMaterialsAction action)
    {
      // An unresolved path gets an error message back to the client instead of a material list.
      MaterialGroup group = GetMaterialGroup(_libraryArchiveManager.Library.Root, action.Data.GroupPath);

      if (group == null)
      {
        string errorMessage = string.Format(Properties.Resources.MaterialGroupDoesNotExist, action.Data.GroupPath);
        Dispatch(() => action.ClientApi.ReadMessage(errorMessage, Properties.Resources.LibraryError, MessageType.Error));
        return;
      }

      // ToList forces the filtering and sorting to run here, before the records are built.
      List<MaterialTemplate> list = GetMaterials(group, action.Data).ToList();

      // Records are joined with "\n". An empty result is sent as the EmptyData marker, because
      // Aggregate throws on an empty sequence.
      string data = list.Count <= 0 ? NamedPipeApiBase.EmptyData : list.Select(t => GetBasicMaterialData(t, action)).Aggregate((s1, s2) => s1 + "\n" + s2);

      Dispatch(action.ClientApi.ReadMaterials, data);
    }

    // ========================================================================
    private void SendMaterialTemplates(
      SendMaterialTemplatesAction action)
    {
      // All materials are flattened once so that each requested id can be found in the list.
      List<MaterialTemplate> materials = _libraryArchiveManager.Library.Root.GetAllMaterials().ToList();

      // MaterialIds is a newline-separated list. Blank entries and ids missing from Root.UniqueIds
      // are dropped. An id requested twice appears twice in the result.
      ReadOnlyCollection<MaterialTemplate> templates = action.MaterialIds.Split('\n')
        .Where(i => !string.IsNullOrWhiteSpace(i) && _libraryArchiveManager.Library.Root.UniqueIds.Contains(i))
        .Select(i => materials.FirstOrDefault(t => t.MaterialId.Equals(i)))
        .Where(t => t != null).ToList().AsReadOnly();

      switch (templates.Count)
      {
        // When no ids resolve, the client receives no reply.
        case 0:
          break;

        case 1:
          // A single template goes out as a serialized stream. The writer is disposed inside the
          // dispatched callback, after ReadMaterialTemplate has read the stream, so the stream
          // stays open until then.
          NamedPipeSerializableData.Serialize(templates[0], out var writer, out var stream);
          Dispatch(() =>
          {
            action.ClientApi.ReadMaterialTemplate(stream);
            writer.Dispose();
          });
          break;

        default:
          // Two or more templates are sent as the read-only collection itself.
          Dispatch(action.ClientApi.ReadMaterialTemplates, templates);
          break;
      }
    }

    // ========================================================================
    private void SendMaterialTemplatesInGroup(
      SendMaterialTemplatesInGroupAction action)
    {
      // The reply echoes the client's own path string, not a normalized one.
      MaterialGroup group = GetMaterialGroup(_libraryArchiveManager.Library.Root, action.Data.GroupPath);

      if (group == null)
      {
        string errorMessage = string.Format(Properties.Resources.MaterialGroupDoesNotExist, action.Data.GroupPath);
        Dispatch(() => action.ClientApi.ReadMessage(errorMessage, Properties.Resources.LibraryError, MessageType.Error));
        return;
      }

      Dispatch(() =>
      {
        action.ClientApi.ReadMaterialTemplatesFromGroup(action.Data.GroupPath, group.Materials);
      });
    }

    // ========================================================================
    private static MaterialGroup GetFirstGroupWithMaterials(MaterialGroup group)
    {
      // Finds the first group in depth-first pre-order that holds materials, starting with the
      // group itself. With an empty Root whose first child A is empty but contains A1 with
      // materials, and a later child B with materials, A1 is returned before B. It returns null
      // when the whole subtree is empty.
      if (group.Materials.Any())
      {
        return group;
      }

      foreach (MaterialGroup subgroup in group.Groups)
      {
        if (subgroup.Materials.Any())
        {
          return subgroup;
        }

        // The recursion covers the children of a subgroup that had no materials of its own.
        var temporary = GetFirstGroupWithMaterials(subgroup);

        if (temporary != null)
        {
          return temporary;
        }
      }

      return null;
    }

    // ========================================================================
    private void SendDefaultMaterialTemplates(
      SendDefaultMaterialTemplatesAction action)
    {
      // Uses the same three-step fallback as SendRootMaterialGroupAndDefaultMaterialTemplates, but
      // replies with the group's templates only, without the tree.
      DefaultMaterialGroup defaultMaterialGroup = _dispatcher.Invoke(() => AppSettings.Default.GetDefaultMaterialGroup(action.Pipe.ClientServerInformation));

      if (defaultMaterialGroup != null)
      {
        MaterialGroup group = _libraryArchiveManager.Library.Root.GetGroupFromPath(RemoveRootFromGroupPath(defaultMaterialGroup.GroupPath));

        if (group != null)
        {
          Dispatch(() =>
          {
            action.ClientApi.ReadMaterialTemplatesFromGroup(
              defaultMaterialGroup.GroupPath, group.Materials);
          });

          return;
        }
      }

      MaterialGroup groupWithMaterials = GetFirstGroupWithMaterials(_libraryArchiveManager.Library.Root);

      if (groupWithMaterials != null)
      {
        Dispatch(() =>
        {
          action.ClientApi.ReadMaterialTemplatesFromGroup(
            GetGroupPath(groupWithMaterials), groupWithMaterials.Materials);
        });

        return;
      }

      Dispatch(() =>
      {
        // The last resort is an empty path with an empty list, so the client always gets a reply.
        action.ClientApi.ReadMaterialTemplatesFromGroup( "", new List<MaterialTemplate>());
      });
    }

    // ========================================================================
    public static void ValidateGroupStructure(MaterialGroup group, string path)
    {
      // Makes sure every backslash-separated segment of path exists below group. Missing segments
      // are created with AddGroup, and names are compared with case-sensitive Equals. For "A\B\C"
      // under a group containing only A, the method finds A, recurses with "B\C", creates B, and
      // then creates C.
      string[] parts = path.Split('\\');

      var groupName = parts[0];

      var subgroup = group.Groups.FirstOrDefault(g => g.Name.Equals(groupName));

      if (subgroup != null)
      {
        if (parts.Length > 1)
        {
          // The remaining segments are re-joined with backslashes and handled against the matched
          // subgroup.
          ValidateGroupStructure(subgroup, parts.Skip(1).Aggregate((s1, s2) => s1 + "\\" + s2));
        }

        return;
      }

      // Only reached when no child has this name. The new group then receives the rest of the
      // path.
      MaterialGroup matchingGroup = group.AddGroup(groupName);

      if (parts.Length > 1)
      {
        ValidateGroupStructure(matchingGroup, parts.Skip(1).Aggregate((s1, s2) => s1 + "\\" + s2));
      }
    }

    // ========================================================================
    private Library GetDiscreteLibrary(
      SendDiscreteArchiveAction action,
      List<string> missingGroups)
    {
      // Builds a new Library holding only the requested group paths and their ancestors. Each
      // requested group brings a Clone() of its direct materials only. Subgroups of a requested
      // path are not carried over unless they are listed themselves.
      var library = new Library();

      foreach (var path in action.Data.Paths)
      {
        // Paths are looked up exactly as given, without RemoveRootFromGroupPath. A path that does
        // not resolve is recorded in missingGroups and skipped.
        MaterialGroup group = _libraryArchiveManager.Library.Root.GetGroupFromPath(path);

        if (group == null)
        {
          missingGroups.Add(path);
          continue;
        }

        // The same path is recreated in the new library before materials are copied into it.
        ValidateGroupStructure(library.Root, path);

        var discreteGroup = library.Root.GetGroupFromPath(path);

        if (discreteGroup != null)
        {
          foreach (MaterialTemplate template in group.Materials)
          {
            discreteGroup.Materials.Add(template.Clone());
          }
        }
      }

      return library;
    }

    // ========================================================================
    private void SendDiscreteArchive(
      SendDiscreteArchiveAction action)
    {
      var missingGroups = new List<string>();

      // No paths, or an empty path list, means the whole live library is exported. Otherwise the
      // trimmed copy from GetDiscreteLibrary is used.
      Library library = action.Data.Paths == null || !action.Data.Paths.Any() ? _libraryArchiveManager.Library : GetDiscreteLibrary(action, missingGroups);

      // Image data is included only on request. Otherwise null is passed to Save in place of the
      // archive.
      MaterialLibraryArchive archive = action.Data.IncludeImages ? _libraryArchiveManager.Archive : null;

      var stream = new MemoryStream();
      MaterialLibraryArchiveManager.Save(stream, library, archive);

      try
      {
        stream.Seek(0L, SeekOrigin.Begin);
        // The stream is converted and disposed inside the dispatched callback. The try covers the
        // seek and the queuing. ReadDiscreteArchive itself runs later on the dispatcher thread.
        Dispatch(() =>
        {
          action.ClientApi.ReadDiscreteArchive(stream.ToArray(), missingGroups);
          stream.Dispose();
        });
      }
      catch (Exception)
      {
        Dispatch(() => action.ClientApi.ReadMessage(Properties.Resources.ServerFailedToExportGroupsMessage, Properties.Resources.Error, MessageType.Error));
      }
    }

    // ========================================================================
    private void SendMaterialThumbnail(
      SendMaterialThumbnailAction action)
    {
      // A missing thumbnail is answered with an empty byte array and an empty timestamp string.
      if (!(_libraryArchiveManager.GetThumbnail(action.Data.MaterialId) is BitmapSource boundToThumbnail))
      {
        Dispatch(() => action.ClientApi.ReadMaterialThumbnail(action.Data.MaterialId, new byte[0], ""));
        return;
      }

      var timestamp = _libraryArchiveManager.GetThumbnailLastWriteTime(action.Data.MaterialId);
      // When the client's timestamp equals the stored last-write time, only a pipe event is
      // reported and no image is sent.
      if (timestamp.Equals(action.Data.Timestamp))
      {
        action.Pipe.ReportEvent(Properties.Resources.ThumbnailUpToDateEvent);
        return;
      }

      // Thumbnails are re-encoded as JPEG at the encoder's default quality. The timestamp is sent
      // along for the client's next comparison.
      var encoder = new JpegBitmapEncoder();
      encoder.Frames.Add(BitmapFrame.Create(boundToThumbnail));

      using (var stream = new MemoryStream())
      {
        encoder.Save(stream);
        byte[] imageBytes = stream.ToArray();
        Dispatch(() => action.ClientApi.ReadMaterialThumbnail(
          action.Data.MaterialId, imageBytes, timestamp));
      }
    }

    // ========================================================================
    private void SendMaterialTexture(
      SendMaterialTextureAction action)
    {
      // The texture file's bytes go out unchanged, together with the file name the client asked
      // for.
      byte[] fileBytes = _libraryArchiveManager.GetTextureFileBytes(
        action.Data.MaterialId);

      Dispatch(() => action.ClientApi.ReadMaterialTexture(
        action.Data.MaterialId, action.Data.FileName, fileBytes));
    }

    // ========================================================================
    private void SendMaterialTextureStrip(
      SendMaterialTextureStripAction action)
    {
      // The result can be null when the thumbnail is missing or encoding fails. It is forwarded as
      // is.
      byte[] imageBytes = GetTextureStripImageBytes(
      action.Data.MaterialId, action.QualityLevel);

      Dispatch(() => action.ClientApi.ReadMaterialTextureStrip(
        action.Data.MaterialId, imageBytes));
    }

    // ========================================================================
    public event EventHandler<TextureAndThumbnailCountQueriedEventArgs>
      TextureAndThumbnailCountQueried;

    private void QueryTextureAndThumbnailCounts(
      QueryTextureAndThumbnailCountsAction action)
    {
      // Both counts are taken on the worker. They are announced through
      // TextureAndThumbnailCountQueried instead of being sent to a client.
      int textureCount = _libraryArchiveManager.GetTextureCount();
      int thumbnailCount = _libraryArchiveManager.GetThumbnailCount();

      Dispatch(TextureAndThumbnailCountQueried,
        new TextureAndThumbnailCountQueriedEventArgs(
          textureCount, thumbnailCount));
    }

    // ========================================================================
    private void GetTextureStrip(
      GetTextureStripAction action)
    {
      var imageBytesMap = new Dictionary<string, byte[]>();

      // Materials without a strip are left out of the map. A duplicate id in MaterialIds makes
      // Dictionary.Add throw.
      foreach (string materialId in action.MaterialIds)
      {
        byte[] imageBytes = GetTextureStripImageBytes(materialId, action.QualityLevel);

        if (imageBytes != null && imageBytes.Length > 0)
        {
          imageBytesMap.Add(materialId, imageBytes);
        }
      }

      Dispatch(() =>
      {
        // The caller's own callback receives a read-only view of the map on the dispatcher thread.
        action.Action.Invoke(new ReadOnlyDictionary<string, byte[]>(imageBytesMap));
      });
    }

    // ========================================================================
    public event EventHandler<MaterialUpdatedEventArgs> MaterialUpdated;

    private void UpdateMaterialTemplate(
      UpdateMaterialTemplateAction action)
    {
      // Refuses an update that renames a material to an id another material already uses. The
      // client gets an error and is handed the current template stored under the old id, so its
      // edit is undone. An unchanged id skips this check.
      if (!action.Data.Template.MaterialId.Equals(action.Data.MaterialId) &&
          _libraryArchiveManager.Library.Root.GetMaterial(action.Data.Template.MaterialId) != null)
      {
        MaterialTemplate actualTemplate = _libraryArchiveManager.Library.Root.GetMaterial(action.Data.MaterialId);

        Dispatch(() => action.ClientApi.ReadMessage( Properties.Resources.MaterialIdExists, Properties.Resources.LibraryError, MessageType.Error));
        Dispatch(action.ClientApi.ReadRestoreMaterialTemplate, actualTemplate);

        return;
      }

      // The member is resolved by the original id in action.Data.MaterialId. An id that no longer
      // exists only produces a warning event.
      MaterialGroupMember member = LibraryRoot.GetMaterialGroupMember(action.Data.MaterialId);

      if (member == null)
      {
        action.Pipe.ReportEvent(string.Format(Properties.Resources.FailedToGetMaterialWithId, action.Data.MaterialId),
          null, default(NamedPipeEventDirection), NamedPipeEventIcon.Warning);

        return;
      }

      // Swaps the template inside its current group, so the material keeps its group membership.
      member.Group.ReplaceMaterial(member.Template, action.Data.Template);

      var groupPath = GetGroupPath(member.Group);

      var changeMessage = new List<NamedPipeEventMessageComponent>
      {
        new NamedPipeEventMessageText(Properties.Resources.UpdatedPropertiesForMaterial),
        new NamedPipeEventMessageHyperlink(action.Data.Template.MaterialId + ": " + action.Data.Template.FriendlyName,
          new SelectMaterialHyperlinkAction(groupPath, action.Data.Template.MaterialId)),
        new NamedPipeEventMessageText(Properties.Resources.LowercaseIn),
        new NamedPipeEventMessageHyperlink(RemoveRootFromGroupPath(groupPath), new SelectGroupHyperlinkAction(groupPath))
      };

      // member was resolved before the replacement. The strip and the event both use the id read
      // from member.Template.
      byte[] imageBytes = action.TextureStripSettings.IsSendingToClients
        ? GetTextureStripImageBytes(member.Template.MaterialId, action.TextureStripSettings.QualityLevel)
        : null;

      // The event carries the action itself, the change message, the group path and the optional
      // strip for MaterialUpdated listeners.
      var e = new MaterialUpdatedEventArgs(
        action, new NamedPipeChangeEvent(changeMessage, "Properties"), groupPath, member.Template.MaterialId, imageBytes);

      Dispatch(MaterialUpdated, e);

      _libraryChangeCount++;
    }

    // ========================================================================
    public event EventHandler<MaterialTextureUpdatedEventArgs> MaterialTextureUpdated;

    private void UpdateMaterialTexture(UpdateMaterialTextureAction action)
    {
      try
      {
        // The uploaded bytes are decoded once. A decoding error is rethrown, so the catch below
        // reports it to the client. The same image is then stored for every material in
        // MaterialIds.
        using (var stream = new MemoryStream(action.Data.FileBytes))
        {
          BitmapImageResult result = ImageExtensions.LoadAsImage(stream);
          if (result.Exception != null)
          {
            throw result.Exception;
          }

          foreach (var kvp in action.Data.MaterialIds)
          {
            // The key of each pair is the first argument to UpdateTexture, and the value is the
            // material id used for the lookup below. The texture is stored before that lookup, so
            // it is written even when the lookup fails.
            _libraryArchiveManager.UpdateTexture(kvp.Key, kvp.Value, result.Image, action.Data.FileExtension);

            MaterialGroupMember member = LibraryRoot.GetMaterialGroupMember(kvp.Value);

            if (member == null)
            {
              action.Pipe.ReportEvent(string.Format(
                Properties.Resources.FailedToUpdateMaterialTexture, kvp.Value), null, default(NamedPipeEventDirection), NamedPipeEventIcon.Warning);
              continue;
            }

            var groupPath = GetGroupPath(member.Group);

            var changeMessage = new List<NamedPipeEventMessageComponent>
            {
              new NamedPipeEventMessageText(Properties.Resources.UpdatedTextureForMaterial),
              new NamedPipeEventMessageHyperlink(kvp.Value + ": " + member.Template.FriendlyName, new SelectMaterialHyperlinkAction(groupPath, kvp.Value)),
              new NamedPipeEventMessageText(Properties.Resources.LowercaseIn),
              new NamedPipeEventMessageHyperlink(RemoveRootFromGroupPath(groupPath), new SelectGroupHyperlinkAction(groupPath))
            };

            var e = new MaterialTextureUpdatedEventArgs(
              action.Pipe.ClientServerInformation,
              new NamedPipeChangeEvent(
                changeMessage, "Properties"),
              kvp.Value,
              action.TextureStripSettings.IsSendingToClients ? GetTextureStripImageBytes(kvp.Value,
                action.TextureStripSettings.QualityLevel) : null,
              false);

            // An exception on a later pair stops the loop. Textures already updated for earlier
            // pairs stay in place.
            Dispatch(MaterialTextureUpdated, e);

            _libraryChangeCount++;
          }
        }
      }
      catch (Exception e)
      {
        Dispatch(() => action.ClientApi.ReadMessage(
                   String.Format(Properties.Resources.FailedUpdatingTextureWithException, e.Message),
                    Properties.Resources.LibraryError, MessageType.Error));
      }
    }

    // ========================================================================
    private void RemoveMaterialTexture(
      RemoveMaterialTextureAction action)
    {
      // The texture is removed before the member lookup, so it is gone even when only the warning
      // below is reported.
      _libraryArchiveManager.RemoveTexture(action.MaterialId);

      MaterialGroupMember member = LibraryRoot.GetMaterialGroupMember(action.MaterialId);

      if (member == null)
      {
        action.Pipe.ReportEvent(string.Format(
          Properties.Resources.FailedRemovingTexture, 
          action.MaterialId), null, default(NamedPipeEventDirection), NamedPipeEventIcon.Warning);
        return;
      }

      var groupPath = GetGroupPath(member.Group);

      var changeMessage = new List<NamedPipeEventMessageComponent>
      {
        new NamedPipeEventMessageText(Properties.Resources.RemoveTextureFromMaterial),
        new NamedPipeEventMessageHyperlink(action.MaterialId + ": " + member.Template.FriendlyName,
          new SelectMaterialHyperlinkAction(groupPath, action.MaterialId)),
        new NamedPipeEventMessageText(Properties.Resources.LowercaseIn),
        new NamedPipeEventMessageHyperlink(
          RemoveRootFromGroupPath(groupPath), new SelectGroupHyperlinkAction(groupPath))
      };

      var e = new MaterialTextureUpdatedEventArgs(
        action.Pipe.ClientServerInformation,
        new NamedPipeChangeEvent(changeMessage, "Delete"),
        action.MaterialId,
        null,
        true);

      // Raised directly with Invoke rather than through Dispatch, so subscribers run on the worker
      // thread. The final argument is true here, while the texture-update path passes false.
      MaterialTextureUpdated?.Invoke(this, e);

      _libraryChangeCount++;
    }

    // ========================================================================
    private void SendMaterialGroupNotFoundErrorMessage(MaterialLibraryClientApi clientApi,
      string groupPath, string errorMessage)
    {
      // The caller's failure text is prefixed to the formatted "group does not exist" message.
      Dispatch(() => clientApi.ReadMessage(
        errorMessage + string.Format(Properties.Resources.MaterialGroupDoesNotExists,
        groupPath), Properties.Resources.LibraryError, MessageType.Error));
    }

    // ========================================================================
    public event EventHandler<MaterialAddedEventArgs> MaterialAdded;

    private void AddMaterialTemplate(
      AddMaterialTemplateAction action)
    {
      // GetMaterialGroup resolves "Root" and blank paths to the root group, so a material can be
      // added at the top level.
      MaterialGroup group = GetMaterialGroup(_libraryArchiveManager.Library.Root, action.GroupPath);

      if (group == null)
      {
        SendMaterialGroupNotFoundErrorMessage(action.ClientApi, action.GroupPath, Properties.Resources.FailedAddingNewMaterial);
        return;
      }

      // AddMaterial with no argument returns the newly added template. Its id and name feed the
      // change message.
      MaterialTemplate template = group.AddMaterial();

      var changeMessage = new List<NamedPipeEventMessageComponent>
      {
        new NamedPipeEventMessageText(Properties.Resources.AddedNewMaterial),
        new NamedPipeEventMessageHyperlink(template.MaterialId + ": " + template.FriendlyName, new SelectMaterialHyperlinkAction(action.GroupPath, template.MaterialId)),
        new NamedPipeEventMessageText(Properties.Resources.LowercaseTo),
        new NamedPipeEventMessageHyperlink(
          RemoveRootFromGroupPath(action.GroupPath), new SelectGroupHyperlinkAction(action.GroupPath))
      };

      var e = new MaterialAddedEventArgs(
        action, new NamedPipeChangeEvent(changeMessage, "Add"), template);

      Dispatch(MaterialAdded, e);

      _libraryChangeCount++;
    }

    // ========================================================================
    public event EventHandler<MaterialsAddedEventArgs> MaterialsAdded;

    private void AddMaterialTemplates(
      AddMaterialTemplatesAction action)
    {
      // The destination is resolved by stripping "Root\" and calling GetGroupFromPath directly. An
      // unresolved destination is reported both as a pipe warning and as a client error.
      var groupPath = RemoveRootFromGroupPath(action.Data.GroupPath);

      MaterialGroup destinationGroup = _libraryArchiveManager.Library.Root.GetGroupFromPath(
        groupPath);

      if (destinationGroup == null)
      {
        action.Pipe.ReportEvent(string.Format(
          Properties.Resources.FailedToGetGroup, action.Data.GroupPath),
          null, default(NamedPipeEventDirection), NamedPipeEventIcon.Warning);

        Dispatch(() => action.ClientApi.ReadMessage(string.Format(
          Properties.Resources.FailedToCloneMaterials, action.Data.GroupPath), Properties.Resources.LibraryError, MessageType.Error));
        return;
      }

      var changeEvents = new List<NamedPipeChangeEvent>();

      // An empty or undeserializable payload is answered with an error, and nothing is added.
      ReadOnlyCollection<MaterialTemplate> templates =
        Library.DeserializeMaterialCollection(action.Data.Templates);

      if (templates == null || templates.Count == 0)
      {
        Dispatch(() => action.ClientApi.ReadMessage(
          Properties.Resources.FailedDeserializingMaterialTemplates, Properties.Resources.Error, MessageType.Error));
        return;
      }

      var addedTemplates = new List<MaterialTemplate>();

      foreach (MaterialTemplate template in templates)
      {
        // A template whose id is new to the library is added as it is. Otherwise it gets a new id
        // from GetNewMaterialId, and the original's texture is cloned to that new id, so the copy
        // shows the same image.
        MaterialGroupMember member = _libraryArchiveManager.Library.Root.GetMaterialGroupMember(template.MaterialId);

        if (member == null)
        {
          destinationGroup.AddMaterial(template);

          addedTemplates.Add(template);

          var changeMessage = new List<NamedPipeEventMessageComponent>
          {
            new NamedPipeEventMessageText(Properties.Resources.CopiedMaterial),
            new NamedPipeEventMessageHyperlink(template.MaterialId + ": " + template.FriendlyName,
              new SelectMaterialHyperlinkAction(action.Data.GroupPath, template.MaterialId)),
            new NamedPipeEventMessageText(Properties.Resources.LowercaseTo),
            new NamedPipeEventMessageHyperlink(
              RemoveRootFromGroupPath(action.Data.GroupPath), new SelectGroupHyperlinkAction(action.Data.GroupPath))
          };

          changeEvents.Add(new NamedPipeChangeEvent(changeMessage, "Copy"));
        }
        else
        {
          string newId = _libraryArchiveManager.Library.Root.GetNewMaterialId();

          MaterialTemplate modifiedTemplate = template.WithMaterialId(newId);

          destinationGroup.AddMaterial(modifiedTemplate);

          addedTemplates.Add(modifiedTemplate);

          _libraryArchiveManager.CloneTexture(template.MaterialId, newId);

          var changeMessage = new List<NamedPipeEventMessageComponent>
          {
            new NamedPipeEventMessageText(Properties.Resources.CopiedMaterial),
            new NamedPipeEventMessageHyperlink(member.Template.MaterialId + ": " + member.Template.FriendlyName,
              new SelectMaterialHyperlinkAction(groupPath, member.Template.MaterialId)),
            new NamedPipeEventMessageText(Properties.Resources.LowercaseTo),
            new NamedPipeEventMessageHyperlink(modifiedTemplate.MaterialId + ": " + modifiedTemplate.FriendlyName, new SelectMaterialHyperlinkAction(action.Data.GroupPath, modifiedTemplate.MaterialId)),
            new NamedPipeEventMessageText(Properties.Resources.LowercaseIn),
            new NamedPipeEventMessageHyperlink(RemoveRootFromGroupPath(action.Data.GroupPath), new SelectGroupHyperlinkAction(action.Data.GroupPath))
          };

          changeEvents.Add(new NamedPipeChangeEvent(changeMessage, "Copy"));
        }

        // The counter goes up once per template, in both the new-id and reused-id branches.
        _libraryChangeCount++;
      }

      var textureStripImageDataMap = new Dictionary<string, byte[]>();

      // Strips are built after all additions, one per added template, under the id it actually
      // ended up with.
      if (action.TextureStripSettings.IsSendingToClients)
      {
        foreach (MaterialTemplate t in addedTemplates)
        {
          textureStripImageDataMap[t.MaterialId] = GetTextureStripImageBytes(t.MaterialId, action.TextureStripSettings.QualityLevel);
        }
      }

      var e = new MaterialsAddedEventArgs(
        action, action.Data.GroupPath, addedTemplates.ToList(), textureStripImageDataMap, changeEvents.ToArray());

      Dispatch(MaterialsAdded, e);
    }

    // ========================================================================
    public event EventHandler<MaterialsRemovedEventArgs> MaterialsRemoved;

    private void RemoveMaterialTemplates(
      RemoveMaterialTemplatesAction action)
    {
      var materialIds = new List<string>();
      var changeEvents = new List<NamedPipeChangeEvent>();

      // Unknown ids are reported as warnings and skipped. The rest are removed, together with
      // their textures, one change event each.
      foreach (string materialId in action.MaterialIds)
      {
        MaterialGroupMember member = _libraryArchiveManager.Library.Root.GetMaterialGroupMember(materialId);

        if (member == null)
        {
          action.Pipe.ReportEvent(string.Format(
            Properties.Resources.FailedToGetMaterialWithId, materialId), null, default(NamedPipeEventDirection), NamedPipeEventIcon.Warning);
          continue;
        }

        member.Group.RemoveMaterial(member.Template);

        _libraryArchiveManager.RemoveTexture(materialId);
        _libraryChangeCount++;

        var groupPath = GetGroupPath(member.Group);

        var changeMessage = new List<NamedPipeEventMessageComponent>
        {
          new NamedPipeEventMessageText(string.Format(Properties.Resources.RemoveMaterialTemplate, member.Template.MaterialId, member.Template.FriendlyName)),
          new NamedPipeEventMessageHyperlink(RemoveRootFromGroupPath(groupPath), new SelectGroupHyperlinkAction(groupPath))
        };

        materialIds.Add(member.Template.MaterialId);
        changeEvents.Add(new NamedPipeChangeEvent(changeMessage, "Delete"));
      }

      // MaterialsRemoved is raised only when at least one material was actually removed.
      if (materialIds.Count == 0)
      {
        return;
      }

      var e = new MaterialsRemovedEventArgs(action, materialIds, changeEvents.ToArray());
      Dispatch(MaterialsRemoved, e);
    }

    // ========================================================================
    public event EventHandler<MaterialsMovedEventArgs> MaterialsMoved;

    private (MaterialTemplate, NamedPipeChangeEvent) MoveMaterialTemplate(
      MoveMaterialTemplatesAction action, string materialId, string destinationGroupPath, MaterialGroup destinationGroup)
    {
      // Returns (null, null) for an unknown id, after a pipe warning and a client error.
      // MoveMaterialTemplates skips those entries.
      MaterialGroupMember member = _libraryArchiveManager.Library.Root.GetMaterialGroupMember(materialId);

      if (member == null)
      {
        action.Pipe.ReportEvent(string.Format(Properties.Resources.FailedToGetMaterialWithId,
          materialId), null, default(NamedPipeEventDirection), NamedPipeEventIcon.Warning);

        Dispatch(()=> action.ClientApi.ReadMessage(string.Format(
          Properties.Resources.FailedMovingMaterial,
          materialId, action.Data.GroupPath), Properties.Resources.LibraryError, MessageType.Error));
        return (null, null);
      }

      // The template is removed from its old group before the same object is added to the
      // destination.
      member.Group.RemoveMaterial(member.Template);

      destinationGroup.AddMaterial(member.Template);

      _libraryChangeCount++;

      var changeMessage = new List<NamedPipeEventMessageComponent>
      {
        new NamedPipeEventMessageText(Properties.Resources.MovedMaterial),
        new NamedPipeEventMessageHyperlink(member.Template.MaterialId + ": " + member.Template.FriendlyName, new SelectMaterialHyperlinkAction(destinationGroupPath, member.Template.MaterialId)),
        new NamedPipeEventMessageText(Properties.Resources.LowercaseTo),
        new NamedPipeEventMessageHyperlink(destinationGroupPath, new SelectGroupHyperlinkAction(action.Data.GroupPath))
      };

      return (member.Template, new NamedPipeChangeEvent(changeMessage, "Move"));
    }

    // ========================================================================
    private void MoveMaterialTemplates(
      MoveMaterialTemplatesAction action)
    {
      // An unresolved destination fails the whole batch before any material is moved. The error
      // text includes how many materials were requested.
      var groupPath = RemoveRootFromGroupPath(action.Data.GroupPath);

      MaterialGroup destinationGroup = _libraryArchiveManager.Library.Root.GetGroupFromPath(
        groupPath);

      if (destinationGroup == null)
      {
        action.Pipe.ReportEvent(string.Format(
          Properties.Resources.FailedToGetGroup, action.Data.GroupPath),
          null, default(NamedPipeEventDirection), NamedPipeEventIcon.Warning);

        Dispatch(() => action.ClientApi.ReadMessage(string.Format(
          Properties.Resources.FailedToMoveMaterialTemplates, action.Data.MaterialIds.Count, action.Data.GroupPath), Properties.Resources.LibraryError, MessageType.Error));
        return;
      }

      var templates = new List<MaterialTemplate>();
      var changeEvents = new List<NamedPipeChangeEvent>();

      foreach (string material in action.Data.MaterialIds)
      {
        (MaterialTemplate template, NamedPipeChangeEvent changeEvent) = MoveMaterialTemplate(action, material, groupPath, destinationGroup);
        if (template == null || changeEvent == null)
        {
          continue;
        }

        templates.Add(template);
        changeEvents.Add(changeEvent);
      }

      // Nothing is raised when every id failed.
      if (templates.Count == 0 || changeEvents.Count == 0)
      {
        return;
      }

      var textureStripImageDataMap = new Dictionary<string, byte[]>();

      if (action.TextureStripSettings.IsSendingToClients)
      {
        foreach (MaterialTemplate t in templates)
        {
          textureStripImageDataMap[t.MaterialId] = GetTextureStripImageBytes(t.MaterialId, action.TextureStripSettings.QualityLevel);
        }
      }

      var e = new MaterialsMovedEventArgs(
        action, action.Data.GroupPath, templates, textureStripImageDataMap, changeEvents.ToArray());

      Dispatch(MaterialsMoved, e);
    }

    // ========================================================================
    public event EventHandler<GroupAddedEventArgs> GroupAdded;

    private void AddMaterialGroup(AddMaterialGroupAction action)
    {
      // The parent is resolved with GetMaterialGroup, so "Root" adds a top-level group.
      MaterialGroup parent = GetMaterialGroup(_libraryArchiveManager.Library.Root, action.GroupPath);

      if (parent == null)
      {
        SendMaterialGroupNotFoundErrorMessage(action.ClientApi, action.GroupPath, Properties.Resources.FailedAddingNewGroup);
        return;
      }

      // AddGroup without a name lets the parent choose one. The link path is built from the
      // client's path, so "Root\A" and a new group G give "Root\A\G".
      MaterialGroup newGroup = parent.AddGroup();

      var changeMessage = new List<NamedPipeEventMessageComponent>
      {
        new NamedPipeEventMessageText(Properties.Resources.AddedNewGroup),
        new NamedPipeEventMessageHyperlink(newGroup.Name, new SelectGroupHyperlinkAction(action.GroupPath + "\\" + newGroup.Name)),
        new NamedPipeEventMessageText(Properties.Resources.LowercaseTo),
        new NamedPipeEventMessageHyperlink(RemoveRootFromGroupPath(action.GroupPath), new SelectGroupHyperlinkAction(action.GroupPath))
      };

      var e = new GroupAddedEventArgs(
        action, new NamedPipeChangeEvent(changeMessage, "Add"), newGroup.Name);

      Dispatch(GroupAdded, e);

      _libraryChangeCount++;
    }

    // ========================================================================
    public event EventHandler<GroupRenamedEventArgs> GroupRenamed;

    private void RenameMaterialGroup(RenameMaterialGroupAction action)
    {
      MaterialGroup group = GetMaterialGroup(_libraryArchiveManager.Library.Root, action.Data.GroupPath);

      if (group == null)
      {
        SendMaterialGroupNotFoundErrorMessage(action.ClientApi, action.Data.GroupPath, Properties.Resources.FailedRenamingGroup);
        return;
      }

      // A sibling with exactly the same name, by case-sensitive comparison, blocks the rename. The
      // group itself is excluded from the check. The client is told why and is sent
      // ReadEnableRenamingGroup so it can try again.
      if (group.Parent.Groups.Where(g => g != group).Any(g => g.Name.Equals(action.Data.NewName)))
      {
        Dispatch(()=>
        {
          action.ClientApi.ReadMessage(string.Format(Properties.Resources.ChooseDifferentGroupName,
            action.Data.NewName, GetGroupPath(group.Parent)), Properties.Resources.LibraryError, MessageType.Error);
          action.ClientApi.ReadEnableRenamingGroup(action.Data.GroupPath);
        });
        return;
      }

      group.Name = action.Data.NewName;

      var oldGroupPath = action.Data.GroupPath;
      // Replaces only the last segment of the old path. "Root\A\Old" has its last backslash at
      // index 6, so "Root\A\" plus the new name gives "Root\A\New". A path without any backslash
      // becomes just the new name.
      var newGroupPath = oldGroupPath.Substring(0, oldGroupPath.LastIndexOf('\\') + 1) +
        action.Data.NewName;

      var changeMessage = new List<NamedPipeEventMessageComponent>
      {
        new NamedPipeEventMessageText(string.Format(Properties.Resources.RenamedGroup, RemoveRootFromGroupPath(oldGroupPath))),
        new NamedPipeEventMessageHyperlink(
          RemoveRootFromGroupPath(newGroupPath),
          new SelectGroupHyperlinkAction(newGroupPath))
      };

      var e = new GroupRenamedEventArgs(
        action, new NamedPipeChangeEvent(changeMessage, "Properties"));

      Dispatch(GroupRenamed, e);

      _libraryChangeCount++;
    }

    // ========================================================================
    public event EventHandler<GroupRemovedEventArgs> GroupRemoved;

    private void RemoveMaterialGroup(RemoveMaterialGroupAction action)
    {
      MaterialGroup group = GetMaterialGroup(_libraryArchiveManager.Library.Root, action.GroupPath);

      if (group == null)
      {
        SendMaterialGroupNotFoundErrorMessage(action.ClientApi, action.GroupPath, Properties.Resources.FailedRemovingGroup);
        return;
      }

      // Every material id in the subtree is collected before the group is detached, so their
      // textures can be removed afterwards.
      var materialIds = group.GetAllMaterials().Select(t => t.MaterialId).ToList();

      group.RemoveFromParent();
      _libraryArchiveManager.RemoveTextures(materialIds);

      var changeMessage = new List<NamedPipeEventMessageComponent>
      {
        new NamedPipeEventMessageText(string.Format(Properties.Resources.RemovedGroup, RemoveRootFromGroupPath(action.GroupPath), materialIds.Count))
      };

      var e = new GroupRemovedEventArgs(
        action, new NamedPipeChangeEvent(changeMessage, "Delete"));

      Dispatch(GroupRemoved, e);

      // When other top-level groups remain and the removed group was this client's default, the
      // first top-level group is announced as the new default.
      if (_libraryArchiveManager.Library.Root.Groups.Any())
      {
        if (action.IsDefault)
        {
          MaterialGroup other = _libraryArchiveManager.Library.Root.Groups.First();
          var otherGroupPath = GetGroupPath(other);
          // DefaultGroupChanged is read when the dispatched lambda runs, not when it is queued.
          Dispatch(() =>
            DefaultGroupChanged?.Invoke(this, new DefaultGroupChangedEventArgs(action.ClientApi, otherGroupPath)));
        }
      }
      else
      {
        // When the last top-level group is gone, a group named from the Default resource is
        // created with one new material. It is sent to the client with the rebuilt group list and
        // announced as the default, so the library never stays without groups.
        var builder = new StringBuilder();

        MaterialGroup generic = _libraryArchiveManager.Library.Root.AddGroup(Properties.Resources.Default);

        generic.AddMaterial();

        BuildMaterialGroupData(_libraryArchiveManager.Library.Root, builder);

        var groupPath = GetGroupPath(generic);

        Dispatch(() =>
        {
          action.ClientApi.ReadMaterialGroups(builder.ToString());
          DefaultGroupChanged?.Invoke(this, new DefaultGroupChangedEventArgs(
            action.ClientApi, groupPath));
        });
      }

      // A group removal counts as a single change, however many materials it held.
      _libraryChangeCount++;
    }

    // ========================================================================
    public event EventHandler<GroupMovedEventArgs> GroupMoved;

    private void MoveMaterialGroup(MoveMaterialGroupAction action)
    {
      // Source and destination are each validated, and each failure gets its own message naming
      // the path that failed.
      MaterialGroup source = GetMaterialGroup(_libraryArchiveManager.Library.Root,
        action.Data.SourceGroupPath);

      if (source == null)
      {
        SendMaterialGroupNotFoundErrorMessage(action.ClientApi,  action.Data.SourceGroupPath, Properties.Resources.FailedMovingGroup);
        return;
      }

      MaterialGroup destination = GetMaterialGroup(_libraryArchiveManager.Library.Root,
        action.Data.DestinationGroupPath);

      if (destination == null)
      {
        SendMaterialGroupNotFoundErrorMessage(action.ClientApi, action.Data.DestinationGroupPath, Properties.Resources.FailedMovingGroup);
        return;
      }

      destination.ImportGroup(source);

      // The new path is built from the client's destination path and source.Name, read after the
      // import.
      var newGroupPath = $"{action.Data.DestinationGroupPath}\\{source.Name}";

      var changeMessage = new List<NamedPipeEventMessageComponent>
      {
        new NamedPipeEventMessageText(string.Format(Properties.Resources.MovedGroup, RemoveRootFromGroupPath(action.Data.SourceGroupPath))),
        new NamedPipeEventMessageHyperlink(RemoveRootFromGroupPath(newGroupPath), new SelectGroupHyperlinkAction(newGroupPath))
      };

      var e = new GroupMovedEventArgs(
        action, new NamedPipeChangeEvent(changeMessage, "Import"));

      Dispatch(GroupMoved, e);

      _libraryChangeCount++;
    }

    // ========================================================================
    public event EventHandler<GroupMovedInDirectionEventArgs>
      GroupMovedInDirection;

    private void MoveMaterialGroupInDirection(
      MoveMaterialGroupInDirectionAction action)
    {
      MaterialGroup group = GetMaterialGroup(_libraryArchiveManager.Library.Root, action.GroupPath);

      if (group == null)
      {
        SendMaterialGroupNotFoundErrorMessage(action.ClientApi, action.GroupPath, Properties.Resources.FailedMovingGroup);
        return;
      }

      // Reorders the group among its siblings in the requested direction.
      group.Parent.MoveGroup(group, action.Direction);

      var changeMessage = new List<NamedPipeEventMessageComponent>
      {
        new NamedPipeEventMessageText(Properties.Resources.MovedGroup2),
        new NamedPipeEventMessageHyperlink(RemoveRootFromGroupPath(action.GroupPath), new SelectGroupHyperlinkAction(action.GroupPath)),
        new NamedPipeEventMessageText(string.Format(Properties.Resources.MoveGroup2InDirection, action.Direction))
      };

      // Direction Up uses the "UpArrow" icon. Any other direction uses "DownArrow".
      var iconName = action.Direction == MaterialGroupDirection.Up ? "UpArrow" : "DownArrow";

      var e = new GroupMovedInDirectionEventArgs(
        action, new NamedPipeChangeEvent(changeMessage, iconName));

      Dispatch(GroupMovedInDirection, e);
      _libraryChangeCount++;
    }

    // ========================================================================
    public event EventHandler<GroupMovedToRootEventArgs> GroupMovedToRoot;

    private void MoveMaterialGroupToRoot(MoveMaterialGroupToRootAction action)
    {
      MaterialGroup group = GetMaterialGroup(_libraryArchiveManager.Library.Root,
        action.GroupPath);

      if (group == null)
      {
        SendMaterialGroupNotFoundErrorMessage(action.ClientApi, action.GroupPath, Properties.Resources.FailedMovingGroupToRoot);
        return;
      }

      group.MoveToRoot();

      // The path is recomputed from the moved group itself, since its position in the tree has
      // changed.
      var newGroupPath = GetGroupPath(group);

      var changeMessage = new List<NamedPipeEventMessageComponent>
      {
        new NamedPipeEventMessageText(string.Format(Properties.Resources.MovedGroup, RemoveRootFromGroupPath(action.GroupPath))),
        new NamedPipeEventMessageHyperlink(
          RemoveRootFromGroupPath(newGroupPath),
          new SelectGroupHyperlinkAction(newGroupPath))
      };

      var e = new GroupMovedToRootEventArgs(
        action, new NamedPipeChangeEvent(changeMessage, "Import"));

      Dispatch(GroupMovedToRoot, e);

      _libraryChangeCount++;
    }

    // ========================================================================
    public event EventHandler<DefaultGroupChangedEventArgs> DefaultGroupChanged;

    private void SetDefaultMaterialGroup(
      SetDefaultMaterialGroupAction action)
    {
      // Only checks that the group exists and announces it. The default is not stored here, and
      // the change counter is left alone.
      MaterialGroup group = GetMaterialGroup(_libraryArchiveManager.Library.Root,
        action.GroupPath);

      if (group == null)
      {
        SendMaterialGroupNotFoundErrorMessage(action.ClientApi, action.GroupPath, Properties.Resources.FailedSettingGroupAsDefault);
        return;
      }

      var e = new DefaultGroupChangedEventArgs(
        action.ClientApi, action.GroupPath);
      Dispatch(DefaultGroupChanged, e);
    }

    // ========================================================================
    private void SendOpenSaveTextureDialog(SendOpenSaveTextureDialogAction action)
    {
      var extension = _libraryArchiveManager.GetTextureExtension(action.MaterialId);

      // A material with no texture extension gets no reply, so no dialog opens.
      if (string.IsNullOrWhiteSpace(extension))
      {
        return;
      }

      Dispatch(() => action.ClientApi.ReadOpenSaveTextureDialog(
        action.MaterialId, extension));
    }

    // ========================================================================
    private void SendConsolidateSelectedMaterials(SendConsolidateSelectedMaterialsAction action)
    {
      // Nothing is checked. The client is simply told to open its consolidate view.
      Dispatch(action.ClientApi.ReadConsolidateSelectedMaterials);
    }

    // ========================================================================
    private void SendSelectMaterial(
      SendSelectMaterialAction action)
    {
      // The material must still exist before the selection is echoed back. Otherwise the client is
      // told it no longer exists in that group.
      if (_libraryArchiveManager.Library.Root.GetMaterial(action.Data.MaterialId) == null)
      {
        string message = string.Format(Properties.Resources.MaterialNoLongerExists,
          action.Data.MaterialId, RemoveRootFromGroupPath(action.Data.GroupPath));
        Dispatch(() => action.ClientApi.ReadMessage(message, Properties.Resources.LibraryError, MessageType.Error));
        return;
      }

      Dispatch(action.ClientApi.ReadSelectMaterial, action.Data);
    }

    // ========================================================================
    public event EventHandler<AddMaterialGroupToWorkspaceEventArgs>
      AddMaterialGroupToWorkspaceRequested;

    private void AddMaterialGroupToWorkspace(
      AddMaterialGroupToWorkspaceAction action)
    {
      MaterialGroup group = GetMaterialGroup(_libraryArchiveManager.Library.Root,
        action.Data.GroupPath);

      if (group == null)
      {
        SendMaterialGroupNotFoundErrorMessage(action.ClientApi, action.Data.GroupPath, Properties.Resources.FailedAddingMaterialGroupToWorkspace);
        return;
      }

      // The event carries the live library group rather than a copy made here.
      var e = new AddMaterialGroupToWorkspaceEventArgs(action, group);
      Dispatch(AddMaterialGroupToWorkspaceRequested, e);
    }

    // ========================================================================
    public event EventHandler<RequestResolvingMaterialLibraryConflictEventArgs>
      RequestResolvingMaterialLibraryConflict;

    // ========================================================================
    public event EventHandler<MaterialAddedFromWorkspaceEventArgs>
      MaterialsAddedFromWorkspace;

    // ========================================================================
    private void AddWorkspaceTemplateToLibrary(
      WorkspaceResolveContainer container,
      MaterialTemplate template,
      MaterialGroupMember existingMember)
    {
      // ReturnConflicts mode: an id already in the library is not added. Its library template is
      // recorded as a conflict for the reply instead.
      if (existingMember != null)
      {
        container.ConflictingTemplates.Add(existingMember.Template);
        return;
      }
      container.DestinationGroup.AddMaterial(template);
      container.AddedTemplates.Add(template);
      container.AddChangeEvent(template);

      _libraryChangeCount++;
    }

    // ========================================================================
    private void OverrideLibraryTemplateAndMaintainGroup(
      WorkspaceResolveContainer container,
      MaterialTemplate template,
      MaterialGroupMember existingMember)
    {
      // Dereferences existingMember, so it expects the workspace template's id to be in the
      // library already. The template is replaced within its current group. It is not added to
      // AddedTemplates, so it gets a change event but no material record in the reply.
      existingMember.Group.RemoveMaterial(existingMember.Template);
      existingMember.Group.AddMaterial(template);

      container.AddChangeEvent(template, GetGroupPath(existingMember.Group));

      _libraryChangeCount++;
    }

    // ========================================================================
    private void OverrideLibraryTemplateAndChangeGroup(
      WorkspaceResolveContainer container,
      MaterialTemplate template,
      MaterialGroupMember existingMember)
    {
      // Also expects an existing member. The library copy leaves its old group, and the workspace
      // template joins the destination and the reply records.
      existingMember.Group.RemoveMaterial(existingMember.Template);
      container.DestinationGroup.AddMaterial(template);

      container.AddedTemplates.Add(template);
      container.AddChangeEvent(template);

      _libraryChangeCount++;
    }

    // ========================================================================
    private void AddWorkspaceMaterialTemplates(
      AddWorkspaceMaterialTemplatesAction action)
    {
      // An unresolved destination ends the whole request with one client error.
      MaterialGroup destinationGroup = GetMaterialGroup(
        _libraryArchiveManager.Library.Root, action.DestinationGroupPath);

      if (destinationGroup == null)
      {
        Dispatch(() => action.ClientApi.ReadMessage(
          Properties.Resources.FailedAddingMaterialsToLibraryFromProject,
          Properties.Resources.LibraryError, MessageType.Error));
        return;
      }

      var container = new WorkspaceResolveContainer(action, destinationGroup);

      if (action.LibraryOption == WorkspaceLibraryOption.ManuallyCompareEachConflict)
      {
        // Manual comparison handles one conflict at a time. The first template is raised for
        // resolution along with its library counterpart and the remaining templates. Nothing is
        // added in this branch, and the first template's id must exist in the library for
        // GetGroupPath to be given a group.
        MaterialTemplate workspaceTemplate = action.Templates.First();
        MaterialGroupMember libraryMember = _libraryArchiveManager.Library.Root.GetMaterialGroupMember(workspaceTemplate.MaterialId);
        var conflictingTemplates = action.Templates.Count > 1 ? action.Templates.Skip(1).ToList() : new List<MaterialTemplate>();

        var conflictEventArgs = new RequestResolvingMaterialLibraryConflictEventArgs(
          action.Pipe.ClientServerInformation,
          GetGroupPath(libraryMember.Group),
          action.DestinationGroupPath,
          libraryMember.Template,
          workspaceTemplate,
          conflictingTemplates);

        Dispatch(RequestResolvingMaterialLibraryConflict, conflictEventArgs);

        return;
      }

      // Each template is looked up by id and handed to the handler for the chosen option. An
      // unknown option throws on the first template, before anything is added.
      foreach (MaterialTemplate workspaceTemplate in action.Templates)
      {
        MaterialGroupMember libraryMember = _libraryArchiveManager.Library.
          Root.GetMaterialGroupMember(workspaceTemplate.MaterialId);

        switch (action.LibraryOption)
        {
          case WorkspaceLibraryOption.ReturnConflicts:
            AddWorkspaceTemplateToLibrary(
              container, workspaceTemplate, libraryMember);
            break;

          case WorkspaceLibraryOption.OverrideConflictsAndMaintainGroup:
            OverrideLibraryTemplateAndMaintainGroup(
              container, workspaceTemplate, libraryMember);
            break;

          case WorkspaceLibraryOption.OverrideConflictsAndChangeGroup:
            OverrideLibraryTemplateAndChangeGroup(
              container, workspaceTemplate, libraryMember);
            break;

          default:
            throw new ArgumentOutOfRangeException();

          case WorkspaceLibraryOption.ManuallyCompareEachConflict:
            break;
        }
      }

      // Added templates are encoded in the same record format as SendMaterials, joined with "\n".
      // EmptyData is used when none were added.
      string data = container.AddedTemplates.Count > 0 ? container.AddedTemplates.Select(t => GetBasicMaterialData(
        t, action.TextureStripSettings.IsSendingToClients ? GetTextureStripImageBytes(t.MaterialId, action.TextureStripSettings.QualityLevel) : null))
        .Aggregate((s1, s2) => s1 + "\n" + s2) : NamedPipeApiBase.EmptyData;

      // Only ReturnConflicts fills ConflictingTemplates. Their ids tell the client which templates
      // were left out.
      string[] ids = container.ConflictingTemplates.Select(t => t.MaterialId).ToArray();

      var e = new MaterialAddedFromWorkspaceEventArgs(action.Pipe.ClientServerInformation,
        action.DestinationGroupPath, data, ids, container.ChangeEvents.ToArray());

      Dispatch(MaterialsAddedFromWorkspace, e);
    }

    // ========================================================================
    private static Exception CopyFile(string sourceFile, string destinationFile)
    {
      // Overwrites any existing destination file. A failure is returned instead of thrown, so
      // callers can reload or restore before reporting it.
      try
      {
        File.Copy(sourceFile, destinationFile, true);
      }
      catch (Exception e)
      {
        return e;
      }

      return null;
    }

    // ========================================================================
    public event EventHandler<LibraryLocationChangedEventArgs> LibraryLocationChanged;

    /// <summary>
    /// Runs on the dispatcher. It persists the opened location and raises LibraryLocationChanged
    /// with true, while the move path passes false.
    /// </summary>
    private void OpenLibraryCallback(string location)
    {
      AppSettings.Default.LibraryLocation = location;
      AppSettings.Default.Save();
      LibraryLocationChanged?.Invoke(this, new LibraryLocationChangedEventArgs(location, true));
    }

    // ========================================================================
    private void OpenLibrary(OpenLibraryAction action)
    {
      // A temporary open remembers the current file, so RestoreLibrary can return to it later.
      if (action.IsTemporary)
      {
        _previousLoadedLibraryLocation = _libraryArchiveManager.ArchiveFileName;
      }

      // The current library is saved and released before a fresh manager loads the new path. The
      // load result is not examined.
      _libraryArchiveManager.Save();

      _libraryArchiveManager.Cleanup();
      _libraryChangeCount = 0;
      _libraryArchiveManager = new MaterialLibraryArchiveManager();
      _libraryArchiveManager.Load(action.Path);


      Dispatch(OpenLibraryCallback, action.Path);
    }

    // ========================================================================
    private void RestoreLibrary(RestoreLibraryAction a)
    {
      // The remembered file must still exist. Reopening it as a non-temporary library keeps the
      // remembered path from being overwritten, and it is cleared afterwards.
      if (string.IsNullOrWhiteSpace(_previousLoadedLibraryLocation) ||
          !File.Exists(_previousLoadedLibraryLocation))
      {
        return;
      }

      OpenLibrary(new OpenLibraryAction(_previousLoadedLibraryLocation, false));
      _previousLoadedLibraryLocation = null;
    }

    // ========================================================================
    private static void MoveLibraryFailureCallback(Exception e)
    {
      // Shown on the dispatcher. The library has already been reloaded from its original location
      // by the time this runs.
      UniformMessageBox.ShowError(string.Format(Properties.Resources.FailedToMoveLibrary, 
        e.Message));
    }

    private void MoveLibrarySuccessCallback(string location)
    {
      AppSettings.Default.LibraryLocation = location;
      AppSettings.Default.Save();
      LibraryLocationChanged?.Invoke(this, new LibraryLocationChangedEventArgs(location, false));
    }

    // ========================================================================
    private void MoveLibrary(MoveLibraryAction action)
    {
      var source = _libraryArchiveManager.ArchiveFileName;

      // Saves and releases the library before copying it to the new location.
      _libraryArchiveManager.Save();
      _libraryArchiveManager.Cleanup();
      _libraryChangeCount = 0;

      var e = CopyFile(source, action.Location);

      // When the copy fails, the library is reloaded from its original file and the error is
      // shown.
      if (e != null)
      {
        _libraryArchiveManager = new MaterialLibraryArchiveManager();
        _libraryArchiveManager.Load(source);
        Dispatch(MoveLibraryFailureCallback, e);
        return;
      }

      try
      {
        // Deleting the old file is best effort. A failure here does not undo the move.
        File.Delete(source);
      }
      catch (Exception) { }

      _libraryArchiveManager = new MaterialLibraryArchiveManager();
      // From here on the library is served from the new location, and the setting is updated on
      // the dispatcher.
      _libraryArchiveManager.Load(action.Location);

      Dispatch(MoveLibrarySuccessCallback, action.Location);
    }

    // ========================================================================
    public event EventHandler<LibraryImportedEventArgs> LibraryImported;

    public event EventHandler<LibraryImportFailedEventArgs> LibraryImportFailed;

    private ImportResult BeginImportingLibrary(ImportLibraryAction action)
    {
      // The extension is matched by exact, case-sensitive string comparison. ".library" archives
      // are imported directly, while ".dat" and ".bak" files go through Core3Converter first.
      // Anything else, including ".LIBRARY", returns null.
      switch (action.FileExtension)
      {
        case ".library":
          return ArchiveImporter.Import(new ArchiveImporterParameters(
            action.GetStream(), action.Options, _libraryArchiveManager, action.NotificationSource));
        case ".dat":
        case ".bak":
          return ArchiveImporter.Import(new ArchiveImporterParameters(
            Core3Converter.Convert(action.GetStream()), action.Options,
            _libraryArchiveManager, action.NotificationSource));
        default:
          return null;
      }
    }

    public event EventHandler LibraryReset;

    private bool RestoreLibraryFromImportFailure(string sourceFileName,
      string destinationFileName)
    {
      // Releases the current library, copies the backup over the library file, and deletes the
      // backup. If the file operations fail, it returns false without loading a new manager.
      _libraryArchiveManager.Cleanup();

      try
      {
        File.Copy(sourceFileName, destinationFileName, true);
        File.Delete(sourceFileName);
      }
      catch (Exception)
      {
        return false;
      }

      _libraryArchiveManager = new MaterialLibraryArchiveManager();
      _libraryArchiveManager.Load(destinationFileName);

      return true;
    }

    // ========================================================================
    /// <summary>
    /// The library is saved and copied aside first; a failed or canceled import puts that copy
    /// back, so the library is left as it was.
    /// </summary>
    private void ImportLibrary(ImportLibraryAction action)
    {
      // The backup goes to the system temp folder under an unused GUID name.
      var libraryFileName = _libraryArchiveManager.ArchiveFileName;
      var copyFileName = GetBackupFileName(Path.GetTempPath());

      _libraryArchiveManager.Save();
      var exception = CopyFile(libraryFileName, copyFileName);
      if (exception != null)
      {
        Dispatch(LibraryImportFailed, new LibraryImportFailedEventArgs(action.ClientServerInformation, exception));
        return;
      }

      ImportResult result = BeginImportingLibrary(action);
      // A null result is reported as NotSupportedException carrying the extension. An import
      // exception is reported as it is.
      if (result == null || result.Exception != null)
      {
        RestoreLibraryFromImportFailure(copyFileName, libraryFileName);
        Dispatch(LibraryImportFailed, new LibraryImportFailedEventArgs(action.ClientServerInformation,
          result?.Exception ?? new NotSupportedException(action.FileExtension)));
        return;
      }

      try
      {
        // The temporary copy is no longer needed after a successful import, and failing to delete
        // it is ignored.
        File.Delete(copyFileName);
      }
      catch (Exception) { }

      // The library is saved only when the import reported at least one change.
      if (result.ChangeCount > 0)
      {
        _libraryArchiveManager.Save();
      }

      var changeEvent = new NamedPipeChangeEvent(new List<NamedPipeEventMessageComponent>
      {
        new NamedPipeEventMessageText(Properties.Resources.SuccessfullyImportedLibrary)
      }, "Import");

      Dispatch(LibraryImported, new LibraryImportedEventArgs(action.ClientServerInformation, result.ChangeCount, changeEvent, action.NotificationSource));
    }

    public event EventHandler<LibrarySavedEventArgs> LibrarySaved;

    private void SaveLibraryCallback()
    {
      LibrarySaved?.Invoke(this, new LibrarySavedEventArgs());
    }

    // ========================================================================
    private void SaveLibrary(SaveLibraryAction a)
    {
      // Saving also reloads the same file into a fresh manager and clears the change count before
      // LibrarySaved is raised.
      var libraryFileName = _libraryArchiveManager.ArchiveFileName;
      _libraryArchiveManager.Save();
      _libraryArchiveManager.Cleanup();
      _libraryArchiveManager = new MaterialLibraryArchiveManager();
      _libraryArchiveManager.Load(libraryFileName);
      _libraryChangeCount = 0;

      Dispatch(SaveLibraryCallback);
    }

    private void ResetLibraryCallback()
    {
      LibraryReset?.Invoke(this, EventArgs.Empty);
    }

    private void ResetLibrary(ResetLibraryAction a)
    {
      // Resets the library at the configured location, which is not necessarily the currently
      // loaded file.
      _libraryArchiveManager.Reset(AppSettings.Default.LibraryLocation);

      _libraryChangeCount = 0;
      Dispatch(ResetLibraryCallback);
    }

    private static string GetNewBackupFileName(string location)
    {
      // A new GUID makes each candidate name unique, in the form "<guid>.library" inside location.
      return Path.Combine(location, $"{Guid.NewGuid()}.library");
    }

    private static string GetBackupFileName(string location)
    {
      string fileName;

      // Keeps drawing names until none exists on disk.
      do
      {
        fileName = GetNewBackupFileName(location);
      } while (File.Exists(fileName));

      return fileName;
    }

    public event EventHandler<LibraryBackedUpEventArgs> LibraryBackedUp;


    private void BackupLibraryCallback(LibraryBackedUpEventArgs e)
    {
      LibraryBackedUp?.Invoke(this, e);
    }

    // ========================================================================
    private void BackupLibrary(BackupLibraryAction action)
    {
      // A missing target folder is reported through the same callback, with
      // DirectoryNotFoundException. IsLocked and IsTerminatingHostProcess are passed through
      // unchanged on every path.
      if (!Directory.Exists(action.Location))
      {
        Dispatch(BackupLibraryCallback, new LibraryBackedUpEventArgs(
          new DirectoryNotFoundException(string.Format(Properties.Resources.DirectoryNotFound, action.Location)),
          action.IsLocked, action.IsTerminatingHostProcess));
        return;
      }

      var fileName = GetBackupFileName(action.Location);
      var libraryFileName = _libraryArchiveManager.ArchiveFileName;
      // The library is saved and released before the copy and reloaded afterwards, whether or not
      // the copy succeeded.
      _libraryArchiveManager.Save();
      _libraryArchiveManager.Cleanup();
      _libraryChangeCount = 0;

      var e = CopyFile(libraryFileName, fileName);
      _libraryArchiveManager = new MaterialLibraryArchiveManager();
      _libraryArchiveManager.Load(libraryFileName);

      // The event carries either the copy error or the new backup file name.
      LibraryBackedUpEventArgs result = e != null ? new LibraryBackedUpEventArgs(e, action.IsLocked, action.IsTerminatingHostProcess) : new LibraryBackedUpEventArgs(fileName, action.IsLocked, action.IsTerminatingHostProcess);

      Dispatch(BackupLibraryCallback, result);
    }

    public event EventHandler<LibraryRestoredFromBackupEventArgs> LibraryRestoredFromBackup;

    private void RestoreFromBackupFailureCallback(Exception exception)
    {
      LibraryRestoredFromBackup?.Invoke(this, new LibraryRestoredFromBackupEventArgs(exception));
    }

    private void RestoreFromBackupSuccessCallback(string fileName)
    {
      LibraryRestoredFromBackup?.Invoke(this, new LibraryRestoredFromBackupEventArgs(fileName));
    }

    // ========================================================================
    private void RestoreFromBackup(RestoreFromBackupAction action)
    {
      // A missing backup file is reported before the current library is touched.
      if (!File.Exists(action.FileName))
      {
        Dispatch(RestoreFromBackupFailureCallback, new FileNotFoundException(
          string.Format(Properties.Resources.FileNotFound, action.FileName)));
        return;
      }

      var libraryFileName = _libraryArchiveManager.ArchiveFileName;
      _libraryArchiveManager.Save();
      _libraryArchiveManager.Cleanup();
      _libraryChangeCount = 0;

      // The backup overwrites the current library file. The reload that follows loads whatever is
      // in that file after the copy attempt, even when the copy failed.
      var e = CopyFile(action.FileName, libraryFileName);
      _libraryArchiveManager = new MaterialLibraryArchiveManager();
      _libraryArchiveManager.Load(libraryFileName);

      if (e != null)
      {
        Dispatch(RestoreFromBackupFailureCallback, e);
        return;
      }

      Dispatch(RestoreFromBackupSuccessCallback, action.FileName);
    }

    public event EventHandler<IntegrityOptimizationReportEventArgs> IntegrityOptimized;

    private void OptimizeLibraryCallback(
      MaterialLibraryIntegrityOptimizationReport report)
    {
      // A cancelled run only raises the event. It neither closes the notification source nor shows
      // the report.
      if (report.IsCancellationRequested)
      {
        IntegrityOptimized?.Invoke(this, new IntegrityOptimizationReportEventArgs(report));
        return;
      }

      report.NotificationSource?.Close();
      UniformMessageBox.ShowInformation(report.ToString());

      IntegrityOptimized?.Invoke(this, new IntegrityOptimizationReportEventArgs(report));
    }

    /// <summary>
    /// The report is completed on the worker before dispatch. Errors cancel and close the
    /// notification source on the dispatcher and show a message. Without a notification source, an
    /// error is not reported.
    /// </summary>
    private void OptimizeIntegrity(OptimizeIntegrityAction action)
    {
      try
      {
        MaterialLibraryIntegrityOptimizationReport report = _libraryArchiveManager.OptimizeIntegrity(
          action.NotificationSource);

        report.Complete();  
        Dispatch(OptimizeLibraryCallback, report);
      }
      catch (Exception e)
      {
        if (action.NotificationSource != null)
        {
          Dispatch(() =>
          {
            action.NotificationSource.CancellationTokenSource.Cancel();
            action.NotificationSource.Close();
            UniformMessageBox.ShowError(Properties.Resources.ErrorOptimizingLibrary +
                                        "\n" + e.Message, MessageBoxButton.OK);
          });
        }
      }
    }

    /// <summary>
    /// Removes groups that have neither materials nor subgroups, pass by pass, because removing a
    /// leaf can leave its parent empty. For A holding only an empty B, pass one removes B, pass two
    /// removes A, and pass three finds nothing. After any pass taking longer than five seconds in
    /// total, it stops.
    /// </summary>
    private MaterialLibraryGroupOptimizationReport OptimizeMaterialGroups(IProcessNotificationSource notificationSource)
    {
      var stopwatch = Stopwatch.StartNew();
      var removedPaths = new List<string>();

      if (notificationSource != null)
      {
        notificationSource.Header = Properties.Resources.RemovingEmptyGroupsWithEllipsis;
      }

      while (true)
      {
        List<MaterialGroup> unusedMaterialGroups = _libraryArchiveManager.Library.Root.GetAllGroups()
          .Where(g => !g.Materials.Any() && !g.Groups.Any()).ToList();

        if (unusedMaterialGroups.Count == 0)
        {
          break;
        }

        if (notificationSource != null)
        {
          // Progress restarts at zero on every pass, scaled to that pass's number of empty groups.
          notificationSource.MaximumProgressValue = unusedMaterialGroups.Count;
          notificationSource.ProgressValue = 0;
        }

        foreach (MaterialGroup group in unusedMaterialGroups)
        {
          // The path is taken before RemoveFromParent, while the group is still attached to the
          // tree.
          var path = RemoveRootFromGroupPath(GetGroupPath(group));

          if (notificationSource != null)
          {
            notificationSource.Status = path;
            notificationSource.ProgressValue++;
          }

          group.RemoveFromParent();
          removedPaths.Add(path);
        }

        if (stopwatch.Elapsed.TotalSeconds > 5)
        {
          break;
        }
      }

      stopwatch.Stop();

      return new MaterialLibraryGroupOptimizationReport(notificationSource, removedPaths);
    }

    public event EventHandler<EmptyGroupsRemovedEventArgs> MaterialGroupsOptimized;

    private void OptimizeMaterialGroupsCallback(
      MaterialLibraryGroupOptimizationReport report)
    {
      // A cancelled run keeps its notification source open. The event is raised in both cases.
      if (!report.IsCancellationRequested)
      {
        report.NotificationSource?.Close();
      }

      MaterialGroupsOptimized?.Invoke(this, new EmptyGroupsRemovedEventArgs(report));
    }

    private void OptimizeMaterialGroups(OptimizeMaterialGroupsAction action)
    {
      MaterialLibraryGroupOptimizationReport report = OptimizeMaterialGroups(
        action.NotificationSource);

      // Any number of removed groups counts as one change.
      if (report.HasChanges)
      {
        _libraryChangeCount++;
      }

      Dispatch(OptimizeMaterialGroupsCallback, report);
    }

    private MaterialLibraryThumbnailOptimizationReport OptimizeThumbnails(
      IProcessNotificationSource notificationSource)
    {
      List<MaterialTemplate> templates = _libraryArchiveManager.Library.Root.GetAllMaterials().ToList();
      var optimizedTemplateIds = new List<string>();

      if (notificationSource != null)
      {
        notificationSource.Header = Properties.Resources.GeneratingThumbnailsWithEllipsis;
        notificationSource.MaximumProgressValue = templates.Count;
        notificationSource.ProgressValue = 0;
      }

      // Cancellation is checked only when a notification source exists. The loop breaks before the
      // current template is processed.
      foreach (MaterialTemplate template in templates)
      {
        if (notificationSource != null)
        {
          if (notificationSource.CancellationTokenSource.IsCancellationRequested)
          {
            break;
          }

          notificationSource.Status = template.MaterialId;
        }

        // Only materials for which GenerateThumbnail reports true are listed in the report.
        if (_libraryArchiveManager.GenerateThumbnail(template.MaterialId))
        {
          optimizedTemplateIds.Add(template.MaterialId);
        }

        if (notificationSource != null)
        {
          notificationSource.ProgressValue++;
        }
      }

      return new MaterialLibraryThumbnailOptimizationReport(notificationSource, optimizedTemplateIds);
    }

    public event EventHandler<ThumbnailsOptimizedEventArgs> ThumbnailsOptimized;

    private void OptimizeThumbnailsCallback(MaterialLibraryThumbnailOptimizationReport report)
    {
      // The source is closed only for a completed report. The information box is shown either way.
      if (report.IsCompleted)
      {
        report.NotificationSource?.Close();
      }

      UniformMessageBox.ShowInformation(report.ToString());
      ThumbnailsOptimized?.Invoke(this, new ThumbnailsOptimizedEventArgs(report));
    }

    private void OptimizeThumbnails(OptimizeThumbnailsAction action)
    {
      MaterialLibraryThumbnailOptimizationReport report = OptimizeThumbnails(
        action.NotificationSource);

      if (report.HasChanges)
      {
        _libraryChangeCount++;
      }

      report.Complete();

      Dispatch(OptimizeThumbnailsCallback, report);
    }

    private MaterialLibraryColorOptimizationReport OptimizeMaterialColors(IProcessNotificationSource notificationSource)
    {
      var report = new MaterialLibraryColorOptimizationReport(notificationSource);
      List<MaterialTemplate> templates = _libraryArchiveManager.Library.Root.GetAllMaterials().ToList();

      // Saved before any colour changes, so a cancelled run can Reload this state in
      // OptimizeMaterialColorsCallback.
      _libraryArchiveManager.Save();

      if (notificationSource != null)
      {
        notificationSource.Header = Properties.Resources.OptimizingMaterialColorsWithEllipsis;
        notificationSource.MaximumProgressValue = templates.Count;
        notificationSource.ProgressValue = 0;
      }

      foreach (MaterialTemplate template in templates)
      {
        if (notificationSource != null)
        {
          if (notificationSource.CancellationTokenSource.IsCancellationRequested)
          {
            break;
          }

          notificationSource.Status = template.MaterialId;
        }

        // Materials without a thumbnail, or whose derived colour is null or equal to the current
        // one, are skipped. They still advance the progress count.
        if (!(_libraryArchiveManager.GetThumbnail(template.MaterialId) is BitmapSource thumbnail))
        {
          if (notificationSource != null)
          {
            notificationSource.ProgressValue++;
          }

          continue;
        }

        HSLColor color = ColorFromImageHelper.GetColorFromTexture(thumbnail);

        if (color == null || color == template.Color)
        {
          if (notificationSource != null)
          {
            notificationSource.ProgressValue++;
          }

          continue;
        }

        MaterialTemplate oldTemplate = template;
        // The recoloured template replaces the original in its group. Successes and failed
        // replacements are counted separately for the report.
        MaterialTemplate newTemplate = template.WithColor(color);
        MaterialGroupMember member = _libraryArchiveManager.Library.Root.GetMaterialGroupMember(template.MaterialId);
        if (member.Group.ReplaceMaterial(oldTemplate, newTemplate))
        {
          report.MaterialsUpdatedCount++;
        }
        else
        {
          report.MaterialReplaceFailCount++;
        }

        if (notificationSource != null)
        {
          notificationSource.ProgressValue++;
        }
      }

      return report;
    }

    public event EventHandler<ColorOptimizationReportEventArgs> MaterialColorsOptimized;

    private void OptimizeMaterialColorsCallback(MaterialLibraryColorOptimizationReport report)
    {
      // Cancelling reloads the library from the save made at the start, discarding every colour
      // already changed in this run.
      if (report.IsCancellationRequested)
      {
        _libraryArchiveManager.Reload();
        MaterialColorsOptimized?.Invoke(this, new ColorOptimizationReportEventArgs(report));
        return;
      }

      report.NotificationSource?.Close();

      // A finished run with changes is saved straight away. Failed replacements get an extra
      // warning.
      if (report.HasChanges)
      {
        _libraryArchiveManager.Save();
      }

      UniformMessageBox.ShowInformation(report.ToString());

      if (report.MaterialReplaceFailCount > 0)
      {
        UniformMessageBox.ShowWarning(Properties.Resources.MaterialReplaceFailMessage, MessageBoxButton.OK);
      }

      MaterialColorsOptimized?.Invoke(this, new ColorOptimizationReportEventArgs(report));
    }

    private void OptimizeMaterialColors(OptimizeMaterialColorsAction action)
    {
      MaterialLibraryColorOptimizationReport report = OptimizeMaterialColors(action.NotificationSource);

      if (report.HasChanges)
      {
        _libraryChangeCount++;
      }

      report.Complete();

      Dispatch(OptimizeMaterialColorsCallback, report);
    }

    // ========================================================================
    public event EventHandler<OptimizeAllCompletedEventArgs> OptimizeAllCompleted;

    /// <summary>
    /// Runs the integrity, group, thumbnail and colour stages in that order. After each stage, a
    /// cancellation throws OperationCanceledException tagged with that stage's name.
    /// </summary>
    private void OptimizeAll(OptimizeAllAction action)
    {
      try
      {
        MaterialLibraryIntegrityOptimizationReport report1 = _libraryArchiveManager.OptimizeIntegrity(action.NotificationSource);

        if (action.IsCancellationRequested)
        {
          throw new OperationCanceledException("Integrity");
        }

        MaterialLibraryGroupOptimizationReport report2 = OptimizeMaterialGroups(action.NotificationSource);

        if (action.IsCancellationRequested)
        {
          throw new OperationCanceledException("Groups");
        }

        MaterialLibraryThumbnailOptimizationReport report3 = OptimizeThumbnails(action.NotificationSource);

        if (action.IsCancellationRequested)
        {
          throw new OperationCanceledException("Thumbnails");
        }

        MaterialLibraryColorOptimizationReport report4 = OptimizeMaterialColors(action.NotificationSource);

        if (action.IsCancellationRequested)
        {
          throw new OperationCanceledException("Colors");
        }

        // If any stage changed anything, both the library and the archive are saved. The counter
        // is cleared, and LibrarySaved is raised directly on this worker thread.
        if (report1.HasChanges || report2.HasChanges ||
            report3.HasChanges || report4.HasChanges)
        {
          if (action.NotificationSource != null)
          {
            action.NotificationSource.Header = Properties.Resources.SavingLibraryWithEllipsis;
            action.NotificationSource.Status = string.Empty;
          }

          _libraryArchiveManager.Save();
          _libraryArchiveManager.SaveArchive();
          _libraryChangeCount = 0;
          LibrarySaved?.Invoke(this, new LibrarySavedEventArgs());
        }

        Dispatch(() =>
        {
          // Cancellation is read again on the dispatcher. The notification source is closed only
          // when the run was not cancelled.
          var cancelled = action.IsCancellationRequested;
          if (!action.IsCancellationRequested)
            action.NotificationSource?.Close();

          OptimizeAllCompleted?.Invoke(this, new OptimizeAllCompletedEventArgs(
            cancelled, report1, report2, report3, report4));
        });
      }
      catch (Exception e)
      {
        if (e is OperationCanceledException)
        {
          // A cancel tagged "Groups" or "Colors" reloads the last saved file, which drops the
          // unsaved changes. "Integrity", and "Thumbnails" which has no case, leave the library as
          // it is.
          switch (e.Message)
          {
            case "Groups":
              _libraryArchiveManager.Reload();
              break;
            case "Colors":
              _libraryArchiveManager.Reload();
              break;
            case "Integrity":
              break;
          }

          Dispatch(() =>
          {
            // A cancelled run reports OptimizeAllCompletedEventArgs.Empty instead of stage
            // reports.
            OptimizeAllCompleted?.Invoke(this, OptimizeAllCompletedEventArgs.Empty);
          });
        }
        else if (action.NotificationSource != null)
        {
          {
            // Other errors are shown only when a notification source exists. The source is
            // cancelled and closed first.
            Dispatch(() =>
            {
              action.NotificationSource.CancellationTokenSource.Cancel();
              action.NotificationSource.Close();
              UniformMessageBox.ShowError(Properties.Resources.ErrorOptimizingLibrary +
                                          "\n" + e.Message, MessageBoxButton.OK);
            });
          }
        }
      }
    }

    // ========================================================================

    private bool HasRights(MaterialLibraryAction action)
    {
      // An action without a pipe is treated as local and always allowed.
      if (action.Pipe == null)
      {
        return true;
      }

      // The client's rights are fetched synchronously on the dispatcher. HasFlag requires every
      // required bit: with Read|Write required and only Read granted, the check fails.
      SecurityRights rights = _dispatcher.Invoke(() => _rightsProvider.GetSecurityRights(action.Pipe));

      return rights.HasFlag(action.SecurityRights);
    }

    private void RestoreTemplateOnClient(
      MaterialLibraryClientApi clientApi, string materialId)
    {
      // Does nothing if the material is gone. Otherwise the client's edited copy is replaced with
      // the library's current template.
      MaterialTemplate template = _libraryArchiveManager.Library.Root.GetMaterial(materialId);

      if (template == null)
      {
        return;
      }

      Dispatch(clientApi.ReadRestoreMaterialTemplate, template);
    }

    /// <summary>
    /// Besides the warning, edits the client has already applied locally are rolled back: template
    /// updates by their id, and texture updates by the first key of MaterialIds.
    /// </summary>
    private void SendNoRights(MaterialLibraryAction action)
    {
      Dispatch(() => action.ClientApi.ReadMessage(
        Properties.Resources.NoPermissionToPerformAction, Properties.Resources.SecurityIssue,  MessageType.Warning));

      switch (action)
      {
        case UpdateMaterialTemplateAction a:
          RestoreTemplateOnClient(a.ClientApi, a.Data.MaterialId);
          break;

        case UpdateMaterialTextureAction a:
          RestoreTemplateOnClient(a.ClientApi,
            a.Data.MaterialIds.Keys.First());
          break;

        case ImportLibraryAction a:
          // The remote import dialog stays open until it is told the import ended.
          Dispatch(() => a.ClientApi.ReadImportFinished());
          break;
      }
    }

    // ========================================================================
    private void ProcessAction(MaterialLibraryAction action)
    {
      // Rights are checked before any handler runs. An action type with no case below is ignored
      // without a reply.
      if (!HasRights(action))
      {
        SendNoRights(action);
        return;
      }

      switch (action)
      {
        case SendRootMaterialGroupAction a:
          SendRootMaterialGroup(a);
          break;

        case SendRootMaterialGroupAndDefaultMaterialTemplatesAction a:
          SendRootMaterialGroupAndDefaultMaterialTemplates(a);
          break;

        case SendMaterialGroupsAction a:
          SendMaterialGroups(a);
          break;

        case SendMaterialsAction a:
          SendMaterials(a);
          break;

        case SendMaterialTemplatesAction a:
          SendMaterialTemplates(a);
          break;

        case SendMaterialTemplatesInGroupAction a:
          SendMaterialTemplatesInGroup(a);
          break;

        case SendDefaultMaterialTemplatesAction a:
          SendDefaultMaterialTemplates(a);
          break;

        case SendDiscreteArchiveAction a:
          SendDiscreteArchive(a);
          break;

        case SendMaterialThumbnailAction a:
          SendMaterialThumbnail(a);
          break;

        case SendMaterialTextureAction a:
          SendMaterialTexture(a);
          break;

        case SendMaterialTextureStripAction a:
          SendMaterialTextureStrip(a);
          break;

        case QueryTextureAndThumbnailCountsAction a:
          QueryTextureAndThumbnailCounts(a);
          break;

        case GetTextureStripAction a:
          GetTextureStrip(a);
          break;

        case UpdateMaterialTemplateAction a:
          UpdateMaterialTemplate(a);
          break;

        case UpdateMaterialTextureAction a:
          UpdateMaterialTexture(a);
          break;

        case RemoveMaterialTextureAction a:
          RemoveMaterialTexture(a);
          break;

        case AddMaterialTemplateAction a:
          AddMaterialTemplate(a);
          break;

        case AddMaterialTemplatesAction a:
          AddMaterialTemplates(a);
          break;

        case RemoveMaterialTemplatesAction a:
          RemoveMaterialTemplates(a);
          break;

        case MoveMaterialTemplatesAction a:
          MoveMaterialTemplates(a);
          break;

        case AddMaterialGroupAction a:
          AddMaterialGroup(a);
          break;

        case RenameMaterialGroupAction a:
          RenameMaterialGroup(a);
          break;

        case RemoveMaterialGroupAction a:
          RemoveMaterialGroup(a);
          break;

        case MoveMaterialGroupAction a:
          MoveMaterialGroup(a);
          break;

        case MoveMaterialGroupInDirectionAction a:
          MoveMaterialGroupInDirection(a);
          break;

        case MoveMaterialGroupToRootAction a:
          MoveMaterialGroupToRoot(a);
          break;

        case SetDefaultMaterialGroupAction a:
          SetDefaultMaterialGroup(a);
          break;

        case SendOpenSaveTextureDialogAction a:
          SendOpenSaveTextureDialog(a);
          break;

        case SendConsolidateSelectedMaterialsAction a:
          SendConsolidateSelectedMaterials(a);
          break;

        case SendSelectMaterialAction a:
          SendSelectMaterial(a);
          break;

        case AddMaterialGroupToWorkspaceAction a:
          AddMaterialGroupToWorkspace(a);
          break;

        case AddWorkspaceMaterialTemplatesAction a:
          AddWorkspaceMaterialTemplates(a);
          break;

        case OpenLibraryAction a:
          OpenLibrary(a);
          break;

        case RestoreLibraryAction a:
          RestoreLibrary(a);
          break;

        case MoveLibraryAction a:
          MoveLibrary(a);
          break;

        case ImportLibraryAction a:
          ImportLibrary(a);
          break;

        case SaveLibraryAction a:
          SaveLibrary(a);
          break;

        case ResetLibraryAction a:
          ResetLibrary(a);
          break;

        case BackupLibraryAction a:
          BackupLibrary(a);
          break;

        case RestoreFromBackupAction a:
          RestoreFromBackup(a);
          break;

        case OptimizeIntegrityAction a:
          OptimizeIntegrity(a);
          break;

        case OptimizeMaterialGroupsAction a:
          OptimizeMaterialGroups(a);
          break;

        case OptimizeMaterialColorsAction a:
          OptimizeMaterialColors(a);
          break;

        case OptimizeThumbnailsAction a:
          OptimizeThumbnails(a);
          break;

        case OptimizeAllAction a:
          OptimizeAll(a);
          break;
      }
    }

    // ========================================================================
    public event EventHandler RestartRequired;

    private void ProcessActions(object data)
    {
      // The token arrives as the task's state object, because Start passes it as StartNew's state
      // argument.
      var cancellationToken = (CancellationToken)data;

      try
      {
        while (true)
        {
          // The queue is drained without sleeping. The 10 ms pause happens only when it is empty.
          if (_actionQueue.TryDequeue(out MaterialLibraryAction action))
          {
            ProcessAction(action);
            continue;
          }

          Thread.Sleep(10);

          // Stopping waits for an empty queue, so actions queued before Stop still run.
          if (cancellationToken.IsCancellationRequested && _actionQueue.IsEmpty)
          {
            break;
          }
        }
      }
      catch (Exception e)
      {
        // An exception escaping any handler ends the loop. It is logged here, and the finally
        // block then asks for a restart.
        _operationEventLog.Add("Exception while processing action in material " +
          "library manager.", e.Message, ServerOperationEventIcon.Error);
      }

      // we should not allow this task to ever die while the application
      // is still running, but let's not send restart signals when the
      // application is shutting down naturally
      finally
      {
        if (!cancellationToken.IsCancellationRequested)
        {
          _operationEventLog.Add("The material library manager processing " +
            "task is restarting...");
          Dispatch(RestartRequired);
        }
      }
    }

    public void Start()
    {
      // Each start gets a new token source. LongRunning asks the scheduler for a dedicated thread,
      // since the loop never returns on its own.
      _cts = new CancellationTokenSource();
      _task = Task.Factory.StartNew(ProcessActions, _cts.Token,
        TaskCreationOptions.LongRunning);
    }

    public void Stop()
    {
      // Waits at most 30 seconds for the queue to drain, then drops the task reference whether or
      // not it finished. Start must have been called first.
      _cts.Cancel();
      _task.Wait(30000);
      _task = null;
    }

    // ========================================================================
    public void QueueAction(MaterialLibraryAction action)
    {
      // Safe to call from any thread. Actions run one at a time in enqueue order.
      _actionQueue.Enqueue(action);
    }

    // ========================================================================
    public void QueryTextureAndThumbnailCounts()
    {
      // Queued without a pipe, so HasRights lets it through.
      _actionQueue.Enqueue(new QueryTextureAndThumbnailCountsAction());
    }

    // ========================================================================
    public bool HasChanges
    {
      // True after any counted change since the last save, load or reset.
      get { return _libraryChangeCount > 0; }
    }
    #endregion
    #region Fields
    /// <summary>
    /// Written by any thread through QueueAction and read only by the worker in ProcessActions.
    /// </summary>
    private readonly ConcurrentQueue<MaterialLibraryAction> _actionQueue = new ConcurrentQueue<MaterialLibraryAction>();
    private readonly Dispatcher _dispatcher;
    private readonly ISecurityRightsProvider _rightsProvider;
    private readonly ServerOperationEventLog _operationEventLog;
    /// <summary>
    /// Not readonly, because opening, moving, saving, importing, backing up and restoring all swap
    /// in a new manager.
    /// </summary>
    private MaterialLibraryArchiveManager _libraryArchiveManager;
    private Task _task;
    private CancellationTokenSource _cts;
    private const DispatcherPriority UpdatePriority = DispatcherPriority.Normal;
    /// <summary>
    /// Separates the columns in both the group-tree lines and the material records.
    /// </summary>
    private const char ColumnSeparator = '\t';
    private const int MaximumSecondsAllowedForRemovingEmptyGroups = 5;
    /// <summary>
    /// Incremented by each library change on the worker, and set back to zero by the save, open,
    /// move, backup, restore and reset paths.
    /// </summary>
    private int _libraryChangeCount;
    /// <summary>
    /// Set only by a temporary open, and cleared once RestoreLibrary reopens that file.
    /// </summary>
    private string _previousLoadedLibraryLocation;
    private readonly byte[] _textureStripImageByteBuffer;

    /// <summary>
    /// Maps each pattern filter flag to the exact pattern type PassesFilters compares against.
    /// </summary>
    private readonly Dictionary<FilterBy, Type> _patternFilterMap = new Dictionary<FilterBy, Type>
    {
      { FilterBy.Solids, typeof(SolidMaterialPattern) },
      { FilterBy.SingleStripes, typeof(SingleStripeMaterialPattern) },
      { FilterBy.AlternatingStripes, typeof(AlternatingStripeMaterialPattern) },
      { FilterBy.VerticalStripes, typeof(VerticalStripeMaterialPattern) },
      { FilterBy.Plaids, typeof(PlaidMaterialPattern) }
    };
    #endregion
  }
}
