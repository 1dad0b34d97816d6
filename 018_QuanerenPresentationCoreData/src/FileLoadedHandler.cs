/*
 * Defers a call by pairing an action with its argument; Execute later invokes the action with that
 * stored data.
 */
using System;


using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Nesting.Pattern;

namespace Quaneren.Presentation.Core.Data {
	public class FileLoadedHandler {
		public FileLoadedHandler(Action<object> handler, object data) {
			this.Action = handler;
			this.Data = data;
		}

		private Action<object> Action { get; }
		private object Data { get; }

		public void Execute() {
			this.Action(this.Data);
		}
	}
}
