namespace Quaneren.Presentation.Core.UndoRedo
{
    /// <summary>
    /// A report that carries only a title.
    /// </summary>
    public class BasicOperationReport : OperationReport
    {
        public BasicOperationReport(string title)
        {
            Title = title;
        }

        public override string Title { get; }

        public override string Description => "";

        public override string ImageName => "";

        public override string Details => "";
    }
}
