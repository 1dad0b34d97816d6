/*
 * An OperationReport with no content: each of its four text members returns an empty string.
 */
using Quaneren.Presentation.Core.UndoRedo;

namespace Quaneren.CadShotVision.Presentation.Reports
{
	internal sealed class EmptyReport : OperationReport
	{
		public override string Title => "";

		public override string Description => "";

		public override string ImageName => "";

		public override string Details => "";
	}
}
