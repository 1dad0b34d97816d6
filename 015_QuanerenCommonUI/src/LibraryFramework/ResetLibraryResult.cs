/*
 * Pairs the user's reset confirmation with the chosen backup option.
 */
namespace Quaneren.Common.UI.LibraryFramework
{
    public class ResetLibraryResult
    {
        public ResetLibraryResult(bool reset, bool backup)
        {
            Reset = reset;
            Backup = backup;
        }

        public bool Reset { get; }

        public bool Backup { get; }
    }
}
