/*
 * Contract for views that build their content when BuildView is called.
 */
namespace Quaneren.Presentation.Core
{
    public interface IBuildableView
    {
        void BuildView();
    }
}
