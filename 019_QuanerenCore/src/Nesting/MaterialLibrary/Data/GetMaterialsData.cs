/*
 * Data-contract payload for a material query. It holds a group path, search text, searched fields,
 * two subgroup flags, a sort key and order, and a filter value. HasSearchString is computed
 * locally and is not serialized.
 */
using System.Runtime.Serialization;
using Quaneren.Core.IO;


namespace Quaneren.Core.Nesting.MaterialLibrary.Data
{
  [DataContract]
  public class GetMaterialsData : NamedPipeSerializableData
  {
    public GetMaterialsData(string groupPath, string searchString, SearchFields searchFields, bool isSearchingSubgroups, bool isSearchingSubgroupsEnabled, SortBy sortBy, SortOrder sortOrder, FilterBy filters)
    {
      GroupPath = groupPath;
      SearchString = searchString;
      SearchFields = searchFields;
      IsSearchingSubgroups = isSearchingSubgroups;
      IsSearchingSubgroupsEnabled = isSearchingSubgroupsEnabled;
      SortBy = sortBy;
      SortOrder = sortOrder;
      Filters = filters;
    }

    [DataMember]
    public string GroupPath { get; private set; }
    [DataMember]
    public string SearchString { get; private set; }
    /// <summary>
    /// Not a data member, so it is recomputed from SearchString on each read. Null, "" and "   "
    /// all give false, while " steel " gives true.
    /// </summary>
    public bool HasSearchString { get { return !string.IsNullOrWhiteSpace(SearchString); } }
    [DataMember]
    public SearchFields SearchFields { get; private set; }
    /// <summary>
    /// IsSearchingSubgroups and IsSearchingSubgroupsEnabled are sent as separate flags, and nothing
    /// here ties one to the other.
    /// </summary>
    [DataMember]
    public bool IsSearchingSubgroups { get; private set; }
    [DataMember]
    public bool IsSearchingSubgroupsEnabled { get; private set; }
    [DataMember]
    public SortBy SortBy { get; private set; }
    [DataMember]
    public SortOrder SortOrder { get; private set; }
    [DataMember]
    public FilterBy Filters { get; private set; }


    public override string ToString()
    {
      // Non-string members go through interpolation, so each prints through its own ToString after
      // its name from nameof.
      return base.ToString() + "\nGroupPath: " + GroupPath +
                               "\nSearchString: " + SearchString +
                               $"\n{nameof(SearchFields)}: {SearchFields}" +
                               $"\n{nameof(IsSearchingSubgroups)}: {IsSearchingSubgroups}" +
                               $"\n{nameof(IsSearchingSubgroupsEnabled)}: {IsSearchingSubgroupsEnabled}" +
                               $"\n{nameof(SortBy)}: {SortBy}" +
                               $"\n{nameof(SortOrder)}: {SortOrder}" +
                               $"\n{nameof(Filters)}: {Filters}";
    }
  }
}
