namespace Templates.Engine
{
    /// <summary>
    /// The pattern a template replaced and the one that took its place.
    /// </summary>
    public class ReplacePatternChanges
    {
        public ReplacePatternChanges(TemplatePattern oldPattern, TemplatePattern newPattern)
        {
            OldPattern = oldPattern;
            NewPattern = newPattern;
        }

        public TemplatePattern OldPattern { get; }

        public TemplatePattern NewPattern { get; }
    }
}
