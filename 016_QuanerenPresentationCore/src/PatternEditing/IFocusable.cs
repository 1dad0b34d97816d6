/*
 * Declares a focus target that has a host, raises FocusRequested, and can focus with or without a
 * state object.
 */
using System;

namespace Quaneren.Presentation.Core.PatternEditing {
	public interface IFocusable {
		IToolHost Host { get; }
		event EventHandler FocusRequested;
		void Focus();
		void Focus(object state);
	}
}
