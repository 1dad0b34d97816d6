/*
 * Carries the pattern that an add-to-project event hands to its handlers.
 */
namespace Quaneren.PatternSmith.PatternEditing
{
    public class AddPatternToProjectEventArgs
    {
        public AddPatternToProjectEventArgs(Core.Pattern pattern) => Pattern = pattern;

        public Core.Pattern Pattern { get; set; }
    }
}
