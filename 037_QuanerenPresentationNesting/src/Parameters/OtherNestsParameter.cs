/*
 * Carries a set of nests together with the canvas, brushes, the originating initial request and a
 * cancellation token, so they travel as one object. All four references are null-checked at
 * construction.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Quaneren.Core.Nesting;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering;

namespace Quaneren.Presentation.Nesting.Parameters
{
	public class OtherNestsParameter
	{
		/// <summary>
		/// A writable public field, unlike the get-only properties; only the constructor checks it
		/// for null.
		/// </summary>
		public IReadOnlyCollection<Nest> OtherNests;

		public OtherNestsParameter(IReadOnlyCollection<Nest> otherNests, Canvas canvas, ProjectBrushes brushes, InitialRequestedParameter initialRequestedParameter,
			CancellationToken cancellationToken)
		{
			OtherNests = otherNests ?? throw new ArgumentNullException(nameof(otherNests));
			Canvas = canvas ?? throw new ArgumentNullException(nameof(canvas));
			Brushes = brushes ?? throw new ArgumentNullException(nameof(brushes));
			InitialRequestedParameter = initialRequestedParameter ?? throw new ArgumentNullException(nameof(initialRequestedParameter));
			CancellationToken = cancellationToken;
		}

		public Canvas Canvas { get; }

		public ProjectBrushes Brushes { get; }

		public InitialRequestedParameter InitialRequestedParameter { get; }

		public CancellationToken CancellationToken { get; }
	}
}
