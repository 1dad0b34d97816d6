/*
 * Gives editing tools a list of behaviors, at most one per runtime type, and registers each
 * behavior's actions with the profile manager. Profiles stored in the tool's branch are used when
 * present; otherwise the behavior's own defaults are used.
 */
namespace Quaneren.Presentation.Core.PatternEditing.Tools
{
	using System;
	using System.Collections.ObjectModel;
	using System.Linq;
	using System.Reflection;

	using Quaneren.Presentation.Core.Inputs;
	using Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors;

	[Obfuscation(Exclude = true)]
	public abstract class BehaviorTool : EditingTool
	{
		protected Collection<Behavior> Behaviors = new Collection<Behavior>();

		protected BehaviorTool(IToolHost host, Branch branch)
			: base(host, branch)
		{
		}

		private void AddDefaultProfiles(Behavior behavior)
		{
			foreach (var id in behavior.ActionIds)
			{
				var profiles = behavior.GetProfiles(id);
				var action = behavior.GetAction(id);
				foreach (var profile in profiles)
				{
					ProfileManager.AddProfile(profile, action);
				}
			}
		}

		/// <summary>
		/// Throws InvalidOperationException if this instance or another behavior of the same
		/// runtime type is already held. The behavior is added to the list before any profile is
		/// registered.
		/// </summary>
		protected virtual void InitializeBehavior(Behavior behavior)
		{
			var behaviorType = behavior.GetType();
			var profileBranchId = behaviorType.FullName;

			if (this.Behaviors.Contains(behavior)
				|| this.Behaviors.Any(b => b.GetType() == behaviorType))
			{
				throw new InvalidOperationException("Behavior type already added.");
			}
			this.Behaviors.Add(behavior);

			if (Branch == null)
			{
				AddDefaultProfiles(behavior);
				return;
			}

			// Stored profiles replace the defaults completely: only the profiles under the
			// sub-branch named by the behavior's full type name are registered, each with the
			// action for its ID.
			var behaviorBranch = Branch.GetBranch(profileBranchId);
			if (behaviorBranch == null)
			{
				AddDefaultProfiles(behavior);
				return;
			}

			foreach (var profile in behaviorBranch.Profiles)
			{
				ProfileManager.AddProfile(profile, behavior.GetAction(profile.ID));
			}
		}
	}
}
