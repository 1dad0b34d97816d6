namespace Quaneren.Presentation.Core.Documents
{
    /// <summary>
    /// Defines the members that documents in a document manager can interface with to access respective manager and runtime functionality.
    /// </summary>
    public interface IDocumentHost
    {
        /// <summary>
        /// Gets the document manager the document is hosted within.
        /// </summary>
        DocumentManager DocumentManager { get; }
    }
}
