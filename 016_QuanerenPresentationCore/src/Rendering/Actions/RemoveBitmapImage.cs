/*
 * Carries the name of a bitmap image as a removal action.
 */
using System;

namespace Quaneren.Presentation.Core.Rendering.Actions
{
    public class RemoveBitmapImage : PrecedingAction
    {
        #region Constructors
        public RemoveBitmapImage(string name)
        {
            // Whitespace-only names also throw ArgumentNullException, matching AddBitmapImage.
            if(string.IsNullOrWhiteSpace(name)) { throw new ArgumentNullException(nameof(name)); }

            Name = name;
        }
        #endregion

        #region Properties
        public string Name { get; }
        public override string DebugInformation => $"Name: {Name}";
        #endregion
    }
}
