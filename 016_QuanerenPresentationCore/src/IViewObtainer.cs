namespace Quaneren.Presentation.Core
{
    /// <summary>
    /// Interface that allows an object to take references to an
    /// instantiated view that was previously instructed by that same
    /// object to be created. This is normaly in context of an MVVM model
    /// in which the view needs to be opened.
    /// </summary>
    public interface IViewObtainer
    {
        /// <summary>
        /// Method that is called upon after a view has been instantiated.
        /// </summary>
        /// <param name="name">A uniqwue name to identify the view instance.</param>
        /// <param name="instance">The instance of the control class.</param>
        void InterfaceWithView(string name, object instance);
    }
}
