/*
 * Reports whether a pattern has templates data, using a cache that is refreshed for each project
 * source.
 */
namespace Quaneren.Presentation.Core.Data
{
    public interface ITemplatesDataSource
    {
        bool PatternHasAnyTemplatesData(IProjectFileSource source, Quaneren.Core.Pattern pattern);
        void UpdateCache(IProjectFileSource source);
    }
}
