namespace Quaneren.Presentation.Core
{
    /// <summary>
    /// Produces the next name in a sequence each time it is called.
    /// </summary>
    public interface INameGenerator
    {
        string GetNextName();
    }
}
