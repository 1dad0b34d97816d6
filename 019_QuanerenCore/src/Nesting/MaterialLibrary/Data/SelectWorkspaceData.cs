/*
 * Data-contract payload that selects a workspace by id. ApplicationName is outside the data
 * contract, so it stays local and is attached through WithApplicationName.
 */
using System.Runtime.Serialization;
using Quaneren.Core.IO;


namespace Quaneren.Core.Nesting.MaterialLibrary.Data
{
  [DataContract]
  public class SelectWorkspaceData : NamedPipeSerializableData
  {
    public SelectWorkspaceData(string workspaceId)
    {
      WorkspaceId = workspaceId;
    }

    public SelectWorkspaceData(string applicationName, string workspaceId)
    {
      ApplicationName = applicationName;
      WorkspaceId = workspaceId;
    }

    /// <summary>
    /// Get-only and not a data member, so it is not serialized. It is null on a deserialized
    /// instance until WithApplicationName builds a copy.
    /// </summary>
    public string ApplicationName { get; }
    [DataMember]
    public string WorkspaceId { get; private set; }

    /// <summary>
    /// Returns a new instance instead of changing this one, keeping WorkspaceId and replacing
    /// ApplicationName.
    /// </summary>
    public SelectWorkspaceData WithApplicationName(string name)
    {
      return new SelectWorkspaceData(name, WorkspaceId);
    }

    /// <summary>
    /// True when this selection is the given application's workspace.
    /// </summary>
    public bool References(NamedPipeClientServerInformation information, string workspaceId)
    {
      // Both checks use ordinal string equality, so a null ApplicationName matches only a null
      // information.ApplicationName.
      return ApplicationName == information.ApplicationName && WorkspaceId == workspaceId;
    }

    public override string ToString()
    {
      return base.ToString() + "\nApplicationName: " + ApplicationName + "\nWorkspaceId: " + WorkspaceId;
    }
  }
}
