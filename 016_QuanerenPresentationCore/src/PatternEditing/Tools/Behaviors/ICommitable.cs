/*
 * Commits profile data, resets, and exposes an IsMutating flag.
 */
using Quaneren.Presentation.Core.Inputs;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors {
	public interface ICommitable {
		void Commit(ProfileData data);
		void Reset();
		bool IsMutating { get; }
	}
}
