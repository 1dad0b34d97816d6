/*
 * Holds the immutable outcome of the register-marker dialog: whether the user confirmed, the
 * entered diameter (null when the pattern had no markers), and the state of the
 * change-to-reference option.
 */
namespace Quaneren.Presentation.Project.Features
{
    public class ModifyRegisterMarkersResults
    {
        public ModifyRegisterMarkersResults(bool dialogResult, double? diameter, bool changeToReference)
        {
            DialogResult = dialogResult;
            Diameter = diameter;
            ChangeToReference = changeToReference;
        }

        #region Properties
        public bool DialogResult { get; }

        public double? Diameter { get; }

        public bool ChangeToReference { get; }
        #endregion
    }
}
